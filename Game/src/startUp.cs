using UnityEngine;

/// <summary>
/// Has no behaviour.
/// </summary>
public class startUp : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}

}
