/*
 * Toggles a pause on Escape by stopping game time and, in the game scene, pausing the
 * musicProfiler's FMOD channel. While paused it draws a menu that can resume, load other scenes or
 * quit, first shutting down that FMOD audio.
 */
using UnityEngine;
using FMOD;

public class pauseHandler : MonoBehaviour
{
	public GUISkin skin;

	public bool game = false;
	
	/// <summary>
	/// Static so musicProfiler can check it without a reference; reset on each Start.
	/// </summary>
	public static bool 	paused;
	private bool 		playingSong;
	
	private Rect windowRect;
	private float w = 300;
	private float h = 400;

	private musicProfiler mp;
	
	void Start ()
	{
		paused = false;
		mp = GameObject.FindGameObjectWithTag("Spline").GetComponent<musicProfiler>();
	}

	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && !paused)
		{
			if(game)
			{
				// Only a channel that is still playing is paused or resumed.
				mp.channel.isPlaying(ref playingSong);
				if (playingSong) mp.channel.setPaused(true);
			}

			Screen.lockCursor = true;
			paused = true;
			Time.timeScale = 0;
		}
		else if (Input.GetKeyDown(KeyCode.Escape) && paused)
		{
			if (game)
			{
				mp.channel.isPlaying(ref playingSong);
				if (playingSong) mp.channel.setPaused(false);
			}
			
			Screen.lockCursor = true;
			paused = false;
			Time.timeScale = 1;
		}
	}
	
	void OnGUI()
	{
		if (paused)
		{
			GUI.skin = skin;

			// Runs on every GUI pass while paused, freeing the cursor for the menu even though
			// Escape locked it.
			Screen.lockCursor = false;
				
			windowRect = new Rect (Screen.width / 2 - w / 2, Screen.height / 2 - h / 2, w, h);

			GUI.Window(0, windowRect, pauseWindow, "Paused");
		}
	}
	
	void pauseWindow(int windowId)
	{
		if (game && GUILayout.Button("Resume"))
		{
			mp.channel.isPlaying(ref playingSong);
			
			if (playingSong) mp.channel.setPaused(false);
			
			Screen.lockCursor = true;
			paused = false;
			Time.timeScale = 1;
		}
		
		if (GUILayout.Button("Main Menu"))
		{
			ReleaseAndStop();

			Application.LoadLevel("MainMenu");

			// Restores time after loading so the next scene is not frozen.
			Time.timeScale = 1;
		}
	
		if (GUILayout.Button("Song Selection"))
		{
			ReleaseAndStop();
			
			Application.LoadLevel("SongSelection");

			Time.timeScale = 1;
		}

		if (GUILayout.Button("Options"))
		{
			print ("Options not implemented.");
		}

		// Less space is left when the Resume button is drawn.
		if (game) GUILayout.Space(190);
		else GUILayout.Space(223);

		if (GUILayout.Button("Quit"))
		{
			ReleaseAndStop();

			Application.Quit();
		}
	}

	void ReleaseAndStop()
	{
		mp.channel.stop();
		mp.sound.release();
		mp.system.close();
	}
}
