// Replacement for the FMOD Ex sound engine's C# API, not FMOD itself: only the calls that the game
// makes. createSound decodes the whole file (.wav with NAudio.Core, .mp3 with NLayer, .ogg with
// NVorbis); a channel's position runs with real time while unpaused; getSpectrum is an FFT
// (NAudio.Dsp) of the samples at the current position. No sound reaches a device.
using System.Collections.Generic;
using System.Diagnostics;
using NAudio.Dsp;
using NAudio.Wave;

namespace FMOD
{
	public enum RESULT { OK, ERR_FORMAT, ERR_INVALID_HANDLE, ERR_INVALID_PARAM }

	public enum INITFLAGS { NORMAL }

	public enum MODE { SOFTWARE, LOOP_OFF }

	public enum CHANNELINDEX { FREE = -1 }

	public enum TIMEUNIT { MS }

	public enum DSP_FFT_WINDOW { BLACKMANHARRIS }

	public class Factory
	{
		public static RESULT System_Create(ref System system)
		{
			system = new System();
			return RESULT.OK;
		}
	}

	public class System
	{
		readonly List<Channel> channels = new List<Channel>();

		public RESULT init(int maxchannels, INITFLAGS flags, global::System.IntPtr extradriverdata) { return RESULT.OK; }

		/// <summary>
		/// A file that can't be decoded gives ERR_FORMAT and leaves sound as it was.
		/// </summary>
		public RESULT createSound(string name, MODE mode, ref Sound sound)
		{
			try
			{
				Sound decoded = new Sound();
				if (name.EndsWith(".mp3", global::System.StringComparison.OrdinalIgnoreCase))
				{
					using (NLayer.MpegFile mp3 = new NLayer.MpegFile(name))
						decoded = ReadAll(mp3.SampleRate, mp3.Channels, mp3.ReadSamples);
				}
				else if (name.EndsWith(".wav", global::System.StringComparison.OrdinalIgnoreCase))
				{
					using (WaveFileReader wav = new WaveFileReader(name))
					{
						ISampleProvider samples = wav.ToSampleProvider();
						decoded = ReadAll(samples.WaveFormat.SampleRate, samples.WaveFormat.Channels, samples.Read);
					}
				}
				else if (name.EndsWith(".ogg", global::System.StringComparison.OrdinalIgnoreCase))
				{
					using (NVorbis.VorbisReader ogg = new NVorbis.VorbisReader(name))
						decoded = ReadAll(ogg.SampleRate, ogg.Channels, ogg.ReadSamples);
				}
				if (decoded.rate <= 0 || decoded.channels <= 0) return RESULT.ERR_FORMAT;
				sound = decoded;
				return RESULT.OK;
			}
			catch (global::System.Exception)
			{
				return RESULT.ERR_FORMAT;
			}
		}

		/// <summary>
		/// A sound of all the samples that read gives.
		/// </summary>
		static Sound ReadAll(int rate, int channels, global::System.Func<float[], int, int, int> read)
		{
			List<float> all = new List<float>();
			float[] buffer = new float[65536];
			int n;
			while ((n = read(buffer, 0, buffer.Length)) > 0)
				all.AddRange(new global::System.ArraySegment<float>(buffer, 0, n));
			return new Sound { rate = rate, channels = channels, data = all.ToArray() };
		}

		public RESULT playSound(CHANNELINDEX channelid, Sound sound, bool paused, ref Channel channel)
		{
			if (sound == null || sound.released) return RESULT.ERR_INVALID_HANDLE;
			channel = new Channel(sound, paused);
			channels.Add(channel);
			return RESULT.OK;
		}

		public RESULT close()
		{
			foreach (Channel channel in channels) channel.stop();
			return RESULT.OK;
		}
	}

	public class Sound
	{
		internal float[] data;
		internal int rate, channels;
		internal bool released;

		internal int frames { get { return data.Length / channels; } }

		internal double lengthMs { get { return frames * 1000.0 / rate; } }

		public RESULT setMode(MODE mode) { return RESULT.OK; }

		public RESULT getLength(ref uint length, TIMEUNIT lengthtype)
		{
			length = (uint)lengthMs;
			return RESULT.OK;
		}

		/// <summary>
		/// Stops the channels that play it.
		/// </summary>
		public RESULT release()
		{
			released = true;
			return RESULT.OK;
		}
	}

	public class Channel
	{
		static readonly Dictionary<int, float[]> windows = new Dictionary<int, float[]>();
		readonly Sound sound;
		readonly Stopwatch clock = new Stopwatch();
		double start;
		bool stopped;
		public float volume = 1f;

		internal Channel(Sound sound, bool paused)
		{
			this.sound = sound;
			if (!paused) clock.Start();
		}

		double position { get { return start + clock.Elapsed.TotalMilliseconds; } }

		public RESULT setVolume(float volume)
		{
			this.volume = volume;
			return RESULT.OK;
		}

		public RESULT setPaused(bool paused)
		{
			if (paused) clock.Stop();
			else clock.Start();
			return RESULT.OK;
		}

		/// <summary>
		/// A paused channel is playing; one that has reached the end, or was stopped, is not.
		/// </summary>
		public RESULT isPlaying(ref bool isplaying)
		{
			isplaying = !stopped && !sound.released && position < sound.lengthMs;
			return RESULT.OK;
		}

		public RESULT getPosition(ref uint position, TIMEUNIT postype)
		{
			position = (uint)global::System.Math.Min(this.position, sound.lengthMs);
			return RESULT.OK;
		}

		public RESULT setPosition(uint position, TIMEUNIT postype)
		{
			start = position;
			if (clock.IsRunning) clock.Restart();
			else clock.Reset();
			return RESULT.OK;
		}

		/// <summary>
		/// Magnitudes (0..1, a full-scale sine gives about 1 in its bin) of a 2 * numvalues point
		/// FFT of the channel's samples that end at the current position.
		/// </summary>
		public RESULT getSpectrum(float[] spectrumarray, int numvalues, int channeloffset, DSP_FFT_WINDOW windowtype)
		{
			if (channeloffset >= sound.channels) return RESULT.ERR_INVALID_PARAM;
			int n = numvalues * 2, m = (int)global::System.Math.Round(global::System.Math.Log(n, 2));
			float[] window;
			if (!windows.TryGetValue(n, out window))
			{
				window = new float[n];
				for (int i = 0; i < n; i++) window[i] = (float)FastFourierTransform.BlackmannHarrisWindow(i, n);
				windows[n] = window;
			}
			long end = (long)(position * sound.rate / 1000.0);
			Complex[] data = new Complex[n];
			float windowSum = 0f;
			for (int i = 0; i < n; i++)
			{
				long frame = end - n + i;
				if (frame >= 0 && frame < sound.frames) data[i].X = sound.data[frame * sound.channels + channeloffset] * window[i];
				windowSum += window[i];
			}
			FastFourierTransform.FFT(true, m, data);
			for (int i = 0; i < numvalues; i++)
			{
				double magnitude = global::System.Math.Sqrt(data[i].X * data[i].X + data[i].Y * data[i].Y) * n;
				spectrumarray[i] = (float)global::System.Math.Min(1.0, 2.0 * magnitude / windowSum);
			}
			return RESULT.OK;
		}

		public RESULT stop()
		{
			stopped = true;
			return RESULT.OK;
		}
	}
}
