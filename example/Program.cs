// The start: the engine's host part and no more. It registers the scenes in build order, each built
// from the objects that the scripts look up, and turns the command line into input:
//   example.exe [SCENE] [STEP ...]   (run in the game folder, which holds Music/)
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Where the launcher looks for updates; set by a url=ADDRESS step before the first frame.
	/// </summary>
	public static string url;

	public static int Main(string[] args)
	{
		Run(args);
		if (!Engine.ended) Engine.End();
		// The launcher's worker thread may still wait on the network.
		Environment.Exit(0);
		return 0;
	}

	/// <summary>
	/// Starts the engine afresh, loads the scene, runs its first frame, then the steps.
	/// </summary>
	public static void Run(params string[] args)
	{
		Engine.Reset();
		Register();
		// The first argument is taken as a scene name only when it holds no ':' or '='. For
		// example, "Game frames:60" loads Game and then runs "frames:60", while "frames:60" alone
		// loads Startup.
		int first = args.Length > 0 && !args[0].Contains(":") && !args[0].Contains("=") ? 1 : 0;
		// This is read before Load because the Launcher scene's builder copies it. The last url=
		// argument wins, so "url=a url=b" gives b, and the "url" step itself then does nothing.
		url = args.Where(a => a.StartsWith("url=")).Select(a => a.Substring(4)).LastOrDefault();
		Engine.Load(first == 1 ? args[0] : "Startup");
		// This first frame runs Awake and Start on the new scene, so the scripts are set up before
		// any step gives input.
		Engine.Frame();
		foreach (string step in args.Skip(first))
		{
			// A quit seen at the end of a frame calls End, which sets ended, so the remaining
			// steps are dropped.
			if (Engine.ended) break;
			Step(step);
		}
	}

	/// <summary>
	/// The order here is the build order. Startup is level 0, MainMenu 1, SongSelection 2,
	/// ScoreMenu 3, StatsMenu 4, UpgradeMenu 5, Game 6, Launcher 7 and FrequencyTest 8. AddScene
	/// skips names it already has, so later calls to Run keep these.
	/// </summary>
	public static void Register()
	{
		Engine.AddScene("Startup", Startup);
		Engine.AddScene("MainMenu", MainMenu);
		Engine.AddScene("SongSelection", () => { GameObject o = Obj("songSelection"); o.AddComponent<AudioSource>(); o.AddComponent<mainMenu>().click = Clip("click"); o.AddComponent<musicHandler>(); });
		Engine.AddScene("ScoreMenu", () => { GameObject o = Obj("scoreMenu"); o.AddComponent<scoreMenu>(); o.AddComponent<songReplay>(); });
		Engine.AddScene("StatsMenu", () => { GameObject o = Obj("statsMenu"); o.AddComponent<AudioSource>(); o.AddComponent<statsMenu>().click = Clip("click"); });
		Engine.AddScene("UpgradeMenu", UpgradeMenu);
		Engine.AddScene("Game", Game);
		// Without a url step, the component's own update_url is left as it is.
		Engine.AddScene("Launcher", () => { LaunchieGUI l = Obj("launcher").AddComponent<LaunchieGUI>(); if (url != null) l.update_url = url; });
		Engine.AddScene("FrequencyTest", () => { frequencyTest f = Obj("frequencyTest").AddComponent<frequencyTest>(); f.cubes = Enumerable.Range(0, 8).Select(i => Obj("bar" + i).transform).ToArray(); });
	}

	/// <summary>
	/// Runs one step; input steps act on the next frame.
	/// </summary>
	public static void Step(string step)
	{
		// The split is made at the first ':' or '=' only. "axis:Horizontal=0.5" gives "axis" and
		// "Horizontal=0.5", and the axis case splits that again.
		string[] s = step.Split(new[] { ':', '=' }, 2);
		string arg = s.Length > 1 ? s[1] : null;
		switch (s[0])
		{
			// Counted frames return here, so no extra frame follows.
			case "frames": for (int i = int.Parse(arg); i > 0 && !Engine.ended; i--) Engine.Frame(); return;
			// This stops when the named scene is loaded or after 36000 frames, which is ten
			// minutes at 60 frames a second.
			case "until": for (int i = 0; i < 36000 && !Engine.ended && Engine.sceneName != arg; i++) Engine.Frame(); return;
			case "click": Engine.click = arg; break;
			// The same object is hovered and pressed. Engine clears pressed after one frame, but
			// hover stays until another mouse step. A name that matches nothing moves the pointer
			// off all objects.
			case "mouse": Engine.hover = Engine.pressed = Engine.objects.Find(o => o.name == arg); break;
			// Enum.Parse throws for names that KeyCode lacks; Escape is its only member.
			case "key": Input.keyDown = (KeyCode)Enum.Parse(typeof(KeyCode), arg); break;
			case "fire": Input.mouseDown = true; break;
			case "axis":
				string[] axis = arg.Split('=');
				Input.axes[axis[0]] = float.Parse(axis[1], CultureInfo.InvariantCulture);
				return;
			case "hit": Hit(arg, Engine.objects.Find(o => o.GetComponent<shipTilt>() != null).GetComponent<Collider>()); break;
			// The press needs a frame of its own so that a script can spawn the bullet. The hit
			// then gets the frame after the switch, so a shot takes two frames.
			case "shot":
				Input.mouseDown = true;
				Engine.Frame();
				// Only clones are in Engine.objects, since the bullet prefab was removed from it;
				// the last one found is the newest.
				GameObject shot = Engine.objects.LastOrDefault(o => o.tag == "Bullet");
				if (shot == null) Console.WriteLine("no bullet");
				else Hit(arg, shot.GetComponent<Collider>());
				break;
			// This prints the state of the last frame and runs none.
			case "show": Show(arg); return;
			case "url": return;
			default: throw new ArgumentException("unknown step: " + step);
		}
		// Input steps reach here, so the frame that reads their input runs at once, and Engine
		// clears the key, fire and click input afterwards.
		Engine.Frame();
	}

	/// <summary>
	/// The next shown star of that type is touched by other.
	/// </summary>
	static void Hit(string type, Collider other)
	{
		// This takes the first match in object order whose collider is still enabled. The type is
		// matched without case, so "gold" finds Gold. The handler sits on the star's trigger
		// child, so the message goes to that child.
		GameObject star = Engine.objects.Find(o => o.GetComponent<starTriggerHandler>() != null && o.GetComponent<BoxCollider>().enabled
			&& o.GetComponent<starTriggerHandler>().starType.ToString().Equals(type, StringComparison.OrdinalIgnoreCase));
		if (star == null) Console.WriteLine("no " + type + " star");
		else Engine.Send(star, "OnTriggerEnter", other);
	}

	static void Show(string name)
	{
		// With no name, this lists the GUI calls of the last frame, one line each.
		if (name == null)
		{
			foreach (string line in Engine.gui) Console.WriteLine(line);
			return;
		}
		GameObject found = Engine.objects.Find(o => o.name == name);
		if (found == null)
		{
			Console.WriteLine("no " + name);
			return;
		}
		Transform t = found.transform;
		MeshRenderer mesh = t.GetComponent<MeshRenderer>();
		Camera camera = t.GetComponent<Camera>();
		// Colour is added only for objects with a MeshRenderer, and field of view, with two
		// decimals, only for cameras.
		Console.WriteLine(name + ": position " + t.position + " rotation " + t.eulerAngles + " scale " + t.localScale
			+ (mesh == null ? "" : " colour " + mesh.material.color)
			+ (camera == null ? "" : " fov " + camera.fieldOfView.ToString("F2", CultureInfo.InvariantCulture)));
	}

	static GameObject Obj(string name, string tag = "Untagged", GameObject parent = null)
	{
		GameObject o = new GameObject(name) { tag = tag };
		if (parent != null) o.transform.parent = parent.transform;
		return o;
	}

	static AudioClip Clip(string name)
	{
		return new AudioClip { name = name };
	}

	static void Startup()
	{
		GameObject news = Obj("news");
		news.AddComponent<newsScroller>();
		// Prefab takes news and its children out of the live objects, so they get no calls;
		// menuMusic keeps it as the template to clone.
		Engine.Prefab(news);
		GameObject music = Obj("menuMusic");
		music.AddComponent<menuMusic>().newsPrefab = news.transform;
		// While disabled, sendToMenu gets no Start or Update calls until a script enables it.
		music.AddComponent<sendToMenu>().enabled = false;
		music.AddComponent<startUp>();
	}

	static void MainMenu()
	{
		Obj("camera", "MainCamera").AddComponent<Camera>().transform.position = new Vector3(0f, 1f, -10f);
		GameObject menu = Obj("menu");
		menu.AddComponent<AudioSource>();
		foreach (string item in new[] { "play", "upgrades", "credits", "options", "stats", "quit" })
			Obj(item, "Untagged", menu).AddComponent<textLookat>().click = Clip("click");
	}

	static void UpgradeMenu()
	{
		GameObject ship = Obj("ship");
		mouseOrbit orbit = Obj("camera", "MainCamera").AddComponent<mouseOrbit>();
		orbit.gameObject.AddComponent<Camera>();
		orbit.target = ship.transform;
		GameObject shop = Obj("upgradeMenu");
		shop.AddComponent<AudioSource>();
		upgradeGUI gui = shop.AddComponent<upgradeGUI>();
		gui.scripts = new MonoBehaviour[] { orbit };
		gui.green = new GUIStyle { name = "green" };
		gui.red = new GUIStyle { name = "red" };
		gui.click = Clip("click");
	}

	static void Game()
	{
		GameObject track = Obj("track", "Spline");
		track.AddComponent<MeshRenderer>();
		Spline spline = track.AddComponent<Spline>();
		musicProfiler profiler = track.AddComponent<musicProfiler>();
		trackColorChanger colours = track.AddComponent<trackColorChanger>();
		colours.enabled = false;
		// Six colours, running from blue through cyan, green, yellow and orange to red.
		colours.colors = new[] { new Color(0f, 0f, 1f, 1f), new Color(0f, 1f, 1f, 1f), new Color(0f, 1f, 0f, 1f), new Color(1f, 1f, 0f, 1f), new Color(1f, 0.5f, 0f, 1f), new Color(1f, 0f, 0f, 1f) };

		GameObject player = Obj("player");
		player.AddComponent<SplineAnimator>().spline = spline;
		// The ship is nested under body under player, so it follows the player's SplineAnimator.
		GameObject ship = Obj("ship", "Untagged", Obj("body", "Untagged", player));
		ship.AddComponent<shipTilt>();
		ship.AddComponent<BoxCollider>();
		profiler.player = player.transform;

		GameObject camera = Obj("camera", "Camera");
		camera.AddComponent<SplineAnimator>().spline = spline;
		Obj("splineCamera", "SplineCamera", camera).AddComponent<Camera>();
		GameObject main = Obj("mainCamera", "MainCamera");
		main.AddComponent<Camera>();
		main.AddComponent<AudioSource>();
		main.AddComponent<OVRImageEffectBase>();

		GameObject fireworks = Obj("fireworks", "Fireworks");
		fireworks.AddComponent<SplineAnimator>().spline = spline;
		fireworks.AddComponent<ParticleSystem>();
		// Start is only called on enabled scripts, so the particles play only once this is
		// enabled.
		fireworks.AddComponent<fireworkHandler>().enabled = false;
		scoreHandler score = Obj("score", "Score").AddComponent<scoreHandler>();
		score.enabled = false;
		score.success = Clip("success");
		score.fail = Clip("fail");
		Obj("pause").AddComponent<pauseHandler>().game = true;

		GameObject scenery = Obj("scenery");
		scenery.AddComponent<SplineAnimator>();
		GameObject piece = Obj("piece", "Untagged", scenery);
		piece.AddComponent<MeshRenderer>();
		piece.AddComponent<starScenery>();
		Engine.Prefab(scenery);
		profiler.starScenery = scenery.transform;
		// stars holds only Gold and Red, while starsRD holds one prefab for every StarType in enum
		// order.
		profiler.stars = new[] { Star(starTriggerHandler.StarType.Gold), Star(starTriggerHandler.StarType.Red) };
		profiler.starsRD = Enum.GetValues(typeof(starTriggerHandler.StarType)).Cast<starTriggerHandler.StarType>().Select(Star).ToArray();
		GameObject bullet = Obj("bullet");
		bullet.AddComponent<SplineAnimator>();
		// The "shot" step looks for clones of this Bullet-tagged child.
		Obj("shot", "Bullet", bullet).AddComponent<BoxCollider>();
		Engine.Prefab(bullet);
		profiler.bullet = bullet.transform;
	}

	static Transform Star(starTriggerHandler.StarType type)
	{
		// For example, Gold gives "goldStar".
		GameObject star = Obj(type.ToString().ToLower() + "Star");
		star.AddComponent<MeshRenderer>();
		star.AddComponent<SplineAnimator>();
		GameObject trigger = Obj("trigger", "Untagged", star);
		trigger.AddComponent<BoxCollider>();
		starTriggerHandler handler = trigger.AddComponent<starTriggerHandler>();
		handler.starType = type;
		handler.hitSound = Clip("hit");
		// The hit particles start inactive, so they get no calls until activated.
		Obj("particles", "Untagged", trigger).AddComponent<ParticleSystem>().gameObject.SetActive(false);
		Engine.Prefab(star);
		return star.transform;
	}
}
