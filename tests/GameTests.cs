/*
 * Drives the Game, score, replay and frequency scenes end to end. Each test makes a GameFolder
 * with a generated 440 Hz song, stores its path and a mode in PlayerPrefs, starts a scene and
 * feeds it step strings through Then. Assertions read the drawn lines in Engine.gui, the live
 * objects in Engine.objects, component fields, PlayerPrefs and the FMOD channel. Tests set
 * scorePerSecond to 0 after Play so that only star hits, shots or the fields they set move the
 * score.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
	/// <summary>
	/// xUnit builds a new GameTests for each test, so this list holds only that test's frames; Play
	/// fills it.
	/// </summary>
	readonly System.Collections.Generic.List<string> shown = new System.Collections.Generic.List<string>();

	/// <summary>
	/// Starts the Game scene on a new song in that mode and runs it until play begins, keeping
	/// what each frame showed.
	/// </summary>
	GameFolder Play(string mode, double seconds, Func<double, double> level = null)
	{
		GameFolder game = new GameFolder();
		PlayerPrefs.SetString("Song Path", game.Song("song.wav", seconds, level));
		PlayerPrefs.SetString("GameMode", mode);
		game.Run("Game");
		// Engine.gui is read once before any frame and again after each single frame, so the frame
		// on which scoreHandler turns on is kept too; Find uses First and throws if no object has
		// a scoreHandler.
		for (shown.AddRange(Engine.gui); !game.Find<scoreHandler>().enabled; shown.AddRange(Engine.gui)) game.Then("frames:1");
		// Steps one frame past that switch; what this frame draws is not added to shown.
		game.Then("frames:1");
		return game;
	}

	const string ScoreButtons = "grid: Main Menu | Song Selection | Replay";

	/// <summary>
	/// Runs on to the score screen, clicking to speed its count-up, until its buttons show.
	/// </summary>
	static void ScoreScreen(GameFolder game)
	{
		// The six fire steps hurry the count-up; the loop then allows up to 600 single frames and
		// returns quietly if the buttons never show, leaving the caller's assertion to fail.
		game.Then("until:ScoreMenu", "fire", "fire", "fire", "fire", "fire", "fire");
		for (int i = 0; i < 600 && !Engine.gui.Contains(ScoreButtons); i++) game.Then("frames:1");
	}

	static GameObject Named(string name)
	{
		return Engine.objects.Find(o => o.name == name);
	}

	static starTriggerHandler.StarType[] StarTypes()
	{
		// Distinct then OrderBy sorts by the enum's values, so expected arrays must list types in
		// that order.
		return Engine.objects.Select(o => o.GetComponent<starTriggerHandler>()).Where(h => h != null).Select(h => h.starType).Distinct().OrderBy(t => t).ToArray();
	}

	[Fact]
	public void TrackIsBuiltThenTheShipPlaysAtTheMusicsSpeedWithColourAndFieldOfViewByIntensity()
	{
		using (GameFolder game = Play("Starpocalypse", 40, t => t < 3 ? 0.02 : 0.9))
		{
			string[] statuses = { "Analyzing audio...", "Generating track...", "Generating scenery...", "Placing stars...", "Optimizing..." };
			// Distinct keeps first appearances in order, so the loading frames may show only these
			// five labels, in this order.
			Assert.Equal(statuses.Select(l => "label: " + l), shown.Distinct());
			Assert.Equal(new[] { starTriggerHandler.StarType.Gold, starTriggerHandler.StarType.Red }, StarTypes());
			Assert.True(game.Find<fireworkHandler>().GetComponent<ParticleSystem>().isPlaying);
			Assert.True(game.Find<trackColorChanger>().enabled);
			Assert.False(game.Find<OVRImageEffectBase>().enabled);
			// Vector3 == counts points within 1e-5 as equal, so any scenery at or almost at the
			// origin fails this.
			Assert.DoesNotContain(Engine.objects.Where(o => o.name == "scenery"), o => o.transform.position == Vector3.zero);
			SplineAnimator[] stars = Engine.objects.Select(o => o.GetComponent<starTriggerHandler>()).Where(h => h != null)
				.Select(h => h.transform.parent.GetComponent<SplineAnimator>()).OrderBy(a => a.passedTime).ToArray();
			Transform placed = new GameObject("placed").transform;
			foreach (SplineAnimator star in stars)
			{
				// A scratch transform placed with the star's time and side offset must land on the
				// star; Assert.Equal compares through Vector3.Equals, which uses the same 1e-5
				// test.
				star.spline.Place(placed, star.passedTime, star.sideOffset);
				Assert.Equal(placed.position, star.transform.position);
			}
			Assert.True(stars.Last().transform.position.z > stars.First().transform.position.z + 10f);

			SplineAnimator ship = Named("player").GetComponent<SplineAnimator>();
			game.Then("frames:120");
			float quietSpeed = ship.speed;
			// Precision 3 rounds both values to three decimals; both cameras must read 35 while
			// the song is quiet and 50 once it is loud.
			Assert.Equal(35f, Camera.main.fieldOfView, 3);
			Assert.Equal(35f, Named("splineCamera").GetComponent<Camera>().fieldOfView, 3);
			Assert.Equal("RGBA(0.000, 0.000, 1.000, 1.000)", game.Find<trackColorChanger>().GetComponent<MeshRenderer>().material.color.ToString());
			Quaternion[] scenery = Engine.objects.Where(o => o.name == "scenery").Select(o => o.transform.rotation).ToArray();

			game.Then("fire", "axis:Mouse X=5", "frames:200");
			Assert.True(ship.speed > quietSpeed * 4);
			Assert.Equal(50f, Camera.main.fieldOfView, 3);
			Assert.Equal("RGBA(1.000, 0.000, 0.000, 1.000)", game.Find<trackColorChanger>().GetComponent<MeshRenderer>().material.color.ToString());
			// Single throws unless exactly one Bullet exists; the SplineAnimator carrying it must
			// be further along than the ship.
			Assert.True(Engine.objects.Single(o => o.tag == "Bullet").transform.parent.GetComponent<SplineAnimator>().passedTime > ship.passedTime);
			Vector3 track = ship.transform.eulerAngles;
			Quaternion tilted = Quaternion.Euler(track.x, track.y, track.z - 45f), actual = Named("ship").transform.rotation;
			// q and -q are the same rotation, so the absolute dot product of the two unit
			// quaternions is compared with 1, to four decimals, instead of their components.
			Assert.Equal(1.0, Math.Abs(tilted.x * actual.x + tilted.y * actual.y + tilted.z * actual.z + tilted.w * actual.w), 4);
			// Zip pairs each scenery rotation with its saved one and relies on Engine.objects
			// keeping the same order; only z and w are compared, and one changed pair is enough.
			Assert.Contains(Engine.objects.Where(o => o.name == "scenery").Select(o => o.transform.rotation).Zip(scenery, (a, b) => a.z != b.z || a.w != b.w), turned => turned);
		}
	}

	static GameObject NextStar(starTriggerHandler.StarType type)
	{
		// An enabled BoxCollider marks a star not yet hit, since a hit turns it off; every star
		// object must carry a BoxCollider, or GetComponent gives null and this throws.
		return Engine.objects.Find(o => o.GetComponent<starTriggerHandler>() != null && o.GetComponent<starTriggerHandler>().starType == type && o.GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void GoldStarScoresByTheMultiplierRedTakesAndBreaksTheComboAndAHitStarIsSpent()
	{
		using (GameFolder game = Play("Starpocalypse", 30))
		{
			scoreHandler sh = game.Find<scoreHandler>();
			// With no score over time, each check sees only the star just hit: from combo 14, one
			// gold hit is worth 150 and raises the combo to 15.
			sh.scorePerSecond = 0f;
			sh.combo = 14;
			float start = sh.score;
			GameObject gold = NextStar(starTriggerHandler.StarType.Gold);
			game.Then("hit:gold");
			Assert.Equal(start + 150f, sh.score, 3);
			Assert.Equal(15f, sh.combo);
			Assert.False(gold.GetComponent<BoxCollider>().enabled || gold.transform.parent.GetComponent<MeshRenderer>().enabled);
			Assert.True(gold.transform.GetChild(0).GetComponent<ParticleSystem>().isPlaying);
			// The spent star's collider is off, so NextStar skips it and finds another gold.
			Assert.NotEqual(gold, NextStar(starTriggerHandler.StarType.Gold));
			game.Then("hit:red");
			Assert.Equal(start, sh.score, 3);
			Assert.Equal(0f, sh.combo);
			game.Then("shot:gold");
			Assert.Equal(start + 100f, sh.score, 3);
			Assert.DoesNotContain(Engine.objects, o => o.tag == "Bullet");
			// Carriage returns are stripped because Console line endings may be \r\n; the two hits
			// and the shot each print hit.
			Assert.Contains("sound: hit\nsound: hit\nsound: hit", game.Output.Replace("\r", ""));
		}
	}

	[Fact]
	public void RainbowDashPlacesTheFiveKindsAndScoresMatchingPairs()
	{
		using (GameFolder game = Play("RainbowDash", 60))
		{
			Assert.Equal(Enum.GetValues(typeof(starTriggerHandler.StarType)).Cast<starTriggerHandler.StarType>(), StarTypes());
			scoreHandler sh = game.Find<scoreHandler>();
			sh.scorePerSecond = 0f;
			sh.combo = 19;
			float start = sh.score;
			// From combo 19 the two gold hits together add 1000; the next gold and a red shot then
			// leave the score unchanged and clear the combo.
			game.Then("hit:gold", "hit:gold");
			Assert.Equal(start + 1000f, sh.score, 3);
			game.Then("hit:gold", "shot:red");
			Assert.Equal(0f, sh.combo);
			Assert.Equal(start + 1000f, sh.score, 3);
			Assert.Contains("sound: success\nsound: success\nsound: success\nsound: fail", game.Output.Replace("\r", ""));
		}
	}

	[Fact]
	public void EscapePausesTheSongAndTimeUntilEscapeOrResume()
	{
		using (GameFolder game = Play("Starpocalypse", 10))
		{
			FMOD.Channel channel = game.Find<musicProfiler>().channel;
			uint before = 0, after = 0;
			game.Then("key:Escape");
			float time = Time.time;
			// getPosition fills its ref argument in milliseconds; over 30 paused frames neither it
			// nor Time.time may move.
			channel.getPosition(ref before, FMOD.TIMEUNIT.MS);
			game.Then("frames:30");
			channel.getPosition(ref after, FMOD.TIMEUNIT.MS);
			Assert.Equal(before, after);
			Assert.Equal(time, Time.time);
			Assert.Equal(new[] { "window: Paused", "button: Resume", "button: Main Menu", "button: Song Selection", "button: Options", "button: Quit" }, Engine.gui);
			// Options only prints its notice; Escape then resumes, and after 30 frames the song
			// must have moved on by more than 300 ms.
			game.Then("click:Options", "key:Escape", "frames:30");
			channel.getPosition(ref after, FMOD.TIMEUNIT.MS);
			Assert.True(after > before + 300);
			Assert.Contains("print: Options not implemented.", game.Output);
			game.Then("key:Escape", "click:Resume", "frames:1");
			Assert.False(pauseHandler.paused);
			Assert.True(Time.time > time + 0.5f);
		}
	}

	[Fact]
	public void PauseMenuLeavesTheSongForTheOtherScenesOrQuits()
	{
		foreach (string button in new[] { "Song Selection", "Main Menu", "Quit" })
			using (GameFolder game = Play("Starpocalypse", 10))
			{
				FMOD.Channel channel = game.Find<musicProfiler>().channel;
				bool playing = true;
				game.Then("key:Escape", "click:" + button);
				channel.isPlaying(ref playing);
				Assert.False(playing);
				// Quit must end the engine; the other buttons load the scene named as the button
				// without spaces and set timeScale back to 1.
				Assert.True(button == "Quit" ? Engine.ended : Engine.sceneName == button.Replace(" ", "") && Time.timeScale == 1f);
			}
	}

	[Fact]
	public void ScoreScreenCountsUpAndSavesLevelsTotalsAndRecordsThenReplays()
	{
		using (GameFolder game = Play("RainbowDash", 3))
		{
			PlayerPrefs.SetFloat("Level", 2);
			PlayerPrefs.SetFloat("Experience", 2500);
			PlayerPrefs.SetFloat("Upgrade Points", 100);
			PlayerPrefs.SetFloat("RD Largest Combo", 9);
			scoreHandler sh = game.Find<scoreHandler>();
			sh.scorePerSecond = 0f;
			sh.score = 200000;
			sh.highestCombo = 7;
			sh.blueCollected = 4;
			// Worked: 2500 experience plus 1000 gained is 3500, and reaching level 3 leaves 500;
			// the same 1000 raises the upgrade points from 100 to 1100 and sets Total Experience.
			ScoreScreen(game);
			// Each value label follows its caption label in Engine.gui, so the line after the
			// caption is read.
			Assert.Equal("label: 200,000", Engine.gui[Engine.gui.IndexOf("label: score") + 1]);
			Assert.Equal("label: 4", Engine.gui[Engine.gui.IndexOf("label: blue collected") + 1]);
			Assert.Equal(3f, PlayerPrefs.GetFloat("Level"));
			Assert.Equal(500f, PlayerPrefs.GetFloat("Experience"));
			Assert.Equal(1100f, PlayerPrefs.GetFloat("Upgrade Points"));
			Assert.Equal(1000f, PlayerPrefs.GetFloat("Total Experience"));
			Assert.Equal(200000f, PlayerPrefs.GetFloat("RD Highest Score"));
			Assert.Equal(9f, PlayerPrefs.GetFloat("RD Largest Combo"));
			Assert.Equal(4f, PlayerPrefs.GetFloat("RD Total Blue Stars"));
			game.Then("click:Replay");
			Assert.Equal("Game", Engine.sceneName);
		}
	}

	[Fact]
	public void ScoreScreenWithoutExperienceStillShowsItsButtons()
	{
		foreach (string mode in new[] { "Starpocalypse", "RainbowDash" })
			using (GameFolder game = Play(mode, 3))
			{
				scoreHandler sh = game.Find<scoreHandler>();
				sh.scorePerSecond = 0f;
				sh.score = 0f;
				ScoreScreen(game);
				Assert.Contains(ScoreButtons, Engine.gui);
			}
	}

	[Fact]
	public void StarpocalypseExperienceMultiplierFollowsTheStarTiers()
	{
		using (GameFolder game = Play("Starpocalypse", 3))
		{
			PlayerPrefs.SetFloat("Highest Score", 300000);
			scoreHandler sh = game.Find<scoreHandler>();
			sh.scorePerSecond = 0f;
			sh.score = 100000;
			sh.totalGold = 10;
			sh.totalRed = 5;
			sh.goldCollected = 5;
			sh.highestCombo = 5;
			sh.redCollected = 1;
			game.Then("until:ScoreMenu", "frames:1");
			Assert.Equal(550f, PlayerPrefs.GetFloat("Experience"), 2);
			Assert.Equal(1f, PlayerPrefs.GetFloat("Starpocalypse Games Played"));
			Assert.Equal(5f, PlayerPrefs.GetFloat("Total Gold StarsM"));
			Assert.Equal(5f, PlayerPrefs.GetFloat("Largest Combo"));
			Assert.Equal(300000f, PlayerPrefs.GetFloat("Highest Score"));
		}
	}

	[Fact]
	public void ReplayPlaysTheSongFrom35SecondsAtLowVolume()
	{
		using (GameFolder game = new GameFolder())
		{
			PlayerPrefs.SetString("Song Path", game.Song("song.wav", 40));
			game.Run("ScoreMenu", "frames:30");
			uint position = 0;
			songReplay.channel.getPosition(ref position, FMOD.TIMEUNIT.MS);
			// The position is read after 30 frames of playback, so the accepted range lies
			// somewhat past 35 s.
			Assert.InRange(position, 35400u, 37000u);
			Assert.Equal(0.1f, songReplay.channel.volume);
		}
	}

	[Fact]
	public void FrequencyBarsFollowTheSpectrumBands()
	{
		using (GameFolder game = new GameFolder())
		{
			PlayerPrefs.SetString("Song Path", game.Song("song.wav", 3, t => t < 1 ? 0 : 0.8));
			game.Run("FrequencyTest", "frames:30");
			Assert.All(Enumerable.Range(0, 8), i => Assert.Equal(0f, Named("bar" + i).transform.localScale.y));
			game.Then("frames:60");
			// Once the tone plays, bar 2 must rise above 1 while bar 0 stays at most 0.01.
			Assert.InRange(Named("bar0").transform.localScale.y, 0f, 0.01f);
			Assert.True(Named("bar2").transform.localScale.y > 1f);
		}
	}
}
