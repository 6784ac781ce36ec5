/*
 * Tracks whether the player object, found by name in Awake, or any of its children is inside this
 * trigger collider, and exposes the result as isPlayerInTrigger for other scripts to read.
 */
using UnityEngine;

public class Trigger : MonoBehaviour
{
	public bool isPlayerInTrigger;
	
	private GameObject player;
	
	void Awake()
	{
		player = GameObject.Find("HRO");
	}

	void Update()
	{
		
	}
	
	void OnTriggerEnter(Collider collider)
	{
		// IsChildOf is also true for the transform itself, so the player's root collider counts as
		// well as its children.
		if(collider.gameObject.transform.IsChildOf(player.transform))
		{
			isPlayerInTrigger = true;
		}
	}
	
	void OnTriggerExit(Collider collider)
	{
		if(collider.gameObject.transform.IsChildOf(player.transform))
		{
			isPlayerInTrigger = false;
		}
	}
}
