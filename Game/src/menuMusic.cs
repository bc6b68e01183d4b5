/*
 * Finds audio files in a Music folder under the game's data path, plays a randomly chosen one
 * through an FMOD system, and keeps that object alive across scene loads. Start builds the song
 * list and creates the FMOD system, then either enables sendToMenu straight away when no file was
 * found or starts a random song. Update polls the channel, starts another random song when the
 * current one ends, and spawns a news ticker whenever the static createNews flag is set. In scene
 * index 6 it fades the volume out over four seconds, then shuts FMOD down and destroys itself. The
 * song title and times are published as static strings for newsScroller to display.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Linq;
using System;
using LaunchieLib;
using TagLib;

public class menuMusic : MonoBehaviour {

	public Texture2D darkpx;
	public GUISkin skin;
	public Transform newsPrefab;

	Rect slidingTextRect;

	
	FMOD.System system;
	FMOD.Sound sound;
	FMOD.Channel channel;
	
	/// <summary>
	/// Forward-slash paths of the matching files, in the order Directory.GetFiles returned them;
	/// song ids are indexes into this list.
	/// </summary>
	ArrayList songPaths;
	/// <summary>
	/// Set by CreateNews and consumed by Update, which spawns one ticker and clears the flag.
	/// </summary>
	public static bool createNews;

	private bool playing;
	/// <summary>
	/// Static so newsScroller can read them without a reference to this component; curPos is
	/// refreshed every frame, while currentSong and endPos change once per song.
	/// </summary>
	public static string currentSong;
	public static string curPos;
	public static string endPos;
	
	private uint length;
	private uint pos;

	/// <summary>
	/// Latches the time at which scene 6 was first seen, so the fade is measured from that moment.
	/// </summary>
	private bool setNow;
	private float now;
	
	private string path;

	void Start () {
		createNews = false;
		currentSong = string.Empty;
		curPos = string.Empty;
		endPos = string.Empty;
		DontDestroyOnLoad(transform);
		songPaths = new ArrayList();
		if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer) {
			path = Application.dataPath + "/Music";
		} else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor) {
			path = Application.dataPath + "/Music/";
			// Adds a leading slash when dataPath lacks one, so "C:/Game/Data/Music/" becomes
			// "/C:/Game/Data/Music/".
			if (!path.StartsWith("/")){
				path = "/" + path;
			}
		}
		print (path);
		if (Directory.Exists(path)) {
			var allowedExtensions = new[] {".MP3", ".WAV", ".OGG", ".M4A", ".WMA", ".FLAC"}; // Allowed file extensions
			string[] files = Directory.GetFiles(path);
			foreach (string file in files) {
				// The comparison ignores case, so both "song.mp3" and "SONG.MP3" are accepted.
				if (allowedExtensions.Contains(Path.GetExtension(file), StringComparer.OrdinalIgnoreCase)) { // Check if file extension is valid.
					string normalizedPath = file.Replace(@"\", @"/");
					songPaths.Add(normalizedPath);
				}
			}
		}
		FMOD.Factory.System_Create(ref system);
		// Allows up to 32 channels.
		system.init(32, FMOD.INITFLAGS.NORMAL, System.IntPtr.Zero);

		// On the first Start the channel is still unassigned, so playing keeps its default false
		// and the branch below starts a song.
		if (channel != null) {
			channel.isPlaying (ref playing);
		}
		// Without a song to play, the main menu loads at once.
		if (songPaths.Count == 0) {
			transform.GetComponent<sendToMenu>().enabled = true;
		} else if(!playing) {
			System.Random rand = new System.Random();
			// The upper bound of Next is exclusive, so three songs give an index from 0 to 2.
			int randomItem = rand.Next(0, songPaths.Count);
			startSong(randomItem);		
			GetSongData(songPaths[randomItem].ToString());
		}
		CreateNews();

	}

	void Update () {
		// Without a song no channel was made, and there is nothing to play or fade.
		if (channel == null) return;
		channel.getPosition(ref pos, FMOD.TIMEUNIT.MS);
		channel.isPlaying(ref playing);

		if(createNews){
			SpawnNews();
			createNews = false;
		}

		// The previous sound is released before startSong overwrites the reference; the new random
		// pick may repeat the same song.
		if(!playing) {
			System.Random rand = new System.Random();
			int randomItem = rand.Next(0, songPaths.Count);
			sound.release();
			startSong(randomItem);	
			GetSongData(songPaths[randomItem].ToString());
		}

		if (Application.loadedLevel == 6){
			if (setNow == false){
				now = Time.time;
				setNow = true;
			}
			// Volume falls from 0.4 to 0 over four seconds; for example, two seconds in gives
			// Lerp(.4, 0, .5) = 0.2.
			channel.setVolume(Mathf.Lerp(.4f,0,(Time.time-now)/4));
			if ((Time.time-now)/4 >= 1){
				channel.stop();
				sound.release();
				system.close();
				Destroy(transform.gameObject);
			}
		}

		// Converts the position in milliseconds to a time of day so it can be formatted, so 83500
		// ms becomes "1:23".
		TimeSpan s = TimeSpan.FromMilliseconds(pos);
		DateTime d = new DateTime(s.Ticks);
		curPos = d.ToString("m:ss");


	}
	
	void OnGUI () {
	}
	
	/// <summary>
	/// The song is created paused so its volume is set before it can be heard, then unpaused;
	/// length is stored here, and GetSongData reads it, so this call must come first.
	/// </summary>
	void startSong(int id) {
		string songPath = songPaths[id].ToString();
		
		system.createSound(songPath, FMOD.MODE.SOFTWARE, ref sound);
		sound.setMode(FMOD.MODE.LOOP_OFF);

		system.playSound(FMOD.CHANNELINDEX.FREE, sound, true, ref channel);
	
		channel.setVolume (.4f);
		sound.getLength(ref length, FMOD.TIMEUNIT.MS);

		channel.setPaused (false);

		// In scene 0, starting a song enables sendToMenu, which loads the main menu.
		if (Application.loadedLevel == 0){
			transform.GetComponent<sendToMenu>().enabled = true;
		}
	}

	void OnApplicationQuit () {
		if (channel != null) {
			channel.stop();
			sound.release();
		}
		system.close();
	}

	/// <summary>
	/// Takes the artist from the album artists, falling back to the first performer; when there is
	/// no artist or no title, the file name is shown instead.
	/// </summary>
	void GetSongData(string path){

		var file = TagLib.File.Create (path);
		string artist;
		if (file.Tag.AlbumArtists.Length > 0) {
			artist = file.Tag.AlbumArtists[0];
		} else if (file.Tag.Performers.Length > 0) {
			artist = file.Tag.Performers[0];
		} else {
			artist = null;
			print ("No Artist data for: " + path);
		}
		if (artist != null && file.Tag.Title != null) {
			currentSong = artist + " - " + file.Tag.Title;
		} else {
			// "/Game/Music/track.mp3" is shown as "track".
			currentSong = Path.GetFileNameWithoutExtension(path);
		}

		TimeSpan s = TimeSpan.FromMilliseconds(length);
		DateTime d = new DateTime(s.Ticks);
		endPos = d.ToString("m:ss");
	}

	public static void CreateNews(){
		createNews = true;
	}

	/// <summary>
	/// The ticker is placed at the prefab's own position and rotation and parented here, so it is
	/// destroyed along with this object.
	/// </summary>
	void SpawnNews () {
		Transform newsArea = Instantiate (newsPrefab,newsPrefab.position,newsPrefab.rotation) as Transform;
		newsArea.parent = transform;
	}
}
