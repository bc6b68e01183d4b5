/*
 * On any trigger contact, a star plays its particle child and hides and disables itself so it
 * can't score twice. It then reports to the scoreHandler according to the mode, and a bullet that
 * hit it is destroyed.
 */
using UnityEngine;

public class starTriggerHandler : MonoBehaviour
{
	public StarType starType;
	public enum StarType { Gold, Red, Purple, Blue, Green };
	
	public AudioClip hitSound;

	void OnTriggerEnter(Collider other)
	{
		scoreHandler sh = GameObject.FindGameObjectWithTag("Score").GetComponent<scoreHandler>();
		
		if (sh.mode == "Starpocalypse") GameObject.FindGameObjectWithTag("MainCamera").GetComponent<AudioSource>().PlayOneShot(hitSound);
		
		GameObject particle = transform.GetChild(0).gameObject;
		particle.SetActive(true);
		particle.GetComponent<ParticleSystem>().Play();

		transform.parent.GetComponent<MeshRenderer>().enabled = false;
		transform.GetComponent<BoxCollider>().enabled = false;

		if (sh.mode == "Starpocalypse")
		{
			// Gold adds 100 and keeps the combo; red subtracts 100 and breaks it.
			if (starType == StarType.Gold) sh.Score(100, false);
			else if (starType == StarType.Red) sh.Score(-100, true);
		}
		else if (sh.mode == "RainbowDash")
		{
			// RainbowDash ids run 1–5 in the enum's order.
			if (starType == StarType.Gold) sh.ScoreRD(1);
			else if (starType == StarType.Red) sh.ScoreRD(2);
			else if (starType == StarType.Purple) sh.ScoreRD(3);
			else if (starType == StarType.Blue) sh.ScoreRD(4);
			else if (starType == StarType.Green) sh.ScoreRD(5);
		}
		
		if (other.tag == "Bullet") Destroy(other.transform.parent.gameObject);
	}
}
