/*
 * Provides a standby camera that can take over from whichever of two scene cameras is enabled, and
 * a full-screen black overlay that can fade the view to black. Start builds the overlay, disables
 * this camera and finds the scene cameras by name, so it must run before Activate. Activate copies
 * the enabled camera's pose and writable settings onto this camera and swaps which one is enabled.
 * Deactivate hands control back to the stored or a newly enabled scene camera. FadeToBlack runs a
 * coroutine that raises the overlay's alpha each frame until it is opaque or Deactivate clears the
 * shared fading flag.
 */
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class DeathCamera : MonoBehaviour
{
	public GameObject	Overlay;

	private GameObject	followCam;
	private GameObject	hiddenAreaCam;
	private GameObject	previousCamera;
	private GameObject	target;
	private bool		isActive;
	private GameObject	cameraFade;
	private bool		fading;

	void Start()
	{
		cameraFade = new GameObject("Death Camera Fade");
		// A GUITexture reads x and y as viewport coordinates, so 0.5,0.5 centres it; the very
		// large z draws it in front of other GUI elements.
		cameraFade.transform.position = new Vector3(0.5f,0.5f,999999.0f);
		cameraFade.AddComponent("GUITexture");
		
		// The texture is sized to the screen once, at Start, and every pixel is filled with black.
		Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGBA32, false);
		
		Color[] colors = new Color[Screen.width * Screen.height];
		
		for (int i = 0; i < colors.Length; i++) {
			colors[i] = Color.black;
		}
		tex.SetPixels (colors);
		tex.Apply();

		cameraFade.guiTexture.texture = tex;
		// Alpha 0 keeps the overlay invisible until a fade raises it.
		cameraFade.guiTexture.color = new Color(0.5f,0.5f,0.5f,0.0f);

		// Disable my camera
		camera.enabled = false;

		// Find cams
		followCam = GameObject.Find("CAM");
		hiddenAreaCam = GameObject.Find("hiddenCAM");
		target = GameObject.Find ("HRO");
	}

	void Update()
	{
		
	}

	public void Activate()
	{
		if ( !isActive )
		{
			isActive = true;

			// Find current active camera
			previousCamera = FindActiveCam();

			// Copy parameters from active camera
			if (previousCamera && previousCamera != camera)
			{
				transform.position = previousCamera.transform.position;
				transform.rotation = previousCamera.transform.rotation;

				// Reflection walks the public members of the Camera type, so any writable property
				// or public field is copied without being listed here.
				Type type = previousCamera.camera.GetType();
				MemberInfo[] members = type.GetMembers();

				foreach (MemberInfo info in members)
				{
					if (info.MemberType == MemberTypes.Property)
					{
						PropertyInfo property = type.GetProperty(info.Name);

						if (property.CanWrite)
						{
							// Name and depth are not copied, so this camera keeps its own name and
							// its own depth.
							if (info.Name != "name" && info.Name != "depth")
							{
								property.SetValue( camera, property.GetValue(previousCamera.camera, null), null );
							}
						}
					}
					else if (info.MemberType == MemberTypes.Field)
					{
						FieldInfo field = type.GetField(info.Name);

						if (field.IsPublic)
						{
							field.SetValue( camera, field.GetValue( previousCamera.camera ) );
						}
					}
				}

				// Enable me
				previousCamera.GetComponent<Camera>().enabled = false;
				camera.enabled = true;
			}
		}
	}

	public void Deactivate()
	{
		if ( isActive )
		{
			isActive = false;
			fading = false;
			if (cameraFade != null) {
				cameraFade.guiTexture.color = new Color(0.5f,0.5f,0.5f,0.0f);
			}
			GameObject curCamera = FindActiveCam();
			// If a different scene camera has become enabled since Activate, that one is treated
			// as the camera to return to.
			if (curCamera != null && curCamera.GetComponent<Camera>() != camera) {
				Debug.LogWarning( "DeathCamera: Finding new active cam." );
				previousCamera = FindActiveCam ();
			}
			if( previousCamera != null ){
				previousCamera.GetComponent<Camera>().enabled = true;
				camera.enabled = false;
			}

		}
	}

	// Find current active camera
	private GameObject FindActiveCam()
	{
		// The follow camera is checked first, so it wins when both scene cameras are enabled; null
		// is returned when neither is.
		GameObject camera = null;

		if (followCam != null && followCam.camera.enabled)
		{
			camera = followCam;
		}
		else if ( hiddenAreaCam != null && hiddenAreaCam.camera.enabled)
		{
			camera = hiddenAreaCam;
		}

		return camera;
	}

	public void FadeToBlack(float time)
	{
		StartCoroutine( DoFade(time, cameraFade) );
	}

	IEnumerator DoFade(float time, GameObject objectToFade)
	{
		fading = true;
		Color fadeColor = cameraFade.guiTexture.color;
		while ( fading ) {
			// Yields for roughly one frame, so the alpha advances once per frame.
			yield return new WaitForSeconds(0.0001f);
			if (fading && fadeColor.a < 1.0f) {
				// The alpha grows by elapsed time over the fade length: with time 2 at about 60
				// fps, each frame adds about 0.0083, reaching 1 after about 2 seconds.
				fadeColor.a += Time.deltaTime / time;
				if( fadeColor.a >= 1.0f ){
					fadeColor.a = 1.0f;
					fading = false;
				}
				objectToFade.guiTexture.color = fadeColor;
			}
			
		}
	}
}
