// Replacement for the spline package that the game used, not that package: a path through node
// objects, taken in order, with the points along it at a fraction of its length.
using System.Collections.Generic;
using UnityEngine;

public class Spline : MonoBehaviour
{
	readonly List<Transform> nodes = new List<Transform>();
	readonly List<float> distances = new List<float>();

	public int nodeCount { get { return nodes.Count; } }

	/// <summary>
	/// Makes a node object under the spline.
	/// </summary>
	public GameObject AddSplineNode()
	{
		GameObject node = new GameObject("node");
		node.transform.parent = transform;
		return node;
	}

	/// <summary>
	/// Takes the nodes in order and measures the path through them.
	/// </summary>
	public void UpdateSpline()
	{
		nodes.Clear();
		distances.Clear();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform node = transform.GetChild(i);
			distances.Add(nodes.Count == 0 ? 0f : distances[nodes.Count - 1] + Length(node.position - nodes[nodes.Count - 1].position));
			nodes.Add(node);
		}
	}

	static float Length(Vector3 v) { return Mathf.Pow(v.x * v.x + v.y * v.y + v.z * v.z, 0.5f); }

	/// <summary>
	/// Places target at fraction (0..1) of the length, turned as the node that starts that stretch
	/// and shifted side units to its right.
	/// </summary>
	public void Place(Transform target, float fraction, float side)
	{
		float d = fraction * distances[nodes.Count - 1];
		int i = 0;
		while (i < nodes.Count - 2 && distances[i + 1] < d) i++;
		float stretch = distances[i + 1] - distances[i];
		Quaternion rotation = nodes[i].rotation;
		target.position = Vector3.Lerp(nodes[i].position, nodes[i + 1].position, stretch > 0f ? (d - distances[i]) / stretch : 0f) + rotation * new Vector3(side, 0f, 0f);
		target.rotation = rotation;
	}
}
