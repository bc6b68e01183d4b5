/*
 * Scrolls a label showing the current song and its times leftward at 1.5 pixels per frame. Once it
 * has moved 1500 pixels, it asks menuMusic for the next ticker, and it destroys itself once it is
 * 1500 pixels past the left edge.
 */
using UnityEngine;

public class newsScroller : MonoBehaviour {

	public GUISkin skin;

	Rect slidingTextRect;
	float slidingOffset;
	
	bool doneOnce;
	
	// Use this for initialization
	void Start () {
		DontDestroyOnLoad(transform);
		slidingOffset = Screen.width;
	}
	
	// Update is called once per frame
	void Update () {
		slidingOffset -= 1.5f;
		// doneOnce makes each ticker request its successor just once.
		if (slidingOffset <= Screen.width-1500 && doneOnce == false){
			menuMusic.CreateNews();
			doneOnce = true;
		}
		
		if (slidingOffset <= -1500){
			Destroy(transform.gameObject);
		}
	}
	
	void OnGUI () {
		GUI.skin = skin;
		slidingTextRect = new Rect(slidingOffset,0,1500,25);
		GUI.Label(slidingTextRect, menuMusic.currentSong+" ("+menuMusic.curPos+" / "+menuMusic.endPos+")");
	}
}
