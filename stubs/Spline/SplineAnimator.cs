// Replacement for the spline package that the game used, not that package: moves its object along
// a Spline at speed fractions of the length per second.
using UnityEngine;

public class SplineAnimator : MonoBehaviour
{
	public Spline spline;
	public float speed;
	public float offSet;
	public float passedTime;
	public float sideOffset;

	bool onSpline { get { return spline != null && spline.nodeCount >= 2; } }

	/// <summary>
	/// Places its object at once, so a piece whose animator is disabled after its first frame keeps
	/// that pose.
	/// </summary>
	void Start()
	{
		if (onSpline) Place();
	}

	/// <summary>
	/// Idle while the spline has under two nodes.
	/// </summary>
	void Update()
	{
		if (!onSpline) return;
		passedTime += Time.deltaTime * speed;
		Place();
	}

	void Place()
	{
		spline.Place(transform, Mathf.Clamp(passedTime + offSet, 0f, 1f), sideOffset);
	}
}
