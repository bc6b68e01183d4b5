/*
 * Runs the upgrade shop. A window lists upgrades and perks as rows of price boxes and spends
 * upgrade points on them. It writes the levels back to player preferences only when Save Upgrades
 * is pressed. The window alternates with a ship view, in which the first entry of scripts is
 * enabled and only an Upgrades button is drawn. Start loads the points and levels, and Update
 * recentres the window each frame.
 */
using UnityEngine;

public class upgradeGUI : MonoBehaviour {

	public GUISkin skin;
	public MonoBehaviour[] scripts;
	public GUIStyle green;
	public GUIStyle red;
	public AudioClip click;
	
	private float upgradePoints;
	/// <summary>
	/// 0 shows the Upgrades/Perks choice, 1 the upgrades list and 2 the perks list.
	/// </summary>
	private int menu;
	private bool showWindow;
	private string tooltip;
	private Rect windowRect;
	
	/// <summary>
	/// Price of each level slot. upgrades() reads this table starting at each row's priceIndex.
	/// </summary>
	private int[] scale = new int[] {1000, 2500, 5000, 10000};
	private int maxPowerL;
	private int powerDrainL;
	private int bonusPowerL;
	
	private int noScoreDeductionsL;
	private int passiveScoreL;

	// Use this for initialization
	void Start () {
		// The script that View Ships turns on starts disabled, matching showWindow = true.
		scripts[0].enabled = false;
	
		showWindow = true;
		menu = 0;
	
		upgradePoints = PlayerPrefs.GetFloat("Upgrade Points");
		maxPowerL = PlayerPrefs.GetInt("Max Power Level");
		powerDrainL = PlayerPrefs.GetInt("Power Drain Level");
		bonusPowerL = PlayerPrefs.GetInt("Bonus Power Level");
		noScoreDeductionsL = PlayerPrefs.GetInt("No Score Deductions Level");
		passiveScoreL = PlayerPrefs.GetInt("Passive Score Level");
	}
	
	// Update is called once per frame
	void Update () {
		float width = Mathf.Clamp(Screen.width * 0.75f, 500f, 1000f);
		float height = Mathf.Clamp(Screen.height * 0.75f, 400f, 800f);
		
		windowRect = new Rect(Screen.width / 2 - width / 2f, Screen.height / 2 - height / 2f, width, height);
	}
	
	void OnGUI()
	{
		GUI.skin = skin;
		if(showWindow)
		{
			GUI.Window(0, windowRect, windowDraw, "Upgrades");
		}
		else
		{
			shipViewMenu();
		}
	}
	
	void windowDraw (int id)
	{
		GUILayout.BeginHorizontal();
		if(menu == 0)
		{
			if( GUILayout.Button("Main Menu") )
			{
				Application.LoadLevel("MainMenu");
				GetComponent<AudioSource>().PlayOneShot(click);
			}
		}
		else
		{
			if( GUILayout.Button("Back") )
			{
				menu = 0;
				GetComponent<AudioSource>().PlayOneShot(click);
			}
		}
		
		
		// Purchases change only these fields, and nothing persists until save() writes them to
		// player preferences.
		if( GUILayout.Button("Save Upgrades") )
		{
			save();
			GetComponent<AudioSource>().PlayOneShot(click);
		}
		
		if( GUILayout.Button("View Ships") )
		{
			scripts[0].enabled = true;
			showWindow = false;
			GetComponent<AudioSource>().PlayOneShot(click);
		}
		
		GUILayout.EndHorizontal();
		
		GUILayout.Label( "Upgrade Points: " + upgradePoints.ToString("n0") );
		
		GUILayout.Space(30);
		
		if(menu == 0)
		{
			if( GUILayout.Button("Upgrades") )
			{
				menu = 1;
				GetComponent<AudioSource>().PlayOneShot(click);
			}
			
			
			if( GUILayout.Button("Perks") )
			{
				menu = 2;
				GetComponent<AudioSource>().PlayOneShot(click);
			}
		}
		else if(menu == 1)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label(new GUIContent("Maximum Power", "Increase your maximum power capacity."), GUILayout.MaxWidth(200));
			upgrades(maxPowerL, 0, 4, 0);
			GUILayout.EndHorizontal();
			
			GUILayout.Space(5);
			GUILayout.BeginHorizontal();
			GUILayout.Label(new GUIContent("Power Drain", "Decrease the rate your power drains."), GUILayout.MaxWidth(200));
			upgrades(powerDrainL, 1, 4, 0);
			GUILayout.EndHorizontal();
			
			GUILayout.Space(5);
			GUILayout.BeginHorizontal();
			GUILayout.Label(new GUIContent("Bonus Power", "Increase the amount of power white stars give you."), GUILayout.MaxWidth(200));
			// Bonus Power has two levels priced from index 2, costing 5,000 and then 10,000.
			upgrades(bonusPowerL, 2, 2, 2);
			GUILayout.EndHorizontal();
		}
		else if(menu == 2)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label(new GUIContent("No Score Deductions", "You will no longer lose score in any game mode."), GUILayout.MaxWidth(200));
			// Perks use ids 1000 and 1001, which purchase() maps to their own fields. This perk
			// has a single level costing 10,000.
			upgrades(noScoreDeductionsL, 1000, 1, 3);
			GUILayout.EndHorizontal();
			
