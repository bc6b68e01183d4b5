/*
 * Shows the player's saved statistics in a centred window. Start reads each value from player
 * preferences once. Update resizes the window to the screen every frame. OnGUI draws the window
 * with a Main Menu button and a scrolling list of labelled values. Keys that were never saved read
 * as 0.
 */
using UnityEngine;

public class statsMenu : MonoBehaviour {

	public GUISkin skin;
	public AudioClip click;
	
	private Rect windowRect;
	private Vector2 scrollPosition;
	private float valueWidth;
	private float level;
	private float experience;
	private float gamesPlayed;
	private float highScore;
	private float highCombo;
	private float totalExp;
	private float totalScore;
	private float totalGoldStarsC;
	private float totalGoldStarsM;
	private float totalRedStarsC;

	// Use this for initialization
	void Start () {
		level = PlayerPrefs.GetFloat("Level");
		experience = PlayerPrefs.GetFloat("Experience");
		gamesPlayed = PlayerPrefs.GetFloat("Starpocalypse Games Played");
		highScore = PlayerPrefs.GetFloat("Highest Score");
		highCombo = PlayerPrefs.GetFloat("Largest Combo");
		totalExp = PlayerPrefs.GetFloat("Total Experience");
		totalScore = PlayerPrefs.GetFloat("Total Score");
		totalGoldStarsC = PlayerPrefs.GetFloat("Total Gold StarsC");
		totalGoldStarsM = PlayerPrefs.GetFloat("Total Gold StarsM");
		totalRedStarsC = PlayerPrefs.GetFloat("Total Red StarsC");
	}
	
	// Update is called once per frame
	void Update () {
		// The window takes 75% of the screen, clamped: at 1920×1080 that gives 1000×800, placed at
		// (460, 140).
		float width = Mathf.Clamp(Screen.width * 0.75f, 500f, 1000f);
		float height = Mathf.Clamp(Screen.height * 0.75f, 400f, 800f);
		
		windowRect = new Rect(Screen.width / 2 - width / 2f, Screen.height / 2 - height / 2f, width, height);
		// Caps the value column at half the window minus 50, which is 450 for a window 1000 wide.
		valueWidth = windowRect.width / 2f - 50f;
	}
	
	void OnGUI()
	{
		GUI.skin = skin;
		GUI.Window(0, windowRect, windowDraw, "Statistics");
	}
	
	void windowDraw(int id)
	{
		if(GUILayout.Button("Main Menu"))
		{
			// Needs an AudioSource on the same object, and the click is started before the scene
			// load is requested.
			GetComponent<AudioSource>().PlayOneShot(click);
			Application.LoadLevel("MainMenu");
		}
		
		scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		
		drawLine("level", level);
		drawLine("experience", experience);
		drawLine("total exp", totalExp);
		drawLine("games played", gamesPlayed);
		drawLine("highest score", highScore);
		drawLine("total score", totalScore);
		drawLine("highest combo", highCombo);
		drawLine("gold collected", totalGoldStarsC);
		drawLine("gold missed", totalGoldStarsM);
		drawLine("red collected", totalRedStarsC);
		
		GUILayout.EndScrollView();
	}
	
	/// <summary>
	/// FlexibleSpace pushes each row to the right. "n0" prints the value with digit grouping and no
	/// decimals, so 12345.6 shows as 12,346 in a comma-grouping culture.
	/// </summary>
	void drawLine(string name, float value)
	{
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label( name );
		GUILayout.Space(20);
		GUILayout.Label( value.ToString("n0"), GUILayout.MaxWidth(valueWidth) );
		GUILayout.EndHorizontal();
	}
}
