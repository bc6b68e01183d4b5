using UnityEngine;

/// <summary>
/// Loads the main menu once and switches itself off.
/// </summary>
public class sendToMenu : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Application.LoadLevel("MainMenu");
		enabled = false;
	}
}
