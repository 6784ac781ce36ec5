using System.Collections.Generic;
using UnityEngine;

public class GameObjectUtil
{
	/// <summary>
	/// Every active object with exactly that name.
	/// </summary>
	public static List<GameObject> FindAll(string __name)
	{
		List<GameObject> result = new List<GameObject>();
		foreach(GameObject go in Object.FindObjectsOfType(typeof(GameObject)) as GameObject[])
		{
			if(go.name == __name)
				result.Add(go);
		}
		return result;
	}

	/// <summary>
	/// The bounds that enclose the renderers of the object and its children; an object with no
	/// renderer gives an empty box at its position.
	/// </summary>
	public static Bounds GetCombinedBounds(GameObject __go)
	{
		Bounds bounds = new Bounds(__go.transform.position, Vector3.zero);
		Renderer[] renderers = __go.GetComponentsInChildren<Renderer>();
		for(int i = 0; i < renderers.Length; i++)
		{
			if(i == 0)
				bounds = renderers[i].bounds;
			else
				bounds.Encapsulate(renderers[i].bounds);
		}
		return bounds;
	}
}
