/*
 * Makes a 3D menu item respond to the mouse. On hover it turns toward rotation (0, 180, 0), and on
 * exit it eases back to the rotation it started with. On click it plays a sound from the parent's
 * AudioSource and acts according to the object's name: "play" slides the main camera for one
 * second and then loads SongSelection, while other names load a scene or quit.
 */
using UnityEngine;

public class textLookat : MonoBehaviour {

	public AudioClip click;

	string type;
	float t;
	float cameraMoveStart;

	Vector3 originalRotation;
	Vector3 startRotation;

	bool mouseOver;
	bool cameraMoving;

	float newX;
	float newY;
	float newZ;

	void Start (){
		// Captured once, so every mouse exit returns the item to its scene pose.
		originalRotation = transform.eulerAngles;
		type = transform.name;
	}
	
	void Update () {
		if (transform.eulerAngles != originalRotation && mouseOver == false) {
			// The factor 4 completes the return in 0.25 s; LerpAngle takes the shorter way around
			// 360 degrees.
			newX = Mathf.LerpAngle(startRotation.x,originalRotation.x,(Time.time-t)*4);
			newY = Mathf.LerpAngle(startRotation.y,originalRotation.y,(Time.time-t)*4);
			newZ = Mathf.LerpAngle(startRotation.z,originalRotation.z,(Time.time-t)*4);
			transform.eulerAngles = new Vector3(newX, newY, newZ);
		}
		if (cameraMoving == true) {
			// Slides the camera's x from 0 to 22.5 over one second; for example, 0.5 s in gives x
			// = 11.25.
			if ((Time.time-cameraMoveStart) <= 1) {
				Camera.main.transform.position = Vector3.Lerp (new Vector3(0,1,-10),new Vector3(22.5f,1,-10),Time.time-cameraMoveStart);
			} else {
				LoadScene("SongSelection");
			}
		}
	}

	void OnMouseEnter () {
		// Restarting the clock from the current pose avoids a jump when the hover interrupts a
		// return.
		t = Time.time;
		startRotation = transform.eulerAngles;
		mouseOver = true;
	}

	void OnMouseOver () {
		// The factor 2.5 completes the turn in 0.4 s.
		newX = Mathf.LerpAngle(startRotation.x,0,(Time.time-t)*2.5f);
		newY = Mathf.LerpAngle(startRotation.y,180,(Time.time-t)*2.5f);
		newZ = Mathf.LerpAngle(startRotation.z,0,(Time.time-t)*2.5f);
		transform.eulerAngles = new Vector3(newX, newY, newZ);
	}

	void OnMouseExit () {
		t = Time.time;
		startRotation = transform.eulerAngles;
		mouseOver = false;
	}

	void OnMouseDown (){
		transform.parent.GetComponent<AudioSource>().PlayOneShot(click);
		// The object's name is matched exactly and case-sensitively.
		if (type == "play"){
			cameraMoving = true;
			cameraMoveStart = Time.time;
		} else if (type == "upgrades") {
			LoadScene("UpgradeMenu");
		} else if (type == "credits") {
			print ("CREDITS NOT IMPLEMENTED");

		} else if (type == "options") {
			print ("Options not implemented");

		} else if (type == "stats") {
			LoadScene("StatsMenu");

		} else if (type == "quit") {
			Application.Quit();

		}
	}

	void LoadScene (string s){
		Application.LoadLevel (s);
	}
}