			GUILayout.Space(5);
			GUILayout.BeginHorizontal();
			GUILayout.Label(new GUIContent("Passive Score", "Increase the rate at which you passively accumulate score."), GUILayout.MaxWidth(200));
			upgrades(passiveScoreL, 1001, 2, 2);
			GUILayout.EndHorizontal();
		}
		
		// GUI.tooltip holds the tooltip of the GUIContent under the mouse, so hovering a row label
		// or price box shows its text 15 pixels from the cursor.
		Vector2 mousePos = Event.current.mousePosition;
        GUI.Label( new Rect( mousePos.x + 15, mousePos.y + 15, 200, 200 ), GUI.tooltip );
	}
	
	void shipViewMenu()
	{
		if( GUILayout.Button("Upgrades", GUILayout.Width(100)) )
		{
			scripts[0].enabled = false;
			showWindow = true;
			GetComponent<AudioSource>().PlayOneShot(click);
		}
	}
	
	void save()
	{
		PlayerPrefs.SetFloat("Upgrade Points", upgradePoints);
		PlayerPrefs.SetInt("Max Power Level", maxPowerL);
		PlayerPrefs.SetInt("Power Drain Level", powerDrainL);
		PlayerPrefs.SetInt("Bonus Power Level", bonusPowerL);
		PlayerPrefs.SetInt("No Score Deductions Level", noScoreDeductionsL);
		PlayerPrefs.SetInt("Passive Score Level", passiveScoreL);
	}
	
	/// <summary>
	/// Draws levels boxes, green if owned, with price tooltips, then a buy button until level reaches
	/// levels. priceIndex is the first price index, so priceIndex + levels must not exceed 4.
	/// </summary>
	void upgrades(int level, int id, int levels, int priceIndex)
	{
		// The starting priceIndex and levels are kept because the loops below advance both.
		int firstPriceIndex = priceIndex;
		int maxLevel = levels;
		for(int box = 0; box < levels; box++)
		{
			// Keeps the index within the four-entry table, so boxes past index 3 are not drawn.
			if(priceIndex <= 3)
			{
				// Box n, counted from 1, is green once the level reaches n.
				if(level >= box + 1)
				{
					GUILayout.Label( new GUIContent(string.Empty, "Price: " + scale[priceIndex].ToString("n0")), green, GUILayout.Width(50), GUILayout.Height(35));
					GUILayout.Space(10);
				}
				else
				{
					GUILayout.Label( new GUIContent(string.Empty, "Price: " + scale[priceIndex].ToString("n0")), red, GUILayout.Width(50), GUILayout.Height(35));
					GUILayout.Space(10);
				}
				priceIndex += 1;
			}
		}
		// Pads rows with fewer than four boxes by 60 pixels per missing box (50 width plus 10
		// space), so the buy buttons line up.
		while( levels < 4)
		{
			GUILayout.Space(60);
			levels++;
		}
		
		// The button disappears once level equals the row's box count. For example, Bonus Power at
		// level 1 offers "Upgrade to 2 for: 10,000" from scale[1 + 2].
		if(level != maxLevel)
		{
			if( GUILayout.Button("Upgrade to " + (level + 1) + " for: " + scale[level + firstPriceIndex].ToString("n0")) )
			{
				purchase(id, scale[level + firstPriceIndex]);
				GetComponent<AudioSource>().PlayOneShot(click);
			}
		}
	}
	
	/// <summary>
	/// Deducts the price and raises the level matching id only when enough points remain. Otherwise
	/// nothing changes and no message is shown.
	/// </summary>
	void purchase(int id, int price)
	{
		if(upgradePoints >= price)
		{
			upgradePoints -= price;
			switch(id)
			{
				case 0: maxPowerL += 1;break;
				case 1: powerDrainL += 1;break;
				case 2: bonusPowerL += 1;break;
				case 1000: noScoreDeductionsL += 1;break;
				case 1001: passiveScoreL += 1;break;
				default: print(id + " does not exist.");break;
			}
		}
	}
}
