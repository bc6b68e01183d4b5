using System;
using System.IO;
using System.Linq;
using NAudio.Wave;
using UnityEngine;

/// <summary>
/// A temporary game folder, the current folder while it lasts; the example runs in it and what it
/// prints is kept in Output.
/// </summary>
public class GameFolder : IDisposable
{
	public readonly string Path = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game" + Guid.NewGuid().ToString("N"))).FullName;
	readonly string previous = Directory.GetCurrentDirectory();
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;

	public GameFolder()
	{
		Directory.SetCurrentDirectory(Path);
		Console.SetOut(output);
	}

	public string Output { get { return output.ToString(); } }

	/// <summary>
	/// A stereo 16-bit song in Music/: a tone whose loudness follows level (0..1) over its seconds.
	/// </summary>
	public string Song(string file, double seconds, Func<double, double> level = null)
	{
		string path = Directory.CreateDirectory("Music").FullName + "/" + file;
		using (WaveFileWriter w = new WaveFileWriter(path, new WaveFormat(44100, 16, 2)))
			for (int i = 0; i < seconds * 44100; i++)
			{
				float s = (float)((level == null ? 0.5 : level(i / 44100.0)) * Math.Sin(i * 2 * Math.PI * 440 / 44100));
				w.WriteSample(s);
				w.WriteSample(s);
			}
		return path.Replace("\\", "/");
	}

	public string Song(string file, double seconds, string artist, string title)
	{
		string path = Song(file, seconds);
		TagLib.File tagged = TagLib.File.Create(path);
		TagLib.Tag tag = tagged.GetTag(TagLib.TagTypes.Id3v2, true);
		tag.Performers = new[] { artist };
		tag.Title = title;
		tagged.Save();
		return path;
	}

	public void Run(params string[] args)
	{
		Program.Run(args);
	}

	/// <summary>
	/// Goes on with more steps.
	/// </summary>
	public void Then(params string[] steps)
	{
		foreach (string step in steps) Program.Step(step);
	}

	public T Find<T>() where T : Component
	{
		return Engine.objects.Select(o => o.GetComponent<T>()).First(c => c != null);
	}

	public void Dispose()
	{
		if (!Engine.ended) Engine.End();
		Console.SetOut(console);
		Directory.SetCurrentDirectory(previous);
		Directory.Delete(Path, true);
	}
}
