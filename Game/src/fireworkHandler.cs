using UnityEngine;

/// <summary>
/// Plays the fireworks' particles once musicProfiler.StartGame enables it.
/// </summary>
public class fireworkHandler : MonoBehaviour {

	void Start () {
		GetComponent<ParticleSystem>().Play();
	}
}
