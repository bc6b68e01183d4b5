using UnityEngine;

public class shipTilt : MonoBehaviour
{
	// Update is called once per frame
	void Update ()
	{
		if (pauseHandler.paused) return;
	
		// Mouse-driven roll of at most 45 degrees, added on top of the grandparent's rotation so
		// it follows the track.
		transform.eulerAngles = new Vector3(0f, 0f, Mathf.Clamp(Input.GetAxis("Mouse X") * -20, -45, 45)) + transform.parent.parent.eulerAngles;
	}
}
