/*
 * Orbits this transform around target. Dragging with the left mouse button turns it, the scroll
 * wheel moves it nearer or farther, and a linecast pulls it in front of anything between it and
 * the target. Its position is rebuilt every LateUpdate from the yaw, pitch and distance fields.
 */
using UnityEngine;

public class mouseOrbit : MonoBehaviour {
	
	public Transform target;
	public float xSpeed = 30f;
	public float ySpeed = 180f;
	
	public float yMinLimit = -90f;
	public float yMaxLimit = 90f;
	
	public float distanceMin = 5f;
	public float distanceMax = 17.5f;
	
	float x = 0f;
	float y = 0f;
	float preY = 0f;
	float t = 0f;
	private float distance = 5f;

	void LateUpdate () {
		if (Input.GetMouseButton(0))
		{
			// Yaw change scales with distance, so at 17.5 units a drag turns 3.5 times as far as
			// at 5.
			x += Input.GetAxis("Mouse X") * xSpeed * distance * Time.deltaTime;
			y -= Input.GetAxis("Mouse Y") * ySpeed * Time.deltaTime;
		
			y = ClampAngle(y, yMinLimit, yMaxLimit);
		}

		RaycastHit hit;
		if(Physics.Linecast(target.position, transform.position, out hit))
		{
			distance = hit.distance;
		}
			distance = Mathf.Clamp(distance - Input.GetAxis("Mouse ScrollWheel") * 5f, distanceMin, distanceMax);
		
		Quaternion rotation = Quaternion.Euler(y, x, 0f);
		// Rotating (0, 0, -distance) puts the object behind the target along its view direction,
		// so it keeps facing the target.
		Vector3 position = rotation * new Vector3(0f, 0f, -distance) + target.position;
		
			transform.rotation = rotation;
			transform.position = position;
	}
	
	/// <summary>
	/// Wraps the angle by 360 once, then clamps: -370 becomes -10, which lies within -90 to 90 and
	/// is kept.
	/// </summary>
	public static float ClampAngle (float angle, float min, float max) {
		if (angle < -360f)
			angle += 360f;
		if (angle > 360f)
			angle -= 360f;
		return Mathf.Clamp (angle, min, max);
	}
}
