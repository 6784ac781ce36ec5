/*
 * Solves a planar inverse-kinematics chain by cyclic coordinate descent. Each iteration rotates
 * every link about the z axis, from the end effector's parent back to the root, so the effector
 * swings toward the target. Start follows first children to collect the links and find the end
 * effector. It stops at a child holding its own IKChain, marks that chain as a child, and this
 * chain then iterates it. The root chain runs 50 iterations each LateUpdate, in edit mode as well
 * as play mode.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class IKChain : MonoBehaviour {
	
	public Transform target;
	
	Transform _endEffector;
	
	public bool isChild;
	
	List<Transform> _links			= new List<Transform>();
	IKChain         _newChain;
	
	public void Start () {
		
		_endEffector = transform;
		
		while(_endEffector.childCount != 0)
		{
			_links.Add(_endEffector);
			_endEffector = _endEffector.GetChild(0);
			
			_newChain = _endEffector.GetComponent<IKChain>();
			
			if(_newChain != null)
			{
				_newChain.isChild = true;
				break;
			}
		}
	}
	
	public Transform[] GetLinks() {
		return _links.ToArray();
	}
	
	public Transform GetEndEffector() {
		return _endEffector;
	}
	
	public void Iterate() {
		if(_endEffector == null || target == null)
			return;
		
		for(int i = _links.Count - 1; i >= 0; i--)
		{
			Transform link	= _links[i];
			
			Vector3 axis	= Vector3.forward;
			Vector3 eToL	= _endEffector.position - link.position;
			Vector3 lToT	= target.position - link.position;
			
			lToT.z			= 0;
			eToL.z			= 0;
			
			Vector3 cross	= Vector3.Cross(eToL, lToT);			
			float angle		= Vector3.Angle(eToL, lToT);
			
			// Vector3.Angle is unsigned, so the sign of the cross product's z component sets the
			// turning direction.
			if(Vector3.Dot(axis, cross) < 0)
			{
				angle = -angle;
			}
			
			link.RotateAround(link.position, axis, angle);
		}
		
		if(_newChain != null)
			_newChain.Iterate();
	}
	
	public void LateUpdate () {
		
		if(isChild)
			return;
		
		for(int i = 0; i < 50; i++)
		{
			Iterate();
		}
	}
	
	void OnDrawGizmos () {
		
		if(target != null)
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(transform.position, target.position);
		}
		
		if(_endEffector != null)
		{
			Gizmos.color = Color.green;
			Gizmos.DrawLine(transform.position, _endEffector.position);
		}
		
		if(target != null && _endEffector != null)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawLine(_endEffector.position, target.position);
		}
	}
}
