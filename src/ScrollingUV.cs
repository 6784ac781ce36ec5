/*
 * Scrolls the main texture offset at speed per second; the remainder keeps each component within
 * (-1, 1).
 */
using UnityEngine;

public class ScrollingUV : MonoBehaviour {
	
	public Vector2 speed = Vector2.zero;
	
	// Update is called once per frame
	void Update () {
		Vector2 offset = renderer.material.mainTextureOffset;
		offset += speed*Time.deltaTime;
		offset.x %= 1.0f;
		offset.y %= 1.0f;
		
		renderer.material.mainTextureOffset = offset;
	}
}
