/*
 * Makes the camera orthographic with one world unit per screen pixel and the origin at the lower
 * left, so pixel-sized sprite meshes show at their pixel size. Start sets the clip planes and
 * builds the projection; Update rebuilds it only when updateEachFrame is set. width and height
 * size only the gizmo.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpriteCamera : MonoBehaviour
{
	public bool updateEachFrame = false;
	public int width = 480;
	public int height = 320;

	private Matrix4x4 _proj;
	
	public void Start()
	{
		// Sanity checks
		camera.isOrthoGraphic = true;
		camera.near = -50.0f;
		camera.far = 50.0f;

		UpdateProjection(Screen.width, Screen.height);
	}

	public void UpdateProjection(int __screenWidth, int __screenHeight)
	{
		// Don't offset any projection.

		float halfPixelOffset = 0.0f;
		float halfPixelOffsetY = 0.0f;

		if(Application.platform == RuntimePlatform.WindowsEditor ||
		   Application.platform == RuntimePlatform.WindowsPlayer ||
		   Application.platform == RuntimePlatform.WindowsWebPlayer ||
		   Application.platform == RuntimePlatform.XBOX360)
		{
			// Offset these platforms since they are pixel centric.

			halfPixelOffset = 0.5f;
			halfPixelOffsetY = -0.5f;
		}

		// Example: a 480x320 screen on Windows gives left 0.5, right 480.5, bottom -0.5, top
		// 319.5.
		_proj = Matrix4x4.Ortho(halfPixelOffset, __screenWidth + halfPixelOffset, halfPixelOffsetY, __screenHeight + halfPixelOffsetY, camera.near, camera.far);
		camera.projectionMatrix = _proj;	
	}

	protected void Update()
	{
		if(updateEachFrame)
			UpdateProjection(Screen.width, Screen.height);
	}

	protected void OnDrawGizmos()
	{
		var depth = camera.farClipPlane - camera.nearClipPlane;
		var center = camera.farClipPlane - depth / 2;

		Gizmos.color = Color.red;
		var boundsSize = new Vector3(width, height, depth); 
		Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawWireCube(new Vector3(boundsSize.x * 0.5f, boundsSize.y * 0.5f, center), boundsSize);
	}
}
