/*
 * Builds the music menu from two IMGUI windows: a song list filled by addSong messages sent to
 * this GameObject, and a game-mode panel. The menu field holds the state, and t holds the time it
 * began, so Update can slide and grow the window rectangles for a fixed time after each change.
 * Picking a song stores its path under "Song Path" in PlayerPrefs and opens the mode panel.
 * Picking a mode stores "GameMode" and loads the "Game" scene.
 */
using UnityEngine;
using System.IO;
using System.Diagnostics;
using TagLib;
using System.Collections;

public class mainMenu : MonoBehaviour
{
	public  GUISkin skin;
	public AudioClip click;
	private Rect songSelectRect;
	private Rect gameModeRect;
	private Vector2 scrollPosition;
	private ArrayList songPaths;
	private ArrayList songNames;
	/// <summary>
	/// Time.time when the current transition began; every change of menu resets it so the
	/// animations in Update restart from zero.
	/// </summary>
	private float t;
	public float w = 284;
	public float h = 160;
	/// <summary>
	/// 0 shows the song list, 1 the game-mode panel, and 2 the slide back from the mode panel,
	/// which turns into 0 when it ends.
	/// </summary>
	private int menu;
	private bool loadingGame;
	private bool playing;
	private string[] buttonLabels = { "Main Menu", "Open Music Folder", "Refresh" };
	private string error, error2;
	
	// Use this for initialization
	private void Awake()
	{
		menu = 0;
		songPaths = new ArrayList();
		songNames = new ArrayList();
		t = Time.time;
	}
	
	// Update is called once per frame
	private void Update()
	{
		// Each window takes 75% of the screen, held between 500 and 1000 wide and 400 and 800
		// high; a 1920-wide screen gives 1440, clamped to 1000.
		float bigW = Mathf.Clamp(Screen.width * 0.75f, 500, 1000);
		float bigH = Mathf.Clamp(Screen.height * 0.75f, 400, 800);
		
		if (menu == 0)
		{
			// The opening zoom lasts a quarter second: 0.125 s after t the factor is 0.5, so the
			// width is halfway from 10% of bigW to bigW, which is 0.55 bigW.
			if( ( Time.time - t ) * 4 >= 1 )
			{
				songSelectRect = new Rect(Screen.width/2 - bigW / 2, Screen.height/2 - bigH / 2, bigW, bigH);
			}
			else
			{
				float x = Mathf.Lerp( bigW / 2, Screen.width/2 - bigW / 2, ( Time.time - t ) * 4 );
				float y = Mathf.Lerp( Screen.height, Screen.height/2 - bigH / 2, ( Time.time - t ) * 4 );
				float width = Mathf.Lerp( bigW * 0.1f, bigW, ( Time.time - t ) * 4 );
				float height = Mathf.Lerp( bigH * 0.1f, bigH, ( Time.time - t ) * 4 );
				
				songSelectRect = new Rect(x, y, width, height);
				// Keeps the mode panel off screen while the song list opens.
				gameModeRect = new Rect(-500, 0, 0, 0);
			}
		}
		else if (menu == 1)
		{
			// Both panels move together over half a second: the mode panel comes in from past the
			// right edge and the song list goes out to it.
			if( ( Time.time - t ) * 2 >= 1 )
			{
				gameModeRect = new Rect(Screen.width/2 - bigW / 2, Screen.height/2 - bigH / 2, bigW, bigH);
			}
			else
			{
				float x = Mathf.Lerp( Screen.width + bigW + 100, Screen.width/2 - bigW / 2, ( Time.time - t ) * 2 );
				float x2 = Mathf.Lerp( Screen.width/2 - bigW / 2, Screen.width + bigW + 100, ( Time.time - t ) * 2 );
				gameModeRect = new Rect(x, Screen.height/2 - bigH / 2, bigW, bigH);
				songSelectRect = new Rect(x2, Screen.height/2 - bigH / 2, bigW, bigH);
			}
		}
		else if (menu == 2)
		{
			if( ( Time.time - t ) * 2 >= 1 )
			{
				// By now more than a quarter second has passed since t, so state 0 places the song
				// list at full size at once, and gameModeRect keeps its last slid-out position.
				menu = 0;
			}
			else
			{
				float x = Mathf.Lerp( Screen.width + bigW + 100, Screen.width/2 - bigW / 2, ( Time.time - t ) * 2 );
				float x2 = Mathf.Lerp( Screen.width/2 - bigW / 2, Screen.width + bigW + 100, ( Time.time - t ) * 2 );
				gameModeRect = new Rect(x2, Screen.height/2 - bigH / 2, bigW, bigH);
				songSelectRect = new Rect(x, Screen.height/2 - bigH / 2, bigW, bigH);
			}
		}
	}
	
	private void OnGUI()
	{
		GUI.skin = skin;
		
		if( loadingGame )
		{
			GUILayout.Label("Loading...");
		}
		
		GUI.Window( 0, songSelectRect, songWindow, "Song Selection");
		GUI.Window( 1, gameModeRect, gameWindow, "Game Mode");
	}
	
