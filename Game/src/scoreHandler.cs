/*
 * Keeps score across scenes. Time alone adds 10 points a second, Starpocalypse hits go through
 * Score and RainbowDash hits through ScoreRD, each using a combo multiplier.
 */
using UnityEngine;

public class scoreHandler : MonoBehaviour
{
	public string mode;
	[Space(5)]
	
	public float score;
	public float combo;
	public float highestCombo;
	public float scorePerSecond = 10.0f;
	public float valueRD = 500.0f;
	[Space(5)]

	public float goldCollected;
	public float totalGold;
	
	public float redCollected;
	public float totalRed;
	
	public int lastId;
	public float purpleCollected;
	public float blueCollected;
	public float greenCollected;

	public AudioClip success;
	public AudioClip fail;

	private bool loadedOnce;

	void Start()
	{
		DontDestroyOnLoad(transform);
		mode = PlayerPrefs.GetString("GameMode");
	}

	void Update()
	{
		score += Time.deltaTime * scorePerSecond;
	}

	public void Score(float value, bool breakCombo)
	{
		if (value > 0)	{ goldCollected++; combo++; }
		else if (value < 0)	{ redCollected++; }
		
		// The multiplier is combo/10 clamped to 1–5; e.g. combo 25 gives 2.5, so a gold star worth
		// 100 scores 250. A red star scores with the current multiplier before the combo is
		// cleared.
		score += value * Mathf.Clamp ((combo / 10), 1, 5);
		
		if (combo > highestCombo) highestCombo = combo;

		if (breakCombo) combo = 0;
	}

	public void ScoreRD(int id)
	{
		if (id == 1) goldCollected++;			//gold
		else if (id == 2) redCollected++		;//red
		else if (id == 3) purpleCollected++	;//purple
		else if (id == 4) blueCollected++	;//blue
		else if (id == 5) greenCollected++	;//green

		// Stars count in pairs, and lastId 0 means none is pending; a matching second star adds
		// 500 times the multiplier, while a different one clears the combo and the pair.
		if (lastId == 0)
		{
			lastId = id;
			GameObject.FindGameObjectWithTag("MainCamera").GetComponent<AudioSource>().PlayOneShot(success);
		}
		else if (lastId != id)
		{
			lastId = 0;
			combo = 0;
			GameObject.FindGameObjectWithTag("MainCamera").GetComponent<AudioSource>().PlayOneShot(fail);
		}
		else if (lastId == id)
		{
			combo++;
			
			score += valueRD * Mathf.Clamp ((combo / 10), 1, 5);

			if (combo > highestCombo) highestCombo = combo;

			lastId = 0;
			
			GameObject.FindGameObjectWithTag("MainCamera").GetComponent<AudioSource>().PlayOneShot(success);
		}
	}

	void OnLevelWasLoaded(int level)
	{
		// Once level 6 has loaded, loading any level other than 3 destroys this object.
		if (level != 3 && loadedOnce) Destroy(gameObject);
		if (level == 6) loadedOnce = true;
	}
}
