/*
 * Tints the track mesh and sets the field of view of both cameras by music intensity, sampled four
 * times a second from musicProfiler. Start splits the range 0 to highestIntensity + 0.1 into six
 * bands. Update finds the band of the current sample and, when no blend is running, starts a
 * one-second blend from the current colour and field of view to that band's, committing the values
 * at the end.
 */
using UnityEngine;
using System.Collections;

public class trackColorChanger : MonoBehaviour {
	public Color[] colors;
	ArrayList colorThresh;
	musicProfiler music;
	public MeshRenderer mesh;
	Transform mainCamera;
	Transform splineCamera;
	Color currentColor;
	Color nextColor;
	float now;
	bool colorUpdate;
	bool nowUpdate;

	float currentFov;
	float nextFov;

	void Start () {
		music = transform.GetComponent<musicProfiler>();
		mesh = transform.GetComponent<MeshRenderer>();
		mainCamera = GameObject.FindGameObjectWithTag("MainCamera").transform;
		splineCamera = GameObject.FindGameObjectWithTag("SplineCamera").transform;
		colorThresh = new ArrayList();
		// For example, highestIntensity 5.9 gives c = 6 and thresholds 1 to 5, so intensity 3.2
		// falls in the band for colors[3] with a field of view of 42.5; colors needs six entries.
		float c = music.highestIntensity+.1f;
		colorThresh.Add(c/6);
		colorThresh.Add(c/6*2);
		colorThresh.Add(c/6*3);
		colorThresh.Add(c/6*4);
		colorThresh.Add(c/6*5);

		currentFov = 45;
		mainCamera.camera.fieldOfView = 45;
		splineCamera.camera.fieldOfView = 45;
	}

	void Update () {
		// Four samples per second, so 2.6 s after the start reads index 10.
		float elapsedTime = (Time.time-music.start)*4;
		int intArrayIndex = Mathf.FloorToInt(elapsedTime);

		// Past the last sample, nothing changes any more.
		if (intArrayIndex >= music.seconds.Count){
			return;
		}

		float intensity = (float)music.seconds[intArrayIndex];
		if (intensity >= (float)colorThresh[4]) {
			// While colorUpdate is false a blend is running, and band changes are ignored until it
			// finishes.
			if (colorUpdate){
				nextColor = colors[5];
				nextFov = 50;
				nowUpdate = true;
				colorUpdate = false;
			}
		}else if (intensity >= (float)colorThresh[3]) {
			if (colorUpdate){
				nextColor = colors[4];
				nextFov = 45;
				nowUpdate = true;
				colorUpdate = false;
			} 
		}else if (intensity >= (float)colorThresh[2]) {
			if (colorUpdate){
				nextColor = colors[3];
				nextFov = 42.5f;
				nowUpdate = true;
				colorUpdate = false;
			}
		}else if (intensity >= (float)colorThresh[1]) {
			if (colorUpdate){
				nextColor = colors[2];
				nextFov = 40;
				nowUpdate = true;
				colorUpdate = false;
			}
		}else if (intensity >= (float)colorThresh[0]){
			if (colorUpdate){
				nextColor = colors[1];
				nextFov = 37.5f;
				nowUpdate = true;
				colorUpdate = false;
			}
		} else {
			if (colorUpdate){
				nextColor = colors[0];
				nextFov = 35;
				nowUpdate = true;
				colorUpdate = false;
			}
		}
		// Stamped once per blend, so the interpolation factor runs from 0 to 1 over one second.
		if (nowUpdate){
			now = Time.time;
			nowUpdate = false;
		}
		mesh.material.color = Color.Lerp(currentColor,nextColor,Time.time-now);
		mainCamera.camera.fieldOfView = Mathf.Lerp(currentFov, nextFov, Time.time-now);
		splineCamera.camera.fieldOfView = Mathf.Lerp(currentFov, nextFov, Time.time-now);
		// After one second the target becomes the new starting point and band selection reopens,
		// so the look changes at most once a second.
		if (Time.time-now >= 1 && colorUpdate == false) {
			currentColor = nextColor;
			currentFov = nextFov;
			colorUpdate = true;
		}
	}
}
