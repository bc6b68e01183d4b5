/*
 * Turns the chosen song into a level. A muted FMOD pass first samples the song's spectrum into
 * loudness entries of 250 ms each. A spline track, scenery and stars are then built from that data
 * one stage at a time across frames. Finally the song is replayed audibly while the player, camera
 * and fireworks ride the spline at speeds set by those entries. Update runs the stages in a fixed
 * order (analysis, track nodes, scenery, stars, freezing, start), each guarded by a flag it sets
 * when done, and the static pause flag from pauseHandler halts all of it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FMOD;

public class musicProfiler : MonoBehaviour
{
	/// <summary>
	/// Spectra for channel offsets 0 and 1 of the song, 512 bins each, refilled at every 10 ms
	/// analysis step.
	/// </summary>
	private float[] samples = new float[512];
	private float[] samples2 = new float[512];

	/// <summary>
	/// Band values from the latest analysis step, one for each of the 8 bands; intensity is their
	/// sum.
	/// </summary>
	public float[]	curValues;
	public float	intensity;
	private float	average;
	private string 	mode;
	
	private int	sampleAmt	= 512;

	public float	segmentLength	= 3.5f;
	public float	miliBetweenSeg	= 500f;
	
	public Transform	starScenery;
	public GUIStyle		statusText;

	public System.Random rand;

	public FMOD.System	system;
	public FMOD.Sound	sound;
	public FMOD.Channel	channel;				// current channel
	
	private uint		length;					// current song length in ms
	private int			lengthSeconds;			// current song length in seconds
	private uint		pos;					// current song position in ms
	
	private int 		count;					// temp sample counting
	private int 		sampleCount;			// temp sample counting
	private int			intensityCount;
	private float		averageIntensity;
	private float		total;
	/// <summary>
	/// Holds at most 25 step intensities, taken 10 ms of song apart; each entry adds exactly 25 and
	/// trims back to 25, so when an entry is stored it holds only that entry's readings.
	/// </summary>
	private ArrayList	lastSecond;				// the last second of intensities
	/// <summary>
	/// One value per 250 ms of song (25 steps of 10 ms), the mean intensity of that span floored at
	/// 0.25; Update indexes it by elapsed time times 4.
	/// </summary>
	public ArrayList	seconds;				// list of avg intensities by second
	private float		averageSecond;
	
	/// <summary>
	/// Stage flags, set in this order as each loading stage finishes; the FirstFrame flags mark
	/// one-time setup inside a stage.
	/// </summary>
	private bool		preProcess;				// All intensity values done being collected?
	private bool		pointGeneration;		// All spline points done being generated?
	private bool		pointGenerationFirstFrame;
	private bool		generateScenery;		// Done generating scenery?
	private bool		generateSceneryFirstFrame;
	private bool		starGeneration;			// All stars done being generated?
	private bool		optimized;				// All permanent objects optimized?
	private bool		initGame;

	private Spline		spline;
	private SplineAnimator splineAnimator;
	private SplineAnimator cameraSplineAnimator;
	private SplineAnimator fireworks;
	private trackColorChanger colorChanger;
	public Transform	player;

	public float		start;
	
	public float		highestIntensity;
	
	private string		status;
	
	private float		trackLengthMultiplier;
	/// <summary>
	/// Sum of segmentLength over every node added; star, scenery and firework positions are divided
	/// by it to get spline fractions.
	/// </summary>
	private float		trackLength;
	/// <summary>
	/// Counts song milliseconds while nodes are generated (miliBetweenSeg per node), then is reset
	/// to 20 and reused as a distance along the track when placing stars.
	/// </summary>
	private float		trackPosition;
	private float		splinePosition;
	private Vector3		trackRotation;
	private Vector3		nodePosition;
	private int			nodesRemaining;
	/// <summary>
	/// Queue of step offsets for a multi-node pattern, kept parallel to nodesRotation;
	/// nodesRemaining counts what is still queued.
	/// </summary>
	private ArrayList	nodes;
	private ArrayList	nodesRotation;
	/// <summary>
	/// Pattern seeds that may not be drawn again; only 12 and 13 are ever added, so each of those
	/// patterns appears at most once.
	/// </summary>
	private ArrayList	usedTracks;
	
	public Transform[]	stars;
	public Transform[]	starsRD;
	/// <summary>
	/// Stars left before another gold star may be chosen in Starpocalypse.
	/// </summary>
	private int			starCooldown;
	private float		goldStarCount;
	private float		redStarCount;
	private ArrayList	starList;
	private ArrayList	starSceneryList;
	
	public Transform	bullet;

	// Use this for initialization
	void Start ()
	{
		Application.targetFrameRate = 60;

		// Read once here; Update picks which star set StarGeneration builds from this string.
		mode = PlayerPrefs.GetString("GameMode");

		Screen.lockCursor = true;

		rand = new System.Random();

		spline = transform.GetComponent<Spline>();
		colorChanger = transform.GetComponent<trackColorChanger>();

		splineAnimator = player.GetComponent<SplineAnimator>();
		cameraSplineAnimator = GameObject.FindGameObjectWithTag("Camera").GetComponent<SplineAnimator>();
		fireworks = GameObject.FindGameObjectWithTag("Fireworks").GetComponent<SplineAnimator>();
		
		lastSecond = new ArrayList();
		seconds = new ArrayList();
		
		nodes = new ArrayList();
		nodesRotation = new ArrayList();
		usedTracks = new ArrayList();

		starList = new ArrayList();
		starSceneryList = new ArrayList();
		
		curValues = new float[8];
		
		intensity	= 0.0f;

		channel		= null;

		Application.runInBackground = true;
		QualitySettings.vSyncCount = 0;

		// FMOD is set up with 32 virtual channels before startSong, which needs system.
		Factory.System_Create(ref system);
		system.init(32, FMOD.INITFLAGS.NORMAL, System.IntPtr.Zero);
		
		// This first playback only feeds the analysis; startSong plays it at zero volume.
		startSong(PlayerPrefs.GetString("Song Path"));

		// The song length in ms bounds both the analysis loop and track generation, and sets the
		// base ride speed.
		sound.getLength(ref length, FMOD.TIMEUNIT.MS);
	}

	// Update is called once per frame
	void Update()
	{
		if (pauseHandler.paused) return;

		if (initGame)
		{
			status = string.Empty;
			
			// Each seconds entry spans 250 ms, so elapsed seconds times 4 gives its index, e.g.
			// 10.6 s gives 42.4, entry 42.
			float time = ((Time.time - start) * 4.0f);
			int second = Mathf.FloorToInt(time);

			// Running past the last entry ends the run: FMOD is shut down before leaving the scene
			// and the cursor is freed for the menu.
			if (second >= seconds.Count)
			{
				sound.release();
				system.close();

				Screen.lockCursor = false;

				Application.LoadLevel("ScoreMenu");

				return;
			}
			else
			{
				// 1 / song length in seconds is the rate that covers the spline over the song at
				// average loudness, and the entry's ratio to the average speeds it up or slows it;
				// e.g. a 200 s song gives 0.005, and an entry at twice the average gives 0.01. All
				// three animators share it so the camera and fireworks keep pace with the player.
				float speed = (1.0f / (length / 1000.0f) * ((float)seconds[second] / averageIntensity));

				splineAnimator.speed = cameraSplineAnimator.speed = fireworks.speed = speed;
			}

			if (Input.GetMouseButtonDown(0))
			{
				// A bullet starts at the player's current spot and lane on the same spline and
				// moves at 1.2 times the speed the loudest entry would give, so it outruns the
				// player.
				Transform newBullet = Instantiate(bullet, Vector3.zero, bullet.rotation) as Transform;

				SplineAnimator bulletAnimator = newBullet.GetComponent<SplineAnimator>();

				bulletAnimator.spline = splineAnimator.spline;
				bulletAnimator.offSet = splineAnimator.passedTime;
				bulletAnimator.sideOffset = splineAnimator.sideOffset;
				bulletAnimator.speed = (1.0f / (length / 1000.0f) * (highestIntensity / averageIntensity) * 1.2f);
			}
		}
		else if (!initGame)
		{
			// Loading runs one stage per frame, each stage called again until it sets its flag, so
			// the status text keeps rendering meanwhile.
			if (!preProcess)			PreProcess();
			else if (!pointGeneration)	SplineGeneration();
			else if (!generateScenery)	GenerateScenery();
			else if (!starGeneration)
			{
				// Stars are only generated for these two mode strings; RainbowDash uses the
				// five-type set.
				if (mode == "Starpocalypse")		StarGeneration(false);
				else if (mode == "RainbowDash")		StarGeneration(true);
			}
			else if (!optimized)		Optimizations();
			else if (!initGame)			StartGame();
		}
	}
	
	void OnGUI()
	{
		// Centres the loading status in a 50-pixel band; the game branch of Update empties it,
		// which hides the label.
		if (status != string.Empty) GUI.Label(new Rect(0, Screen.height * 0.5f - 25.0f, Screen.width, 50.0f), status, statusText);
	}
	
	/// <summary>
	/// Runs the muted song's spectrum analysis in slices: each call handles up to 100 entries of 25
	/// steps, so 2.5 s of song per frame, and the first call made with the position past the length
	/// sets preProcess.
	/// </summary>
	private void PreProcess()
	{
		if (pos > length)
		{
			preProcess = true;
			
			return;
		}
		
		status = "Analyzing audio...";
		
		for (int i = 0; i < 100; i++)
		{
			for (int j = 0; j < 25; j++)
			{
				// Stopping mid-entry drops the partial entry; the next call sees pos past the
				// length and ends the stage.
				if (pos > length)
				{
					return;
				}
				
				pos += 10;

				count = 0;
				intensity = 0;
				
				channel.setPosition(pos, FMOD.TIMEUNIT.MS);
				channel.getSpectrum(samples, sampleAmt, 0, FMOD.DSP_FFT_WINDOW.BLACKMANHARRIS);
				channel.getSpectrum(samples2, sampleAmt, 1, FMOD.DSP_FFT_WINDOW.BLACKMANHARRIS);
				
				for (int k = 0; k < 8; k++)
				{
					average = 0;
					
					// Band k takes 2^(k+1) bins: 2, 4, 8 up to 256, so the 8 bands cover bins 0 to
					// 509 in order.
					sampleCount = (int)Mathf.Pow(2, k) * 2;
					
					for (int l = 0; l < sampleCount; l++)
					{	
						// Each bin is the mean of the two spectra weighted by its index plus one,
						// so higher bins count for more; count carries on across bands.
						average += (samples[count] + samples2[count]) * 0.5f * (count + 1);
						count++;
					}
					
					// Divides by the running bin total, not the band size: band 0 sums bins 0–1
					// weighted 1 and 2 and divides by 2, band 1 sums bins 2–5 weighted 3–6 and
					// divides by 6.
					average	/= count;
					
					curValues[k] = average;
					
					intensity += curValues[k];
				}

				lastSecond.Add(intensity);

				if (lastSecond.Count > 25)
				{
					lastSecond.Remove(lastSecond[0]);
				}
			}

			total = 0.0f;
	
			foreach (float value in lastSecond)
			{
				total += value;
			}
			
			// Flooring at 0.25 keeps every entry, and so every ride speed in Update, above zero
			// through silent stretches.
			averageSecond = Mathf.Clamp(total / lastSecond.Count, 0.25f, Mathf.Infinity);
	
			seconds.Add(averageSecond);

			if (averageSecond > highestIntensity)
			{
				highestIntensity = averageSecond;
			}
		}
	}
	
	/// <summary>
	/// Adds one spline node per call; each node advances trackPosition by miliBetweenSeg song
	/// milliseconds, so a 180000 ms song with the default 500 gets about 360 nodes. Offsets are
	/// scaled by segmentLength and added to nodePosition without being turned by earlier nodes.
	/// </summary>
	private void SplineGeneration()
	{
		status = "Generating track...";

		if (trackPosition >= length)
		{
			pointGeneration = true;
			
			// Reset to 20 track units so StarGeneration starts placing stars 20 units from the
			// start; UpdateSpline runs once all nodes exist.
			trackPosition = 20.0f;
			
			spline.UpdateSpline();
		
			return;
		}

		// Once per stage, averageIntensity becomes the mean of all entries, the base that Update
		// and bullets divide by.
		if (!pointGenerationFirstFrame)
		{
			trackLengthMultiplier = averageIntensity;
			
			float total = 0.0f;
			
			foreach (float value in seconds)
			{
				total += value;
			}
			
			averageIntensity = total / seconds.Count;

			print(highestIntensity);
			print(averageIntensity);

			pointGenerationFirstFrame = true;
		}

		if (nodesRemaining == 0)
		{
			// Draws a pattern 0–13, drawing again for any in usedTracks; 0–10 add one node with a
			// roll angle now, while 11–13 queue several nodes and return, and the queue is used on
			// later calls.
			int seed = rand.Next(0, 14);

			while (usedTracks.Contains(seed))
			{
				seed = rand.Next(0, 14);
			}

			Vector3 nodeOffset = Vector3.zero;

			trackRotation = Vector3.zero;

			switch (seed)
			{
				case 0:  nodeOffset = new Vector3    (0f,		0f,		 1.0f);	trackRotation.z = 0.0f;	break;
				case 1:  nodeOffset = new Vector3    (0.25f,	0f,		 0.75f);	trackRotation.z = -30.0f;	break;
				case 2:  nodeOffset = new Vector3    (0.5f,	0f,		 0.5f);		trackRotation.z = -45.0f;	break;
				case 3:  nodeOffset = new Vector3    (-0.25f,	0f,		 0.75f);	trackRotation.z = 30.0f;	break;
				case 4:  nodeOffset = new Vector3    (-0.5f,	0f,		 0.5f);		trackRotation.z = 45.0f;	break;
				case 5:  nodeOffset = new Vector3    (0f,		0.5f,	 0.5f);		trackRotation.z = 0.0f;	break;
				case 6:  nodeOffset = new Vector3    (0f,		-0.5f,	 0.5f);		trackRotation.z = 0.0f;	break;
				case 7:  nodeOffset = new Vector3    (0.25f,	0.25f,	 0.5f);		trackRotation.z = 30.0f;	break;
				case 8:  nodeOffset = new Vector3    (-0.25f,	0.25f,	 0.5f);		trackRotation.z = -30.0f;	break;
				case 9:  nodeOffset = new Vector3    (0.25f,	-0.25f,	 0.5f);		trackRotation.z = 30.0f;	break;
				case 10: nodeOffset = new Vector3	  (-0.25f,	-0.25f,	 0.5f);		trackRotation.z = -30.0f;	break;
				// Twist: four nodes that roll step by step to a full turn, to the right or left;
				// it is not put in usedTracks, so it can recur.
				case 11: int twist = rand.Next (0, 2);	if (twist == 0) // right
							{
								nodes.Add (new Vector3 (-0.25f, 0.5f, 0.25f));	nodesRotation.Add (new Vector3 (0f, 0f, 90f));
								nodes.Add (new Vector3 (-0.25f, 0.25f, 0.5f));	nodesRotation.Add (new Vector3 (0f, 0f, 160f));
								nodes.Add (new Vector3 (-0.25f, -0.25f, 0.5f));	nodesRotation.Add (new Vector3 (0f, 0f, 290f));
								nodes.Add (new Vector3 (-0.25f, -0.5f, 0.5f));	nodesRotation.Add (new Vector3 (0f, 0f, 360f));	nodesRemaining = 4;
							}
							else if (twist == 1)
							{
								nodes.Add (new Vector3 (0.25f, 0.5f, 0.25f));	nodesRotation.Add (new Vector3 (0f, 0f, -90f));
								nodes.Add (new Vector3 (0.25f, 0.25f, 0.5f));	nodesRotation.Add (new Vector3 (0f, 0f, -160f));
								nodes.Add (new Vector3 (0.25f, -0.25f, 0.5f));	nodesRotation.Add (new Vector3 (0f, 0f, -290f));
								nodes.Add (new Vector3 (0.25f, -0.5f, 0.5f));	nodesRotation.Add (new Vector3 (0f, 0f, -360f));	nodesRemaining = 4;
							}
							else
							{
								print ("Seed out of range.");
							}
							return;
							
				// Loop: six nodes that climb, turn back over and come down, pitched about x from 0
				// through 270 and 180 to 90; recorded so it appears once.
				case 12: nodes.Add (new Vector3 (0f, 0.15f, 0.85f));	nodesRotation.Add (new Vector3 (0f, 0f, 0f));
						 nodes.Add (new Vector3 (0f, 0.75f, 0f));		nodesRotation.Add (new Vector3 (270f, 0f, 0f));
						 nodes.Add (new Vector3 (-0.15f, 0.35f, -0.5f));nodesRotation.Add (new Vector3 (180f, 0f, 0f));
						 nodes.Add (new Vector3 (-0.15f, -0.35f, -0.5f));nodesRotation.Add (new Vector3 (180f, 0f, 0f));
						 nodes.Add (new Vector3 (0f, -0.75f, 0f));		nodesRotation.Add (new Vector3 (90f, 0f, 0f));
						 nodes.Add (new Vector3 (0f, -0.15f, 0.85f));	nodesRotation.Add (new Vector3 (0f, 0f, 0f)); nodesRemaining = 6; usedTracks.Add(12);
							return;
				// Six nodes that circle round to one side, back and forward again, right or left;
				// recorded so it appears once.
				case 13: int direction = rand.Next (0, 2);	if (direction == 0) // right
							{
								nodes.Add (new Vector3 (0f, -0.25f, 0.75f));	nodesRotation.Add (new Vector3 (0f, 0f, -45f));
								nodes.Add (new Vector3 (0.5f, -0.1f, 0.5f));	nodesRotation.Add (new Vector3 (0f, 0f, -20f));
								nodes.Add (new Vector3 (0.5f, -0.1f, -0.5f));	nodesRotation.Add (new Vector3 (0f, 0f, 45f));
								nodes.Add (new Vector3 (-0.5f, -0.1f, -0.5f));	nodesRotation.Add (new Vector3 (0f, 0f, 0f));
								nodes.Add (new Vector3 (-0.5f, -0.1f, 0.5f));	nodesRotation.Add (new Vector3 (0f, 0f, -45f));
								nodes.Add (new Vector3 (0f, 0f, 1f));			nodesRotation.Add (new Vector3 (0f, 0f, 0f));
							}
							else if (direction == 1)
							{
								nodes.Add (new Vector3 (0f, -0.25f, 0.75f));	nodesRotation.Add (new Vector3 (0f, 0f, 45f));
								nodes.Add (new Vector3 (-0.5f, -0.1f, 0.5f));	nodesRotation.Add (new Vector3 (0f, 0f, 20f));
								nodes.Add (new Vector3 (-0.5f, -0.1f, -0.5f));	nodesRotation.Add (new Vector3 (0f, 0f, -45f));
								nodes.Add (new Vector3 (0.5f, -0.1f, -0.5f));	nodesRotation.Add (new Vector3 (0f, 0f, 0f));
								nodes.Add (new Vector3 (0.5f, -0.1f, 0.5f));	nodesRotation.Add (new Vector3 (0f, 0f, 45f));
								nodes.Add (new Vector3 (0f, 0f, 1f));			nodesRotation.Add (new Vector3 (0f, 0f, 0f));
							}
							nodesRemaining = 6; usedTracks.Add(13);
							return;
				default:  print ("Seed out of range."); break;
			}

			// E.g. pattern 1 with segmentLength 3.5 moves the node by (0.875, 0, 2.625).
			nodeOffset *= segmentLength;

			nodePosition += nodeOffset;

			GameObject newNode		= spline.AddSplineNode();
			newNode.transform.position = nodePosition;
			newNode.transform.eulerAngles = trackRotation;
		}
		else
		{
			// Takes the head of the queue, removing from both lists together so offsets and
			// rotations stay paired.
			Vector3 nodeOffset = (Vector3)nodes[0] * segmentLength;
			
			nodePosition += nodeOffset;
			
			GameObject newNode = spline.AddSplineNode();
			newNode.transform.position = nodePosition;
			newNode.transform.eulerAngles = (Vector3)nodesRotation[0];
			
			nodes.Remove(nodes[0]);
			nodesRotation.Remove (nodesRotation[0]);
			
			nodesRemaining--;
		}
		
		// trackLength grows by segmentLength per node, not by the real length of the offset.
		trackLength	+= segmentLength;
		trackPosition += miliBetweenSeg;
	}
	
	/// <summary>
	/// Scenery takes two calls: the first spawns 20 objects on the spline at fractions 0.05, 0.10
	/// up to 1.00, and the second, on a later frame, freezes each one where its animator put it.
	/// </summary>
	private void GenerateScenery()
	{
		status = "Generating scenery...";
	
		if (!generateSceneryFirstFrame)
		{
			float distanceFromEnd = 0.05f;
	
			for (int i = 0; i < 20; i++)
			{
				Transform newScenery = Instantiate (starScenery, Vector3.zero, new Quaternion(0.0f, 0.0f, 0.0f, 0.0f)) as Transform;
				
				SplineAnimator sceneryAnimator = newScenery.GetComponent<SplineAnimator>();
				starScenery ss = newScenery.GetChild(0).GetComponent<starScenery>();
	
				// starScenery copies this renderer's material colour every frame.
				ss.mesh = transform.GetComponent<MeshRenderer>();
				
				sceneryAnimator.spline = spline;
				sceneryAnimator.passedTime = (trackLength * distanceFromEnd) / trackLength;
	
				starSceneryList.Add(newScenery);
	
				distanceFromEnd += 0.05f;
			}

			generateSceneryFirstFrame = true;
			
			return;
		}
		
		foreach (Transform scenery in starSceneryList)
		{
			SplineAnimator sceneryAnimator = scenery.GetComponent<SplineAnimator>();
			
			// The pose is captured, the animator disabled so it no longer moves the object, and
			// the pose written back.
			Vector3 tempPos = scenery.position;
			Quaternion tempRot = scenery.rotation;
			
			sceneryAnimator.enabled = false;
			
			scenery.position = tempPos;
			scenery.rotation = tempRot;
		}
		
		// The list is dropped after freezing; nothing here reads it again.
		starSceneryList = null;
		
		generateScenery = true;
	}
	
	/// <summary>
	/// Places up to 101 stars per call, each 3–6 track units past the last, from 20 units in until
	/// a star would fall within 20 units of the end, which sets starGeneration; splinePosition is
	/// that distance as a fraction of trackLength.
	/// </summary>
	private void StarGeneration(bool rainbowDash)
	{
		status = "Placing stars...";

		// One lane is drawn per call, and red stars in this batch are drawn again until they avoid
		// it, so that lane stays clear of reds.
		float batchXPos = GetXPos();

		for (int i = 0; i <= 100; i++)
		{
			int randTrackSeperate = rand.Next(3, 7);

			trackPosition += randTrackSeperate;

			if ((trackPosition + 20.0f) > trackLength)
			{
				starGeneration = true;
				return;
			}
			
			splinePosition = trackPosition / trackLength;

			float xPos = GetXPos();

			if (!rainbowDash)
			{
				int starType = 0;
				int getStarType = rand.Next(0, 100);

				// Gold is chosen 75% of the time once the cooldown has run out; a gold sets a 0–4
				// cooldown that drops by one after every star, so a cooldown of 4 forces the next
				// three stars red. Gold and red totals are only counted in this branch.
				if (getStarType < 75 && starCooldown <= 0)
				{
					goldStarCount++;
					starCooldown = rand.Next(0, 5);
				}
				else
				{
					starType = 1;
					redStarCount++;

					while (xPos == batchXPos)
					{
						xPos = GetXPos();
					}
				}

				SpawnStar(starType, xPos, false);
			}
			else if (rainbowDash)
			{
				int starType = 0;

				int getStarType = rand.Next(0, 100);

				// Each of the five RainbowDash types gets a 20% share; the number indexes starsRD.
				if (getStarType < 20) starType = 0;
				else if (getStarType < 40) starType = 1;
				else if (getStarType < 60) starType = 2;
				else if (getStarType < 80) starType = 3;
				else if (getStarType < 100) starType = 4;
				
				SpawnStar(starType, xPos, true);
			}
			
			starCooldown--;
		}
	}
	
	/// <summary>
	/// Freezes every spawned star the same way scenery was frozen, running on a frame after the
	/// last stars were created.
	/// </summary>
	private void Optimizations()
	{
		status = "Optimizing...";
		
		for (int i = 0; i < starList.Count; i++)
		{
			Transform star = (Transform)starList[i];

			SplineAnimator starAnimator = star.GetComponent<SplineAnimator>();
			
			Vector3 tempPos = star.position;
			Quaternion tempRot = star.rotation;
			
			starAnimator.enabled = false;
			
			star.position = tempPos;
			star.rotation = tempRot;
		}
		
		optimized = true;
	}
	
	/// <summary>
	/// Returns one of five evenly spaced side offsets, -0.8 to 0.8 in steps of 0.4, used as a
	/// star's lane.
	/// </summary>
	private float GetXPos()
	{
		float xPos = 0.0f;
		
		int getXPos = rand.Next(0, 5);
					
		switch (getXPos)
		{
			case 0: xPos = -0.8f; break;
			case 1: xPos = -0.4f; break;
			case 2: xPos =  0.0f; break;
			case 3: xPos =  0.4f; break;
			case 4: xPos =  0.8f; break;
			default: print("Seed out of range in star generation.");	break;
		}
		
		return xPos;
	}
	
	/// <summary>
	/// Spawns a star from stars or starsRD by index at the current splinePosition and lane and
	/// records it for Optimizations; StarID must be inside the chosen array.
	/// </summary>
	private void SpawnStar(int StarID, float xPos, bool rainbowDash)
	{
		Transform star = null;
		
		if (!rainbowDash) star = Instantiate (stars[StarID], Vector3.zero, new Quaternion(0.0f, 0.0f, 0.0f, 0.0f)) as Transform;
		else if (rainbowDash) star = Instantiate (starsRD[StarID], Vector3.zero, new Quaternion(0.0f, 0.0f, 0.0f, 0.0f)) as Transform;
		
		SplineAnimator starAnimator = star.GetComponent<SplineAnimator>();
		
		starAnimator.spline = spline;
		starAnimator.passedTime = splinePosition;
		starAnimator.sideOffset = xPos;
	
		starList.Add(star);
	}
	
	/// <summary>
	/// Loads the song without looping and starts it paused, so the zero volume is set before it is
	/// unpaused and plays.
	/// </summary>
	private void startSong(string path)
	{
		system.createSound(path, FMOD.MODE.SOFTWARE, ref sound);
		
		sound.setMode(FMOD.MODE.LOOP_OFF);
		system.playSound(FMOD.CHANNELINDEX.FREE, sound, true, ref channel);
	
		channel.setVolume(0.0f);
		channel.setPaused(false);
	}
	
	/// <summary>
	/// Switches from loading to play: the analysis sound is replaced by a fresh, audible playback
	/// of the same file, the player restarts from the spline's beginning, and start marks the time
	/// Update measures entry indexes from.
	/// </summary>
	private void StartGame()
	{
		sound.release();

		splineAnimator.offSet = 0.0f;
		splineAnimator.passedTime = 0.0f;
		
		start = Time.time;

		colorChanger.enabled = true;

		system.createSound(PlayerPrefs.GetString("Song Path"), FMOD.MODE.SOFTWARE, ref sound);
		
		sound.setMode(FMOD.MODE.LOOP_OFF);
		system.playSound(FMOD.CHANNELINDEX.FREE, sound, true, ref channel);
	
		channel.setVolume(0.5f);
		channel.setPaused(false);

		scoreHandler sh = GameObject.FindGameObjectWithTag("Score").GetComponent<scoreHandler>();

		// Totals for scoring; in RainbowDash both stay zero.
		sh.totalGold = goldStarCount;
		sh.totalRed = redStarCount;

		sh.enabled = true;

		
		// Puts the fireworks 10 track units ahead, expressed as a spline fraction.
		fireworks.offSet = 10.0f / trackLength;
		fireworks.transform.GetComponent<fireworkHandler>().enabled = true;

		// From the next frame Update runs the game branch.
		initGame = true;
	}
	
	void OnApplicationQuit()
	{
		sound.release();
		channel.stop();
		system.close();
	}
}
