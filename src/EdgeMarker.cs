using UnityEngine;

/// <summary>
/// Trigger at a platform edge: tells the EnemyController2D that owns the entering collider (on it or
/// a parent) that it reached the edge, and that it left it.
/// </summary>
public class EdgeMarker : MonoBehaviour
{
	public enum Sides
	{
		left,
		right
	}

	public Sides side;

	void OnTriggerEnter(Collider __other)
	{
		EnemyController2D enemy = FindEnemy(__other);
		if(enemy != null)
			enemy.OnEdgeMarkerHit(this);
	}

	void OnTriggerExit(Collider __other)
	{
		EnemyController2D enemy = FindEnemy(__other);
		if(enemy != null)
			enemy.OnEdgeMarkerExit(this);
	}

	static EnemyController2D FindEnemy(Collider __collider)
	{
		for(Transform t = __collider.transform; t != null; t = t.parent)
		{
			EnemyController2D enemy = t.GetComponent<EnemyController2D>();
			if(enemy != null)
				return enemy;
		}
		return null;
	}
}
