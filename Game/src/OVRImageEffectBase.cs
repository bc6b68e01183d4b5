/*
 * Turns this camera image-effect component off at startup when the system reports no image-effect
 * support.
 */
using UnityEngine;

[AddComponentMenu("")]
[RequireComponent (typeof(Camera))]
public class OVRImageEffectBase : MonoBehaviour
{
	public Material material = null;
	
	protected void Start () 
	{
		if (!SystemInfo.supportsImageEffects) 
		{
			enabled = false; 
			return;
		}
	}
}
