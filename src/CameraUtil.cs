using UnityEngine;

public class CameraUtil
{
	/// <summary>
	/// The world rectangle, x and y at its lower left, that the camera sees at that distance in
	/// front of it.
	/// </summary>
	public static Rect GetCameraBoundsAtDepth(Camera __cam, float __depth)
	{
		float height;
		if(__cam.orthographic)
			height = 2f * __cam.orthographicSize;
		else
			height = 2f * __depth * Mathf.Tan(__cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
		float width = height * __cam.aspect;

		Vector3 center = __cam.transform.position + __cam.transform.forward * __depth;
		return new Rect(center.x - width * 0.5f, center.y - height * 0.5f, width, height);
	}
}
