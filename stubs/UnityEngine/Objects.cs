// Stand-in for the Unity engine (UnityEngine.dll), not the engine itself: objects, components and
// the Transform tree that the game's scripts use. There is no renderer, physics or audio device.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string objectName;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		/// <summary>
		/// Copies the object with its children and components into the scene; returns the copy of
		/// what was given (a GameObject, or the same component of the copy).
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject copy = Engine.Clone(source, null);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return original is GameObject ? copy : (Object)copy.components[source.components.IndexOf((Component)original)];
		}

		/// <summary>
		/// Takes effect at the end of the frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			Engine.destroyed.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			(target as GameObject ?? ((Component)target).gameObject).keep = true;
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		internal bool active = true;
		internal bool keep;
		internal readonly List<Component> components = new List<Component>();
		public readonly Transform transform;

		/// <summary>
		/// A new object is part of the running scene until the host makes it a prefab.
		/// </summary>
		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value) { active = value; }

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : class
		{
			foreach (Component c in components)
				if (c is T) return c as T;
			return null;
		}

		/// <summary>
		/// Calls the named method, of any access, on every script of this object.
		/// </summary>
		public void SendMessage(string methodName, object value = null)
		{
			if (!Engine.Send(this, methodName, value == null ? new object[0] : new[] { value }))
				Engine.Log("error: SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return Engine.objects.Find(o => o.tag == tag && o.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public string tag { get { return gameObject.tag; } }

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public Camera camera { get { return GetComponent<Camera>(); } }

		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }

		internal Component Copy() { return (Component)MemberwiseClone(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public static void print(object message) { Engine.Log("print: " + message); }
	}

	/// <summary>
	/// Positions and rotations are kept relative to the parent; scale stays local.
	/// </summary>
	public class Transform : Component
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPosition;
		internal Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);

		/// <summary>
		/// Keeps the world position and rotation, as Unity does.
		/// </summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.rotation * localPosition + parentTransform.position; }
			set { localPosition = parentTransform == null ? value : parentTransform.rotation.inverse * (value - parentTransform.position); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : parentTransform.rotation.inverse * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		/// <summary>
		/// The camera of the object tagged MainCamera.
		/// </summary>
		public static Camera main
		{
			get
			{
				GameObject o = GameObject.FindGameObjectWithTag("MainCamera");
				return o == null ? null : o.GetComponent<Camera>();
			}
		}
	}

	public class Collider : Behaviour { }

	public class BoxCollider : Collider { }

	public class Material : Object
	{
		public Color color = new Color(1f, 1f, 1f, 1f);
	}

	public class Renderer : Behaviour
	{
		Material instance;

		public Material material { get { return instance ?? (instance = new Material()); } }
	}

	public class MeshRenderer : Renderer { }

	public class ParticleSystem : Component
	{
		public bool isPlaying;

		public void Play() { isPlaying = true; }
	}

	/// <summary>
	/// No sound reaches a device: a clip played is printed.
	/// </summary>
	public class AudioSource : Behaviour
	{
		public void PlayOneShot(AudioClip clip) { Engine.Log("sound: " + (clip == null ? null : clip.name)); }
	}

	public class AudioClip : Object { }

	public class Texture2D : Object { }

	public class GUISkin : Object { }
}