	/// <summary>
	/// Appends to songNames and songPaths at the same index, so the two lists stay parallel, which
	/// songWindow relies on. The name prefers the first album artist over the first performer; with
	/// neither, null is stored and the list shows the file name.
	/// </summary>
	private void addSong(string path)
	{
		TagLib.File tagFile = TagLib.File.Create (path);
		string artist;
		
		//Artist or Alt-Artist
		if( tagFile.Tag.AlbumArtists.Length > 0 )
		{
			artist = tagFile.Tag.AlbumArtists[0];
		}
		else if( tagFile.Tag.Performers.Length > 0 )
		{
			artist = tagFile.Tag.Performers[0];
		}
		else
		{
			artist = null;
			print("No Artist data for: " + path);
		}
		
		if(artist != null)
		{
			songNames.Add(artist + " - " + tagFile.Tag.Title);
		}
		else
		{
			songNames.Add(null);
		}
		songPaths.Add (path);
	}
	
	private void songWindow( int id )
	{
		int i = 0;
		// -1 means no cell is selected, so the grid returns a button index only on the frame it is
		// clicked.
		int selection = -1;
		
		selection = GUILayout.SelectionGrid(selection, buttonLabels, 3);
		
		if( selection == 0 )
		{
			Application.LoadLevel("MainMenu");
			transform.GetComponent<AudioSource>().PlayOneShot(click);
		}
		else if( selection == 1 )
		{
			string folderPath = string.Empty;
			
			if( Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer )
			{
				folderPath = Application.dataPath + "/Music";
				folderPath = folderPath.Replace("/","\\");
				
				Process.Start("explorer.exe", folderPath);
			}
			else if( Application.platform == RuntimePlatform.OSXPlayer )
			{
				folderPath = Application.dataPath + "/Music/";
				if( !folderPath.StartsWith("/") )
				{
					folderPath = "/" + folderPath;
				}
				if( !folderPath.EndsWith("/") )
				{
					folderPath = folderPath + "/";
				}
				
				ProcessStartInfo pInfo = new ProcessStartInfo("open", "'" + folderPath + "' -R ");
				pInfo.UseShellExecute = false;
				Process.Start(pInfo);
			}
			
			transform.GetComponent<AudioSource>().PlayOneShot(click);
		}
		else if( selection == 2 )
		{
			// Both lists are emptied before the refresh message causes a rescan;
			// musicHandler.refresh calls getSongs, which re-adds each file through addSong.
			songPaths = new ArrayList();
			songNames = new ArrayList();
			gameObject.SendMessage("refresh");
			transform.GetComponent<AudioSource>().PlayOneShot(click);
		}
		
		scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		
		// i counts every entry, null names included, so songPaths[i] is the path for the button
		// being drawn.
		foreach(string songName in songNames)
		{
			if (songName != null )
			{
				if (GUILayout.Button(songName))
				{
					PlayerPrefs.SetString("Song Path", songPaths[i].ToString());
					menu = 1;
					t = Time.time;
					transform.GetComponent<AudioSource>().PlayOneShot(click);
				}
			}
			else
			{
				string noMetaFileName = Path.GetFileNameWithoutExtension(songPaths[i].ToString());
				
				if (GUILayout.Button(noMetaFileName))
				{
					PlayerPrefs.SetString("Song Path", songPaths[i].ToString());
					menu = 1;
					t = Time.time;
					transform.GetComponent<AudioSource>().PlayOneShot(click);
				}
			}
			
			i++;
		}
		GUILayout.EndScrollView();
	}
	
	private void gameWindow(int id)
	{
		if(GUILayout.Button("Back"))
		{
			menu = 2;
			t = Time.time;
			transform.GetComponent<AudioSource>().PlayOneShot(click);
		}
		
		GUILayout.Space(20);
		
		GUILayout.BeginHorizontal();
		// The click is checked after the button is drawn, so while loading the buttons still show
		// but clicks do nothing.
		if(GUILayout.Button("Starpocalypse", GUILayout.MaxWidth(gameModeRect.width/2)) && !loadingGame)
		{
			PlayerPrefs.SetString("GameMode", "Starpocalypse");
			LoadGame();
			transform.GetComponent<AudioSource>().PlayOneShot(click);
		}
		if(GUILayout.Button("Rainbow Dash", GUILayout.MaxWidth(gameModeRect.width/2)) && !loadingGame)
		{
			PlayerPrefs.SetString("GameMode", "RainbowDash");
			LoadGame();
			transform.GetComponent<AudioSource>().PlayOneShot(click);
		}
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		if(GUILayout.Button("Coming Soon", GUILayout.MaxWidth(gameModeRect.width/2)) && !loadingGame)
		{
			transform.GetComponent<AudioSource>().PlayOneShot(click);
		}
		GUILayout.EndHorizontal();
	}
	
	/// <summary>
	/// Makes OnGUI show the loading label and makes the mode buttons ignore further clicks.
	/// </summary>
	private void LoadGame()
	{
		loadingGame = true;
		Application.LoadLevel("Game");
	}
}
