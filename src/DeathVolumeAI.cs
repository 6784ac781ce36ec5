using UnityEngine;

/// <summary>
/// Trigger under an enemy; EnemyController2D.Awake sets ec. Each contact goes to the enemy's own
/// OnTriggerEnter.
/// </summary>
public class DeathVolumeAI : MonoBehaviour
{
	public EnemyController2D ec;

	void OnTriggerEnter(Collider __collider)
	{
		ec.OnTriggerEnter(__collider);
	}
}
