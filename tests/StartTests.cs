/*
 * Runs the Startup scene for 70 frames in a temporary game folder and checks that it reaches
 * MainMenu, both with one three-second song and with a Music folder that holds only a text file.
 */
using System.IO;
using Xunit;
using UnityEngine;

public class StartTests
{
	[Fact]
	public void StartupLoadsTheMainMenuWithASongPlaying()
	{
		using (GameFolder game = new GameFolder())
		{
			game.Song("Only Song.wav", 3);
			game.Run("Startup", "frames:70");
			Assert.Contains("scene: MainMenu", game.Output);
			Assert.Equal(1, Application.loadedLevel);
			// The label drops the .wav extension and shows 0:01 of 0:03, so the song is already
			// playing.
			Assert.Contains("label: Only Song (0:01 / 0:03)", Engine.gui);
		}
	}

	[Fact]
	public void StartupWithoutAPlayableSongLoadsTheMainMenuQuietly()
	{
		using (GameFolder game = new GameFolder())
		{
			Directory.CreateDirectory("Music");
			File.WriteAllText("Music/notes.txt", "not a song");
			game.Run("Startup", "frames:70", "mouse:quit");
			Assert.Contains("scene: MainMenu", game.Output);
			// No error: line means the text file was skipped rather than failing the startup.
			Assert.DoesNotContain("error:", game.Output);
		}
	}
}
