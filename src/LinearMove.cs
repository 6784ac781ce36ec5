using UnityEngine;

public class LinearMove : MonoBehaviour {
	
	public float speed = 2.0f;
	
	// Use this for initialization
	void Start () {
		// This sets a global frame-rate cap for the whole application, not just this object.
		Application.targetFrameRate = 60;
	}
	
	// Update is called once per frame
	void Update () {
		// Frame-rate independent: moves speed units per second along world +x.
		transform.position += Vector3.right*Time.deltaTime*speed;
	}
}
