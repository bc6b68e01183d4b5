/*
 * Shows the end-of-round scoreboard from the scoreHandler tagged "Score". Start copies that
 * handler's results and destroys it. It then works out the experience earned and writes the new
 * level, experience and lifetime totals to PlayerPrefs straight away. Update counts each figure up
 * from zero, one after another, and replays the level-ups as the experience count grows. OnGUI
 * draws the window every frame through scoreWindow, which shows the navigation buttons only after
 * the count-up has set isDone. Most steps branch on the mode string, "Starpocalypse" or
 * "RainbowDash".
 */
using UnityEngine;
using System.Collections;
public class scoreMenu : MonoBehaviour
{
	public GUISkin skin;
	scoreHandler sh;
	/// <summary>
	/// Five thresholds at 20%, 40%, 60%, 80% and 100% of the round's total, built only in
	/// Starpocalypse mode; they set the experience multiplier.
	/// </summary>
	ArrayList goldStarTiers;
	ArrayList redStarTiers;
	Rect windowRect;
	Vector2 scrollPosition;
	string[] buttonLabels = new string[] { "Main Menu", "Song Selection", "Replay" };
	string mode;
	/// <summary>
	/// Each left click adds 0.5, and it is never reset. At speed 2 a figure counts up in 1 second
	/// instead of 2.
	/// </summary>
	float speed = 1f;
	float valueWidth;
	/// <summary>
	/// Each shown figure is paired with a max or collected target. Update moves the shown value
	/// toward the target and scoreWindow prints the shown value.
	/// </summary>
	float score;
	float maxScore;
	float combo;
	float maxCombo;
	float goldStarC;
	float maxGoldStarC;
	float totalGold;
	float goldStarM;
	float maxGoldStarM;
	float redStarC;
	float maxRedStarC;
	float totalRed;
	/// <summary>
	/// Time.time when the current figure's count-up began.
	/// </summary>
	float now;
	float expMultiplier;
	float shownExpMultiplier;
	float experience;
	float shownExperience;
	/// <summary>
	/// Stored progress toward the next level at load. Update clears it after the first animated
	/// level-up.
	/// </summary>
	float currentExperience;
	/// <summary>
	/// Experience inside the current displayed level; the progress bar's fill is taken from it.
	/// </summary>
	float tempExperience;
	float currentLevel;
	float nextLevel;
	float levelsGained;
	float offsetExp;
	float purpleCollected;
	float shownPurple;
	float blueCollected;
	float shownBlue;
	float greenCollected;
	float shownGreen;
	public GUIStyle expFill;
	public GUIStyle expEmpty;
	public GUIStyle levelMark;
	/// <summary>
	/// Set when the experience count-up ends. It stops Update's counting and lets scoreWindow show
	/// the buttons.
	/// </summary>
	bool isDone;
	bool loadingGame;
	void Start ()
	{
		// The cursor is unlocked so the scoreboard buttons can be clicked.
		if (Screen.lockCursor)
		{
			Screen.lockCursor = false;
		}
		// Throws if no object tagged "Score" exists, because FindGameObjectWithTag then returns
		// null.
		sh = GameObject.FindGameObjectWithTag("Score").GetComponent<scoreHandler>();
		mode = sh.mode;
		maxScore = sh.score;
		maxCombo = sh.highestCombo;
		maxGoldStarC = sh.goldCollected;
		if (mode == "Starpocalypse")
		{
			// Missed gold is the total minus the collected count: 50 total with 38 collected gives
			// 12.
			maxGoldStarM = sh.totalGold - maxGoldStarC;
			totalGold = sh.totalGold;
			totalRed = sh.totalRed;
		}
		else if (mode == "RainbowDash")
		{
			purpleCollected = sh.purpleCollected;
			blueCollected = sh.blueCollected;
			greenCollected = sh.greenCollected;
		}
		maxRedStarC = sh.redCollected;
		if (mode == "Starpocalypse")
		{
			goldStarTiers = new ArrayList();
			redStarTiers = new ArrayList();
			// With 50 gold stars in the round the tiers are 10, 20, 30, 40 and 50.
			goldStarTiers.Add(totalGold * 0.20f);
			goldStarTiers.Add(totalGold * 0.40f);
			goldStarTiers.Add(totalGold * 0.60f);
			goldStarTiers.Add(totalGold * 0.80f);
			goldStarTiers.Add(totalGold);
			redStarTiers.Add(totalRed * 0.20f);
			redStarTiers.Add(totalRed * 0.40f);
			redStarTiers.Add(totalRed * 0.60f);
			redStarTiers.Add(totalRed * 0.80f);
			redStarTiers.Add(totalRed);
			Destroy(sh.gameObject);
			currentExperience = PlayerPrefs.GetFloat("Experience");
			currentLevel = PlayerPrefs.GetFloat("Level");
			nextLevel = currentLevel + 1;
			// The multiplier starts at 1. Combo and gold collected each add 0.1 to 0.5 for the
			// highest tier they reach. Gold missed and red collected each subtract, and for those
			// two the lowest step is any count of at least 1, not the 20% tier. Each figure is an
			// else-if chain, so it counts only once. The result lies between 0 and 2.
			expMultiplier = 1;
			if (maxCombo >= (float) goldStarTiers[4])
				{
					expMultiplier += 0.50f;
				}
				else if (maxCombo >= (float) goldStarTiers[3])
				{
					expMultiplier += 0.40f;
				}
				else if (maxCombo >= (float) goldStarTiers[2])
				{
					expMultiplier += 0.30f;
				}
				else if (maxCombo >= (float) goldStarTiers[1])
				{
					expMultiplier += 0.20f;
				}
				else if (maxCombo >= (float) goldStarTiers[0])
				{
					expMultiplier += 0.10f;
				}
				if (maxGoldStarC >= (float) goldStarTiers[4])
				{
					expMultiplier += 0.50f;
				}
				else if (maxGoldStarC >= (float) goldStarTiers[3])
				{
					expMultiplier += 0.40f;
				}
				else if (maxGoldStarC >= (float) goldStarTiers[2])
				{
					expMultiplier += 0.30f;
				}
				else if (maxGoldStarC >= (float) goldStarTiers[1])
				{
					expMultiplier += 0.20f;
				}
				else if (maxGoldStarC >= (float) goldStarTiers[0])
				{
					expMultiplier += 0.10f;
				}
				if (maxGoldStarM >= (float) goldStarTiers[4])
				{
					expMultiplier -= 0.50f;
				}
				else if (maxGoldStarM >= (float) goldStarTiers[3])
				{
					expMultiplier -= 0.40f;
				}
				else if (maxGoldStarM >= (float) goldStarTiers[2])
				{
					expMultiplier -= 0.30f;
				}
				else if (maxGoldStarM >= (float) goldStarTiers[1])
				{
					expMultiplier -= 0.20f;
				}
				else if (maxGoldStarM >= 1)
				{
					expMultiplier -= 0.10f;
				}
				if (maxRedStarC >= (float) redStarTiers[4])
				{
					expMultiplier -= 0.50f;
				}
				else if (maxRedStarC >= (float) redStarTiers[3])
				{
					expMultiplier -= 0.40f;
				}
				else if (maxRedStarC >= (float) redStarTiers[2])
				{
					expMultiplier -= 0.30f;
				}
				else if (maxRedStarC >= (float) redStarTiers[1])
				{
					expMultiplier -= 0.20f;
				}
				else if (maxRedStarC >= 1)
				{
					expMultiplier -= 0.10f;
				}
				// Example with tiers 10 to 50 and red tiers 2 to 10: combo 42 adds 0.4, gold
				// collected 38 adds 0.3, 12 missed and 3 red each subtract 0.1. That gives 1.5,
				// and a score of 20000 earns 20000/200 × 1.5 = 150.
				experience = (maxScore / 200f) * expMultiplier;
			}
			else if (mode == "RainbowDash")
			{
				Destroy(sh.gameObject);
				currentExperience = PlayerPrefs.GetFloat("Experience");
				currentLevel = PlayerPrefs.GetFloat("Level");
				nextLevel = currentLevel + 1;
				// No multiplier in this mode, so each 200 points give 1 experience.
				experience = maxScore / 200f;
			}
			tempExperience = currentExperience;
			// The final level is worked out and saved here, before any animation. Update only
			// replays the same walk on screen. Going from level N to N+1 costs (N+1) × 1000.
			// Example: level 3 with 3900 stored plus 150 earned makes 4050; that passes 4000,
			// leaving 50 at level 4.
			float savedExperience = experience + currentExperience;
			float savedLevel = currentLevel;
			float savedNextLevel = nextLevel;
			while (savedExperience >= savedNextLevel * 1000)
			{
				savedExperience -= savedNextLevel * 1000;
				savedLevel += 1;
				savedNextLevel += 1;
			}
			float totalExperience = PlayerPrefs.GetFloat("Total Experience") + experience;
			float totalScore = PlayerPrefs.GetFloat("Total Score") + maxScore;
			// Upgrade points grow by the same experience as the totals.
			float upgradePoints = PlayerPrefs.GetFloat("Upgrade Points") + experience;
			PlayerPrefs.SetFloat("Level", savedLevel);
			PlayerPrefs.SetFloat("Experience", savedExperience);
			PlayerPrefs.SetFloat("Total Experience", totalExperience);
			PlayerPrefs.SetFloat("Total Score", totalScore);
			PlayerPrefs.SetFloat("Upgrade Points", upgradePoints);
			// Lifetime counts are kept separately per mode. The largest combo and highest score
			// are replaced only when beaten.
			if (mode == "Starpocalypse")
				{
					float gamesPlayed = PlayerPrefs.GetFloat("Starpocalypse Games Played") + 1;
					float totalGC = PlayerPrefs.GetFloat("Total Gold StarsC") + maxGoldStarC;
					float totalGM = PlayerPrefs.GetFloat("Total Gold StarsM") + maxGoldStarM;
					float totalRC = PlayerPrefs.GetFloat("Total Red StarsC") + maxRedStarC;
					PlayerPrefs.SetFloat("Starpocalypse Games Played", gamesPlayed);
					PlayerPrefs.SetFloat("Total Gold StarsC", totalGC);
					PlayerPrefs.SetFloat("Total Gold StarsM", totalGM);
					PlayerPrefs.SetFloat("Total Red StarsC", totalRC);
					if (maxCombo > PlayerPrefs.GetFloat("Largest Combo"))
					{
						PlayerPrefs.SetFloat("Largest Combo", maxCombo);
					}
					if (maxScore > PlayerPrefs.GetFloat("Highest Score"))
					{
						PlayerPrefs.SetFloat("Highest Score", maxScore);
					}
				}
				else if (mode == "RainbowDash")
				{
					PlayerPrefs.SetFloat("RD Total Gold Stars", PlayerPrefs.GetFloat("RD Total Gold Stars") + maxGoldStarC);
					PlayerPrefs.SetFloat("RD Total Red Stars", PlayerPrefs.GetFloat("RD Total Red Stars") + maxRedStarC);
					PlayerPrefs.SetFloat("RD Total Purple Stars", PlayerPrefs.GetFloat("RD Total Purple Stars") + purpleCollected);
					PlayerPrefs.SetFloat("RD Total Blue Stars", PlayerPrefs.GetFloat("RD Total Blue Stars") + blueCollected);
					PlayerPrefs.SetFloat("RD Total Green Stars", PlayerPrefs.GetFloat("RD Total Green Stars") + greenCollected);
					if (maxCombo > PlayerPrefs.GetFloat("RD Largest Combo"))
					{
						PlayerPrefs.SetFloat("RD Largest Combo", maxCombo);
					}
					if (maxScore > PlayerPrefs.GetFloat("RD Highest Score"))
					{
						PlayerPrefs.SetFloat("RD Highest Score", maxScore);
					}
				}
				// Starts the timer for the first count-up, the score.
				now = Time.time;
	}
	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			speed += 0.5f;
		}
		// The window is 75% of the screen, clamped to 500–1000 by 400–800, and centred. It is
		// rebuilt every frame, so it follows a resize.
		float w = Mathf.Clamp(Screen.width * 0.75f, 500, 1000);
		float h = Mathf.Clamp(Screen.height * 0.75f, 400, 800);
		windowRect = new Rect(Screen.width / 2 - w / 2, Screen.height / 2 - h / 2, w, h);
		// Caps the width of value labels in drawLine and the multiplier line.
		valueWidth = windowRect.width / 2 - 20;
		if (!isDone)
		{
			if (mode == "Starpocalypse")
				{
					// Only one figure counts per frame. Lerp clamps t at 1, so each value lands
					// exactly on its target, and resetting now gives the next figure a fresh
					// 2-second run (shorter once speed has risen). A target of 0 is already equal
					// and is skipped; experience comes last and ends the count-up even at 0.
					if (score != maxScore)
					{
						score = Mathf.Lerp(0, maxScore, (Time.time - now) / 2f * speed);
						if (score == maxScore)
						{
							now = Time.time;
						}
					}
					else if (combo != maxCombo)
					{
						combo = Mathf.Lerp(0, maxCombo, (Time.time - now) / 2f * speed);
						if (combo == maxCombo)
						{
							now = Time.time;
						}
					}
					else if (goldStarC != maxGoldStarC)
					{
						goldStarC = Mathf.Lerp(0, maxGoldStarC, (Time.time - now) / 2f * speed);
						if (goldStarC == maxGoldStarC)
						{
							now = Time.time;
						}
					}
					else if (goldStarM != maxGoldStarM)
					{
						goldStarM = Mathf.Lerp(0, maxGoldStarM, (Time.time - now) / 2f * speed);
						if (goldStarM == maxGoldStarM)
						{
							now = Time.time;
						}
					}
					else if (redStarC != maxRedStarC)
					{
						redStarC = Mathf.Lerp(0, maxRedStarC, (Time.time - now) / 2f * speed);
						if (redStarC == maxRedStarC)
						{
							now = Time.time;
						}
					}
					else if (expMultiplier != shownExpMultiplier)
					{
						shownExpMultiplier = Mathf.Lerp(0, expMultiplier, (Time.time - now) / 2f * speed);
						if (expMultiplier == shownExpMultiplier)
						{
							now = Time.time;
						}
					}
					else
					{
						shownExperience = Mathf.Lerp(0, experience, (Time.time - now) / 2f * speed);
						// offsetExp removes the experience already used by animated level-ups, and
						// currentExperience is cleared after the first one. This keeps the bar in
						// step with the levels Start saved. What passes a level carries over, and
						// one frame may pass several levels.
						tempExperience = shownExperience - offsetExp + currentExperience;
						// Example with level 3, 3900 stored and 150 earned: at 100 shown, the temp
						// value is 4000, so the level becomes 4, the offset becomes 100 and the
						// stored amount drops to 0. At 150 shown the bar holds 50, the same as
						// Start saved.
						while (tempExperience >= nextLevel * 1000)
						{
							tempExperience -= nextLevel * 1000;
							currentLevel += 1;
							nextLevel += 1;
							levelsGained += 1;
							offsetExp = shownExperience - tempExperience;
							currentExperience = 0;
						}
						// Lerp clamps at 1, so the shown experience reaches exactly the earned
						// value and the count-up ends.
						if (experience == shownExperience)
						{
							isDone = true;
						}
					}
				}
				else if (mode == "RainbowDash")
				{
					// Same sequence as Starpocalypse without missed gold or the multiplier. The
					// purple, blue and green counts come before experience.
					if (score != maxScore)
					{
						score = Mathf.Lerp(0, maxScore, (Time.time - now) / 2f * speed);
						if (score == maxScore)
						{
							now = Time.time;
						}
					}
					else if (combo != maxCombo)
					{
						combo = Mathf.Lerp(0, maxCombo, (Time.time - now) / 2f * speed);
						if (combo == maxCombo)
						{
							now = Time.time;
						}
					}
					else if (goldStarC != maxGoldStarC)
					{
						goldStarC = Mathf.Lerp(0, maxGoldStarC, (Time.time - now) / 2f * speed);
						if (goldStarC == maxGoldStarC)
						{
							now = Time.time;
						}
					}
					else if (redStarC != maxRedStarC)
					{
						redStarC = Mathf.Lerp(0, maxRedStarC, (Time.time - now) / 2f * speed);
						if (redStarC == maxRedStarC)
						{
							now = Time.time;
						}
					}
					else if (shownPurple != purpleCollected)
					{
						shownPurple = Mathf.Lerp(0, purpleCollected, (Time.time - now) / 2f * speed);
						if (shownPurple == purpleCollected)
						{
							now = Time.time;
						}
					}
					else if (shownBlue != blueCollected)
					{
						shownBlue = Mathf.Lerp(0, blueCollected, (Time.time - now) / 2f * speed);
						if (shownBlue == blueCollected)
						{
							now = Time.time;
						}
					}
					else if (shownGreen != greenCollected)
					{
						shownGreen = Mathf.Lerp(0, greenCollected, (Time.time - now) / 2f * speed);
						if (shownGreen == greenCollected)
						{
							now = Time.time;
						}
					}
					else
					{
						// The same level-up walk as in the Starpocalypse branch.
						shownExperience = Mathf.Lerp(0, experience, (Time.time - now) / 2f * speed);
						tempExperience = shownExperience - offsetExp + currentExperience;
						while (tempExperience >= nextLevel * 1000)
						{
							tempExperience -= nextLevel * 1000;
							currentLevel += 1;
							nextLevel += 1;
							levelsGained += 1;
							offsetExp = shownExperience - tempExperience;
							currentExperience = 0;
						}
						if (experience == shownExperience)
						{
							isDone = true;
						}
					}
				}
			}
		}
		
	void OnGUI()
	{
		GUI.skin = skin;
		// scoreWindow is the callback that lays out the contents of window 0.
		GUI.Window(0, windowRect, scoreWindow, "Scoreboard");
		// Drawn outside the window, in the top-left corner, after a scene load has been requested.
		if (loadingGame)
		{
			GUILayout.Label("Loading...");
		}
	}
	void scoreWindow(int id)
	{
		// An index of -1 selects no button, so SelectionGrid returns a button's index only on the
		// frame it is clicked.
		int index = -1;
		if (isDone)
		{
			index = GUILayout.SelectionGrid(index, buttonLabels, 3);
			if (index == 0)
			{
				MainMenu();
			}
			else if (index == 1)
			{
				SongSelection();
			}
			else if (index == 2)
			{
				Replay();
			}
		}
		scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		drawLine("score", score);
		drawLine("max combo", combo);
		if (mode == "Starpocalypse")
			{
				drawLine("gold collected", goldStarC);
				drawLine("gold missed", goldStarM);
				drawLine("red collected", redStarC);
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				GUILayout.Label("exp multiplier");
				GUILayout.Space(20);
				GUILayout.Label(shownExpMultiplier.ToString("n1") + "x", GUILayout.MaxWidth(valueWidth));
				GUILayout.EndHorizontal();
			}
			else if (mode == "RainbowDash")
			{
				drawLine("gold collected", goldStarC);
				drawLine("red collected", redStarC);
				drawLine("purple collected", shownPurple);
				drawLine("blue collected", shownBlue);
				drawLine("green collected", shownGreen);
			}
		drawLine("experience", shownExperience);
		GUILayout.EndScrollView();
		// The 120 pixels leave room for the two level labels beside the bar.
		float width = windowRect.width - 120;
		// The fraction of the current level's cost already earned: 50 toward level 5's 5000 gives
		// 1%. The fill and empty parts split the bar width between them.
		float percent = tempExperience/(nextLevel*1000);
		float rpercent = 1-percent;
		GUILayout.BeginHorizontal();
		GUILayout.Label(currentLevel.ToString(), levelMark);
		GUILayout.Label(string.Empty, expFill, GUILayout.Width(percent*width), GUILayout.Height(15));
		GUILayout.Label(string.Empty, expEmpty, GUILayout.Width(rpercent*width), GUILayout.Height(15));
		GUILayout.Label(nextLevel.ToString(), levelMark);
		GUILayout.EndHorizontal();
	}
	void OnApplicationQuit()
	{
		loadingGame = true;
	}
	void MainMenu()
	{
		// Sets loadingGame before the scene load so OnGUI can show "Loading...".
		loadingGame = true;
		Application.LoadLevel("MainMenu");
	}
	void SongSelection()
	{
		loadingGame = true;
		Application.LoadLevel("SongSelection");
	}
	void Replay()
	{
		loadingGame = true;
		Application.LoadLevel("Game");
	}
	/// <summary>
	/// A right-aligned label and value row. The "n0" format rounds to a whole number with group
	/// separators.
	/// </summary>
	void drawLine(string text, float value)
	{
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label(text);
		GUILayout.Space(20);
		GUILayout.Label(value.ToString("n0"), GUILayout.MaxWidth(valueWidth));
		GUILayout.EndHorizontal();
	}
}
