/*
 * When enabled with emitOnAwake or emitOnEnable set, activates the object tree, waits until the
 * end of the frame, switches on every listed emitter, and after stopAfterEmit seconds switches
 * them off again. One second after that it deactivates the tree if deactivateAfterEmit is set.
 */
using UnityEngine;
using System.Collections;

public class EmitOneShot : MonoBehaviour {
	public float stopAfterEmit = 0.2f;
	public bool deactivateOnAwake,emitOnAwake,emitOnEnable,deactivateAfterEmit;
	public ParticleEmitter[] particleEmitters;
	private Vector3 _pos;
	private Transform _myTransform;
	
	void Awake ()
	{
		_myTransform = transform;
		// Records the starting position here so stopEmitters can return the object to it after
		// each burst.
		_pos = _myTransform.position;
		if(deactivateOnAwake)
		gameObject.SetActiveRecursively(false);
	}
	void OnEnable ()
	{
		if(emitOnAwake || emitOnEnable)
			StartCoroutine(emitParticles());
	}
	public virtual IEnumerator emitParticles ()
	{
		gameObject.SetActiveRecursively(true);
		yield return new WaitForEndOfFrame();
		for(int i=0;i< particleEmitters.Length;i++)
		{
			particleEmitters[i].emit = true;
		}
		StartCoroutine(stopEmitters());
	}
	IEnumerator  stopEmitters ()
	{
		yield return new WaitForSeconds(stopAfterEmit);
		for(int i=0;i< particleEmitters.Length;i++)
		{
			particleEmitters[i].emit = false;
		}
		// Resets any movement made while emitting, so the next burst starts from the Awake
		// position.
		_myTransform.position= _pos;
		yield return new WaitForSeconds(1);
		if(deactivateAfterEmit)
		gameObject.SetActiveRecursively(false);
	 
	}
}
