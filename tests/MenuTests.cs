/*
 * Tests the menu scenes inside a GameFolder: songs are written into Music, a scene is started with
 * Run and driven by step strings, and results are read from Engine.gui, the printed output,
 * Engine.sceneName, Engine.objects and PlayerPrefs. A second Run in the same test starts from the
 * named scene again in the same folder, so one test can try several main menu items.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MenuTests
{
	static float Volume(menuMusic music)
	{
		// menuMusic keeps its channel in a private instance field; if no field of that name
		// exists, GetField gives null and GetValue throws.
		return ((FMOD.Channel)typeof(menuMusic).GetField("channel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(music)).volume;
	}

	[Fact]
	public void TickerShowsTheTaggedSongAndItsTimesAndTheNextSongFollows()
	{
		using (GameFolder game = new GameFolder())
		{
			game.Song("tagged.wav", 2.5, "The Artist", "The Title");
			game.Run("Startup", "frames:90");
			Assert.Contains("scene: MainMenu", game.Output);
			// The 2.5 second song shows its length as 0:02.
			Assert.Contains("label: The Artist - The Title (0:01 / 0:02)", Engine.gui);
			game.Then("frames:110");
			// With only one song in Music, the next song is this one again, so its time restarts
			// at 0:00.
			Assert.Contains("label: The Artist - The Title (0:00 / 0:02)", Engine.gui);
		}
	}

	[Fact]
	public void MusicFadesOutInTheGameAndGoesWithTheTicker()
	{
		using (GameFolder game = new GameFolder())
		{
			game.Song("long.wav", 12, l => 0.1);
			game.Run("Startup", "frames:5", "mouse:play", "until:SongSelection", "click:long", "click:Starpocalypse", "frames:120");
			// 120 frames into the game the menu music has faded to about 0.2; precision 1 rounds
			// both values to one decimal.
			Assert.Equal(0.2f, Volume(game.Find<menuMusic>()), 1);
			Assert.NotNull(game.Find<newsScroller>());
			game.Then("frames:130");
			// 130 frames later neither the menu music nor the ticker object exists.
			Assert.Null(Engine.objects.Find(o => o.GetComponent<menuMusic>() != null || o.GetComponent<newsScroller>() != null));
		}
	}
}

public class MainMenuTests
{
	[Fact]
	public void PlaySlidesTheCameraForASecondThenOpensSongSelection()
	{
		using (GameFolder game = new GameFolder())
		{
			game.Run("MainMenu", "mouse:play", "frames:30");
			Assert.Equal(11.25f, Camera.main.transform.position.x, 2);
			Assert.Contains("sound: click", game.Output);
			game.Then("frames:28");
			// 58 frames after the click the scene has not changed; by 63 frames it is song
			// selection.
			Assert.Equal("MainMenu", Engine.sceneName);
			game.Then("frames:5");
			Assert.Equal("SongSelection", Engine.sceneName);
		}
	}

	[Fact]
	public void HoveredItemTurnsAroundAndEachItemActsOnItsName()
	{
		using (GameFolder game = new GameFolder())
		{
			game.Run("MainMenu", "mouse:credits", "frames:30", "mouse:options");
			// After 30 frames of hovering, the credits item has turned to 180 degrees about y.
			Assert.Equal(180f, Engine.objects.Find(o => o.name == "credits").transform.eulerAngles.y, 1);
			Assert.Contains("print: CREDITS NOT IMPLEMENTED\nsound: click\nprint: Options not implemented", game.Output.Replace("\r", ""));
			game.Then("mouse:stats");
			// No frame is stepped here: the scene changes within the mouse step itself.
			Assert.Equal("StatsMenu", Engine.sceneName);
			game.Run("MainMenu", "mouse:upgrades");
			Assert.Equal("UpgradeMenu", Engine.sceneName);
			game.Run("MainMenu", "mouse:quit");
			Assert.True(Engine.ended);
		}
	}
}

public class SongSelectionTests
{
	[Fact]
	public void SongsAreListedOnceAfterRefreshAndAModeSavesTheSongAndLoadsTheGame()
	{
		using (GameFolder game = new GameFolder())
		{
			string tagged = game.Song("tagged.wav", 1, "Band", "Hit");
			game.Song("plain.wav", 1);
			game.Run("SongSelection", "click:Refresh", "frames:1");
			// Only the two song buttons are picked out and sorted, so each must appear exactly
			// once after Refresh; the tagged file shows artist and title, the plain one its file
			// name.
			Assert.Equal(new[] { "button: Band - Hit", "button: plain" }, Engine.gui.FindAll(l => l.StartsWith("button: Band") || l.StartsWith("button: plain")).ToArray().OrderBy(l => l));
			// Coming Soon and Back must not end the choice; after 40 frames the song is picked
			// again and Rainbow Dash starts the game.
			game.Then("click:Band - Hit", "click:Coming Soon", "click:Back", "frames:40", "click:Band - Hit", "click:Rainbow Dash");
			Assert.Equal(tagged, PlayerPrefs.GetString("Song Path"));
			Assert.Equal("RainbowDash", PlayerPrefs.GetString("GameMode"));
			Assert.Equal("Game", Engine.sceneName);
		}
	}

	[Fact]
	public void EachButtonSavesItsOwnSongBesideABrokenOne()
	{
		using (GameFolder game = new GameFolder())
		{
			string[] songs = { game.Song("a.wav", 1), game.Song("c.wav", 1) };
			string broken = "Music/b.mp3";
			File.WriteAllText(broken, "not an mp3");
			// The broken song must not be listed last, or no button after it could shift.
			for (int i = 0; Directory.GetFiles("Music").Last().EndsWith(".mp3"); i++) File.Move(broken, broken = "Music/b" + i + ".mp3");
			// Each run starts song selection anew and clicks the button named for that file, which
			// must save that file's own path.
			foreach (string song in songs)
			{
				game.Run("SongSelection", "click:" + Path.GetFileNameWithoutExtension(song), "click:Starpocalypse");
				Assert.Equal(song, PlayerPrefs.GetString("Song Path"));
			}
		}
	}

	[Fact]
	public void MissingMusicFolderIsCreated()
	{
		using (GameFolder game = new GameFolder())
		{
			game.Run("SongSelection");
			Assert.True(Directory.Exists("Music"));
		}
	}
}

public class StatsAndShopTests
{
	[Fact]
	public void StatisticsShowTheGamesPlayedThatTheScoreScreenSaved()
	{
		using (GameFolder game = new GameFolder())
		{
			PlayerPrefs.SetFloat("Starpocalypse Games Played", 3);
			PlayerPrefs.SetFloat("Highest Score", 12345.6f);
			game.Run("StatsMenu");
			Assert.Equal("label: 3", Engine.gui[Engine.gui.IndexOf("label: games played") + 1]);
			// 12345.6 is shown rounded to 12,346, with a thousands separator.
			Assert.Equal("label: 12,346", Engine.gui[Engine.gui.IndexOf("label: highest score") + 1]);
		}
	}

	[Fact]
	public void UpgradesAreBoughtWhenThePointsCoverThemAndSaved()
	{
		using (GameFolder game = new GameFolder())
		{
			PlayerPrefs.SetFloat("Upgrade Points", 3000);
			game.Run("UpgradeMenu", "click:Upgrades", "click:Upgrade to 1 for: 1,000", "frames:1");
			Assert.Contains("label: Upgrade Points: 2,000", Engine.gui);
			Assert.Equal(new[] { "label:  [Price: 1,000] (green)", "label:  [Price: 2,500] (red)" }, Engine.gui.GetRange(Engine.gui.IndexOf("label: Maximum Power [Increase your maximum power capacity.]") + 1, 2));
			// Level 2 costs 2500, more than the 2000 left, so saving keeps 2000 points and power
			// level 1.
			game.Then("click:Upgrade to 2 for: 2,500", "click:Save Upgrades");
			Assert.Equal(2000f, PlayerPrefs.GetFloat("Upgrade Points"));
			Assert.Equal(1, PlayerPrefs.GetInt("Max Power Level"));
		}
	}

	[Fact]
	public void ViewShipsOrbitsTheCameraAroundTheShipUntilUpgrades()
	{
		using (GameFolder game = new GameFolder())
		{
			game.Run("UpgradeMenu", "click:View Ships", "axis:Mouse X=1", "fire", "axis:Mouse ScrollWheel=-10", "frames:1");
			Assert.Equal(new[] { "button: Upgrades" }, Engine.gui);
			Transform camera = Camera.main.transform;
			Vector3 offset = camera.position - Engine.objects.Find(o => o.name == "ship").transform.position;
			Assert.Equal(2.5f, camera.eulerAngles.y, 3);
			// Pow with 0.5 takes the square root, so the camera must sit 17.5 from the ship while
			// facing 2.5 degrees about y.
			Assert.Equal(17.5f, Mathf.Pow(offset.x * offset.x + offset.y * offset.y + offset.z * offset.z, 0.5f), 3);
			game.Then("click:Upgrades", "frames:1");
			Assert.Contains("window: Upgrades", Engine.gui);
			Assert.False(camera.GetComponent<mouseOrbit>().enabled);
		}
	}
}
