/*
 * Checks the camera-driven and drawn components by building small scenes, stepping the host and
 * reading back transforms, meshes, textures and colours. The death camera test sets up a tagged
 * follow camera, a disabled spare camera and a hero object. It then runs activate, fade and
 * deactivate twice, the second time with the spare enabled, to see which camera gets control back.
 * The other tests cover the framerate graph mesh, the software triangle rasterizer, GUI scaling
 * for a 1280 by 720 screen and a wrapping texture scroll.
 */
using UnityEngine;
using Xunit;

public class DrawnDataTests : SceneTest
{
	[Fact]
	public void DeathCameraTakesOverFadesAndHandsBack()
	{
		// The follow camera gets a distinct pose, field of view and depth so a copy into the death
		// camera can be told apart from defaults, while the death camera's own depth of 5 must
		// survive the copy.
		Camera follow = new GameObject("CAM").AddComponent<Camera>();
		follow.tag = "MainCamera";
		follow.transform.position = new Vector3(3, 4, -20);
		follow.transform.rotation = Quaternion.Euler(0, 10, 0);
		follow.fieldOfView = 35;
		follow.depth = 1;
		Camera hidden = new GameObject("hiddenCAM").AddComponent<Camera>();
		hidden.enabled = false;
		new GameObject("HRO");
		Camera own = new GameObject("DeathCam").AddComponent<Camera>();
		own.depth = 5;
		DeathCamera death = own.gameObject.AddComponent<DeathCamera>();
		Frames(1);
		Assert.False(own.enabled);

		death.Activate();
		Assert.True(own.enabled);
		Assert.False(follow.enabled);
		Assert.Equal(follow.transform.position, own.transform.position);
		Assert.Equal(follow.transform.rotation, own.transform.rotation);
		Assert.Equal(35f, own.fieldOfView);
		Assert.Equal(5f, own.depth);
		Assert.Equal("DeathCam", own.name);

		// A 0.5 second fade is expected to be part way after 15 frames and complete after 35,
		// judged by the alpha of the overlay found by name.
		death.FadeToBlack(0.5f);
		GUITexture fade = GameObject.Find("Death Camera Fade").guiTexture;
		Frames(15);
		Assert.InRange(fade.color.a, 0.3f, 0.7f);
		Frames(20);
		Assert.Equal(1f, fade.color.a);

		death.Deactivate();
		Assert.Equal(0f, fade.color.a);
		Assert.True(follow.enabled);
		Assert.False(own.enabled);

		// In the second round the hidden camera is enabled while the death camera is active; after
		// deactivation it stays on and the follow camera stays off.
		death.Activate();
		hidden.enabled = true;
		death.Deactivate();
		Assert.True(hidden.enabled);
		Assert.False(follow.enabled);
		Assert.False(own.enabled);
	}

	[Fact]
	public void FrameGraphRaisesAColumnPerFrame()
	{
		// The object is inactive so frames is set before the component wakes. Ten frames give 20
		// vertices, two per column, and after steps of 0.01 and 0.02 the upper vertices of the
		// first columns are expected at 1, 2 and 1.
		FramerateGraph graph = Inactive("Graph", Vector3.zero).AddComponent<FramerateGraph>();
		graph.frames = 10;
		graph.gameObject.active = true;
		Host.Step(0.01f);
		Host.Step(0.02f);
		Vector3[] v = graph.GetComponent<MeshFilter>().sharedMesh.vertices;
		Assert.Equal(20, v.Length);
		Assert.Equal(new[] { 1f, 2f, 1f }, new[] { v[1].y, v[3].y, v[5].y });
		Assert.Equal(Color.red, ((Texture2D)graph.renderer.sharedMaterial.mainTexture).GetPixel(0, 0));

		// With the heart beat off, a 0.03 step is expected to give height 3 in the last column and
		// to raise the mesh bounds to 3.
		graph.heartBeat = false;
		Host.Step(0.03f);
		v = graph.GetComponent<MeshFilter>().sharedMesh.vertices;
		Assert.Equal(new[] { 2f, 1f, 3f }, new[] { v[1].y, v[15].y, v[19].y });
		Assert.Equal(3f, graph.GetComponent<MeshFilter>().sharedMesh.bounds.max.y);
	}

	[Fact]
	public void RasterFillsTheTriangleAndPresentsIt()
	{
		RasterBuffer raster = new RasterBuffer(8, 8);
		// The first vertex has w 2, so after the divide it lands at (-1, -1) beside (1, -1) and
		// (-1, 1). That covers the lower-left half of the 8 by 8 buffer, so no lit pixel may have
		// x + y above 8.
		raster.ClipAndDrawTriangle(new Vector4(-2, -2, 0, 2), new Vector4(1, -1, 0, 1), new Vector4(-1, 1, 0, 1));
		Texture2D texture = raster.Present();
		Assert.Equal(FilterMode.Point, texture.filterMode);
		int lit = 0;
		for(int y = 0; y < 8; y++)
			for(int x = 0; x < 8; x++)
			{
				bool on = texture.GetPixel(x, y) != Color.black;
				Assert.False(on && x + y > 8, x + "," + y);
				lit += on ? 1 : 0;
			}
		Assert.NotEqual(Color.black, texture.GetPixel(1, 1));
		Assert.NotEqual(Color.black, texture.GetPixel(1, 6));
		// About half of the 64 pixels, with the range allowing for how edge pixels fall.
		Assert.InRange(lit, 28, 40);
		raster.Clear();
		Assert.Equal(Color.black, raster.Present().GetPixel(1, 1));
	}

	[Fact]
	public void GuiScalerStretchesTo1280By720()
	{
		// At 1280 by 720 the scaler is expected to replace its starting scale of 2 with (2.5,
		// 1.875, 1), and the two uniform lists get different factors.
		Screen.width = 1280;
		Screen.height = 720;
		GameObject a = new GameObject("A"), b = new GameObject("B");
		GUIScaler scaler = new GameObject("GUI").AddComponent<GUIScaler>();
		scaler.transform.localScale = new Vector3(2, 2, 2);
		scaler.uniformObjects = new[] { a };
		scaler.uniformObjectsSmall = new[] { b };
		Frames(1);
		Assert.Equal(new Vector3(2.5f, 1.875f, 1), scaler.transform.localScale);
		Assert.Equal(new Vector3(0.75f * 1.3125f, 1.3125f, 1.3125f), a.transform.localScale);
		Assert.Equal(new Vector3(0.75f, 1, 1), b.transform.localScale);
	}

	[Fact]
	public void ScrollingUvWrapsItsOffset()
	{
		ScrollingUV scroll = new GameObject("Water").AddComponent<ScrollingUV>();
		scroll.gameObject.AddComponent<MeshRenderer>();
		scroll.speed = new Vector2(0.6f, -0.9f);
		// Two seconds at 0.1 s steps give raw offsets of 1.2 and -1.8. The expected 0.2 and -0.8
		// show the offset is wrapped toward zero by whole units and keeps its sign.
		Host.Run(2f, 0.1f);
		Vector2 offset = scroll.renderer.material.mainTextureOffset;
		Assert.Equal(0.2f, offset.x, 3);
		Assert.Equal(-0.8f, offset.y, 3);
	}
}
