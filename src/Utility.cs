/*
 * Sets a layer on a GameObject and, depth-first, on all of its descendants.
 */
using UnityEngine;

public class Utility
{
	public static void SetLayerRecursively(GameObject obj, int newLayer)
	{
		if (obj.layer != newLayer)
		{
			obj.layer = newLayer;
		}
		foreach (Transform child in obj.transform)
		{
			SetLayerRecursively(child.gameObject, newLayer);
		}
	}
}
