// Stand-in for the Unity engine (UnityEngine.dll), not the engine itself: the small core that plays
// the engine's part (scenes, frames, the scripts' lifecycle, time, input, PlayerPrefs), with the
// members that the host (example/) calls to register scenes, give input and run frames.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// The objects of the running scene and those kept over loads; prefabs are not among them.
		/// </summary>
		public static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<string> scenes = new List<string>();
		static readonly List<Action> builders = new List<Action>();
		internal static readonly List<Object> destroyed = new List<Object>();
		internal static volatile string loading;
		internal static volatile bool quitting;
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static double nextFrame;
		static GameObject hovered;

		/// <summary>
		/// Input for the next frame: the text of the button or grid cell clicked, the object the
		/// pointer is on (it stays there), the object clicked.
		/// </summary>
		public static string click;
		public static GameObject hover, pressed;

		/// <summary>
		/// One line per GUI call of the last frame.
		/// </summary>
		public static readonly List<string> gui = new List<string>();
		public static bool ended;
		public static string sceneName;

		public static void Log(string line)
		{
			lock (clock)
			{
				Console.WriteLine(line);
				Console.Out.Flush();
			}
		}

		/// <summary>
		/// Scenes are registered in build order; the index is the level number.
		/// </summary>
		public static void AddScene(string name, Action build)
		{
			if (scenes.Contains(name)) return;
			scenes.Add(name);
			builders.Add(build);
		}

		public static void Prefab(GameObject prefab)
		{
			objects.Remove(prefab);
			foreach (Transform child in prefab.transform.children) Prefab(child.gameObject);
		}

		/// <summary>
		/// Starts afresh: no objects, time at zero, nothing pending.
		/// </summary>
		public static void Reset()
		{
			objects.Clear();
			destroyed.Clear();
			loading = null;
			quitting = ended = false;
			click = null;
			hover = pressed = hovered = null;
			Time.time = 0f;
			Time.timeScale = 1f;
			Input.axes.Clear();
		}

		/// <summary>
		/// Destroys what is not kept, builds the scene and tells every script the level.
		/// </summary>
		public static void Load(string name)
		{
			foreach (GameObject o in objects.ToArray())
				if (o.transform.parent == null && !o.keep) Remove(o);
			Application.loadedLevel = scenes.IndexOf(name);
			sceneName = name;
			builders[Application.loadedLevel]();
			Log("scene: " + name);
			foreach (MonoBehaviour script in Scripts()) Call(script, "OnLevelWasLoaded", Application.loadedLevel);
		}

		/// <summary>
		/// One frame: mouse messages, Awake, Start, Update, LateUpdate, OnGUI; then what was
		/// destroyed goes, a quit ends the run or a load takes effect, and the frame waits for its
		/// 1/60 s of real time.
		/// </summary>
		public static void Frame()
		{
			Time.deltaTime = Time.timeScale / 60f;
			Time.time += Time.deltaTime;
			gui.Clear();
			if (hovered != hover)
			{
				if (hovered != null) Send(hovered, "OnMouseExit");
				hovered = hover;
				if (hover != null) Send(hover, "OnMouseEnter");
			}
			if (hover != null) Send(hover, "OnMouseOver");
			if (pressed != null) Send(pressed, "OnMouseDown");

			List<MonoBehaviour> scripts = Scripts();
			foreach (MonoBehaviour script in scripts.Where(s => !s.awoken))
			{
				script.awoken = true;
				Call(script, "Awake");
			}
			foreach (MonoBehaviour script in scripts)
				if (script.enabled && !script.started)
				{
					script.started = true;
					Call(script, "Start");
				}
			foreach (string method in new[] { "Update", "LateUpdate", "OnGUI" })
				foreach (MonoBehaviour script in Scripts())
					if (script.enabled && script.started) Call(script, method);

			foreach (Object o in destroyed.ToArray())
			{
				if (o is GameObject) Remove((GameObject)o);
				else ((Component)o).gameObject.components.Remove((Component)o);
			}
			destroyed.Clear();
			click = null;
			pressed = null;
			Input.keyDown = null;
			Input.mouseDown = false;

			if (quitting)
			{
				End();
				Log("quit");
			}
			else if (loading != null)
			{
				string name = loading;
				loading = null;
				Load(name);
			}

			double now = clock.Elapsed.TotalMilliseconds;
			nextFrame = Math.Max(nextFrame + 1000.0 / 60.0, now);
			if (nextFrame > now) Thread.Sleep((int)(nextFrame - now));
		}

		/// <summary>
		/// The end of the run: OnApplicationQuit to every script.
		/// </summary>
		public static void End()
		{
			foreach (MonoBehaviour script in Scripts()) Call(script, "OnApplicationQuit");
			ended = true;
		}

		/// <summary>
		/// Calls the named method on every script of the object; false when none has it.
		/// </summary>
		public static bool Send(GameObject target, string method, params object[] args)
		{
			bool found = false;
			foreach (MonoBehaviour script in target.components.OfType<MonoBehaviour>().ToArray())
				found |= Call(script, method, args);
			return found;
		}

		static List<MonoBehaviour> Scripts()
		{
			return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
		}

		/// <summary>
		/// An exception thrown by the script is printed and the frame goes on.
		/// </summary>
		static bool Call(MonoBehaviour script, string method, params object[] args)
		{
			for (Type t = script.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (m == null || m.GetParameters().Length != args.Length) continue;
				try
				{
					m.Invoke(script, args);
				}
				catch (TargetInvocationException e)
				{
					Log("error: " + e.InnerException.GetType().Name + ": " + e.InnerException.Message + " (" + t.Name + "." + method + ")");
				}
				return true;
			}
			return false;
		}

		internal static GameObject Clone(GameObject source, Transform parent)
		{
			GameObject copy = new GameObject(source.name) { tag = source.tag, active = source.active };
			copy.transform.parent = parent;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components.Skip(1))
			{
				Component component = c.Copy();
				component.gameObject = copy;
				if (component is MonoBehaviour) ((MonoBehaviour)component).awoken = ((MonoBehaviour)component).started = false;
				copy.components.Add(component);
			}
			foreach (Transform child in source.transform.children) Clone(child.gameObject, copy.transform);
			return copy;
		}

		static void Remove(GameObject o)
		{
			objects.Remove(o);
			if (hover == o) hover = hovered = null;
			foreach (Transform child in o.transform.children.ToArray()) Remove(child.gameObject);
			if (o.transform.parent != null) o.transform.parent.children.Remove(o.transform);
		}
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXDashboardPlayer, WindowsWebPlayer, WindowsEditor }

	public static class Application
	{
		public static int targetFrameRate;
		public static bool runInBackground;

		public static int loadedLevel { get; internal set; }

		/// <summary>
		/// The current folder: the game folder that holds Music/.
		/// </summary>
		public static string dataPath { get { return Directory.GetCurrentDirectory(); } }

		/// <summary>
		/// The player that the scripts' paths are written for.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }

		/// <summary>
		/// Takes effect at the end of the frame.
		/// </summary>
		public static void LoadLevel(string name) { Engine.loading = name; }

		/// <summary>
		/// Ends the run after the frame.
		/// </summary>
		public static void Quit() { Engine.quitting = true; }
	}

	public static class Time
	{
		public static float time, deltaTime;
		public static float timeScale = 1f;
	}

	public enum KeyCode { Escape }

	/// <summary>
	/// Set by the host; a key or button press lasts one frame, an axis until changed.
	/// </summary>
	public static class Input
	{
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static KeyCode? keyDown;
		public static bool mouseDown;

		public static float GetAxis(string axisName)
		{
			float value;
			axes.TryGetValue(axisName, out value);
			return value;
		}

		public static bool GetKeyDown(KeyCode key) { return keyDown == key; }

		public static bool GetMouseButton(int button) { return button == 0 && mouseDown; }

		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
	}

	public static class Screen
	{
		public static bool lockCursor;

		public static int width { get { return 1920; } }

		public static int height { get { return 1080; } }
	}

	public static class QualitySettings
	{
		public static int vSyncCount;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// There is no renderer.
		/// </summary>
		public static bool supportsImageEffects { get { return false; } }
	}

	public struct RaycastHit
	{
		public float distance;
	}

	public static class Physics
	{
		/// <summary>
		/// There are no physics: nothing is ever in the way.
		/// </summary>
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}

	/// <summary>
	/// Kept in PlayerPrefs.txt in the current folder, a key=value line each, written on each Set.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;
		static string file;

		static Dictionary<string, string> Prefs
		{
			get
			{
				string path = Path.GetFullPath("PlayerPrefs.txt");
				if (path != file)
				{
					file = path;
					prefs = new Dictionary<string, string>();
					if (File.Exists(path))
						foreach (string[] pair in File.ReadAllLines(path).Select(line => line.Split(new[] { '=' }, 2)).Where(pair => pair.Length == 2 && pair[0].Length > 0))
							prefs[pair[0]] = pair[1];
				}
				return prefs;
			}
		}

		static string Get(string key)
		{
			string value;
			return Prefs.TryGetValue(key, out value) ? value : null;
		}

		static void Set(string key, string value)
		{
			Prefs[key] = value;
			File.WriteAllLines(file, prefs.Select(p => p.Key + "=" + p.Value));
		}

		public static float GetFloat(string key) { return Get(key) == null ? 0f : float.Parse(Get(key), CultureInfo.InvariantCulture); }

		public static int GetInt(string key) { return Get(key) == null ? 0 : int.Parse(Get(key), CultureInfo.InvariantCulture); }

		public static string GetString(string key) { return Get(key) ?? string.Empty; }

		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }

		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }

		public static void SetString(string key, string value) { Set(key, value); }
	}

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	public class RequireComponent : Attribute
	{
		public RequireComponent(Type requiredComponent) { }
	}

	public class SpaceAttribute : Attribute
	{
		public SpaceAttribute(float height) { }
	}
}
