/*
 * Plays the audio file whose path is stored under the "Song Path" player preference through FMOD
 * and turns its spectrum into eight band levels each frame, which stretch the assigned cubes
 * vertically. Start creates the system, sound and channel that Update reads, and OnApplicationQuit
 * releases them in reverse order.
 */
using UnityEngine;
using System;

public class frequencyTest : MonoBehaviour {

	private FMOD.System system;
	private FMOD.Sound sound;
	private FMOD.Channel channel;
	
	private float[] curValues = new float[8];
	private float[] samples = new float[256];
	private float[] samples2 = new float[256];
	private float average;
	private int sampleAmt = 256;
	private uint length;
	private uint pos;
	
	public Transform[] cubes;
	public int baseNumber;
	
	void Start () {
		FMOD.Factory.System_Create(ref system);
		system.init(32, FMOD.INITFLAGS.NORMAL, IntPtr.Zero);
		
		startSong(PlayerPrefs.GetString("Song Path"));
		
		sound.getLength(ref length, FMOD.TIMEUNIT.MS);
	}
	
	// Update is called once per frame
	void Update () {
		channel.getSpectrum(samples, sampleAmt, 0, FMOD.DSP_FFT_WINDOW.BLACKMANHARRIS);
		channel.getSpectrum(samples2, sampleAmt, 1, FMOD.DSP_FFT_WINDOW.BLACKMANHARRIS);
		
		for(int i = 0; i < 8; i++)
		{
			average = 0;
			int m = 0;
			// Band i reads the first 2^(i+1) bins, always starting at bin 0, so the ranges
			// overlap: band 0 covers bins 0–1 and band 7 all 256.
			int tranch = (int)Mathf.Pow(2, i) * 2;
			for(int j = 0; j < tranch; j++)
			{
				// Left and right spectra are averaged and each bin weighted by its index plus one,
				// so band 0 is (b0 + 2·b1) / 2.
				average += ((samples[m] + samples2[m]) / 2) * (m + 1);
				m++;
			}
			average /= m;
			curValues[i] = average;
		}
		
		// baseNumber plus the number of cubes must not exceed 8, or curValues is read past its
		// end.
		int band = baseNumber;
		foreach(Transform cube in cubes)
		{
			cube.localScale = new Vector3(1, curValues[band] * 3, 1);
			band++;
		}
	}
	
	void OnGUI() {
		GUILayout.Label(pos.ToString());
	}
	
	void startSong(string s)
	{
		system.createSound(s, FMOD.MODE.SOFTWARE, ref sound);
		sound.setMode(FMOD.MODE.LOOP_OFF);
		system.playSound(FMOD.CHANNELINDEX.FREE, sound, true, ref channel);
		channel.setVolume(0.4f);
		channel.setPaused(false);
	}
	
	void OnApplicationQuit()
	{
		channel.stop();
        sound.release();
		system.close();
	}
}
