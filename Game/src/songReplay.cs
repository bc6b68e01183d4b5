/*
 * Plays the song at the path saved under "Song Path" through a public static FMOD system and
 * channel. It starts 35 seconds in, at low volume, without looping. Quitting stops the channel and
 * closes the system.
 */
using UnityEngine;
public class songReplay : MonoBehaviour
{
	bool playing;
	public static FMOD.System system;
	FMOD.Sound sound;
	public static FMOD.Channel channel;
	void Start()
	{
		system = null;
		channel = null;
		FMOD.Factory.System_Create(ref system);
		system.init(32, FMOD.INITFLAGS.NORMAL, System.IntPtr.Zero);
		startSong(PlayerPrefs.GetString("Song Path"));
	}
	void startSong(string path)
	{
		system.createSound(path, FMOD.MODE.SOFTWARE, ref sound);
		sound.setMode(FMOD.MODE.LOOP_OFF);
		// The sound starts paused so its volume and position are set before it is heard.
		system.playSound(FMOD.CHANNELINDEX.FREE, sound, true, ref channel);
		channel.setVolume(0.1f);
		channel.setPosition(35000, FMOD.TIMEUNIT.MS);
		channel.setPaused(false);
	}
	void OnApplicationQuit()
	{
		channel.stop();
		system.close();
	}
}
