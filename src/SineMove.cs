/*
 * Oscillates along x between -10 and 10 with y and z zeroed.
 */
using UnityEngine;

public class SineMove : MonoBehaviour {
	void Update () {
		transform.position = Vector3.right*Mathf.Sin(Time.time*3.0f)*10.0f;
	}
}
