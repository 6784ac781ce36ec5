/*
 * Copies the target's position every frame, including in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class IKDummy : MonoBehaviour
{
	public Transform target;
	
	public void Update()
	{
		if(target == null)
			return;
		
		transform.position = target.position;
	}
}
