/*
 * Spins its parent about z at a random rate and keeps its own material colour matched to the
 * renderer that musicProfiler assigns.
 */
using UnityEngine;

public class starScenery : MonoBehaviour
{
	public MeshRenderer	mesh;
	private MeshRenderer thisMesh;

	private bool stationary;

	private float rotationSpeed;

	/// <summary>
	/// Shared by all instances so the 20 made in one frame don't each seed a new generator from the
	/// same clock.
	/// </summary>
	private static System.Random rand = new System.Random();
	
	// Use this for initialization
	void Start ()
	{
		thisMesh = transform.GetComponent<MeshRenderer>();
		
		// One in four stays still with speed 0; the rest turn at 20, 40 or 60 degrees a second in
		// a random direction.
		int stationaryOrNot = rand.Next (0, 4);
		
		if (stationaryOrNot == 0) stationary = true;
		else stationary = false;
		
		if (!stationary)
		{
			int getRandSpeed = rand.Next (1, 4);
			
			switch (getRandSpeed)
			{
				case 1: rotationSpeed = 20.0f; break;
				case 2:	rotationSpeed = 40.0f; break;
				case 3:	rotationSpeed = 60.0f; break;
			}
			
			int posOrNeg = rand.Next(0, 2);
			
			if (posOrNeg == 0) rotationSpeed *= -1;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		transform.parent.eulerAngles += new Vector3 (0.0f, 0.0f, rotationSpeed * Time.deltaTime);
	
		thisMesh.material.color = mesh.material.color;
	}
}
