/*
 * Tests the sprite components in a simulated scene: SpriteImage frame animation, SpriteButton
 * mouse handling, SpriteNumber digit layout and SpriteCamera pixel mapping. Set builds sprites
 * where sprite i is 10 + i wide and 20 high, padded by (i, 1), and sampled from a texture
 * rectangle starting at x 0.1 × i. That lets every expected vertex and uv be worked out from a
 * sprite's index. Tests advance time with Frames or Host.Step and inspect the generated shared
 * mesh.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Buttons and watched numbers reach this component by an "object.Component.member" string: presses
/// counts Pressed calls, a toggle flips Lit, and GetValue returns value.
/// </summary>
public class ButtonTarget : MonoBehaviour
{
	public int presses;
	public bool Lit { get; set; }
	public int value = 1205;
	public void Pressed() { presses++; }
	public int GetValue() { return value; }
}

public class SpriteTests : SceneTest
{
	static SpriteSet Set(params string[] guids)
	{
		SpriteSet set = new SpriteSet { translucentMaterial = new Material("Sprite") };
		for(int i = 0; i < guids.Length; i++)
			set.sprites.Add(new SpriteSet.Sprite { guid = guids[i], pixelSize = new Vector2(10 + i, 20), padding = new Vector2(i, 1), source = new Rect(0.1f * i, 0, 0.1f, 0.5f) });
		return set;
	}

	static Vector3[] Quad(SpriteSet.Sprite s, float dx)
	{
		// Corners run bottom-left, top-left, top-right, bottom-right, with the bottom lifted by
		// padding.y. For sprite 0 at dx 0 they are (0,1), (0,21), (10,21), (10,1).
		return new[] { new Vector3(dx, s.padding.y), new Vector3(dx, s.padding.y + s.pixelSize.y), new Vector3(dx + s.pixelSize.x, s.padding.y + s.pixelSize.y), new Vector3(dx + s.pixelSize.x, s.padding.y) };
	}

	static Mesh MeshOf(Component c) { return c.GetComponent<MeshFilter>().sharedMesh; }

	[Fact]
	public void AnimatedSpriteShowsEachFrameInTurn()
	{
		SpriteSet set = Set("a", "b", "c");
		SpriteImage image = Inactive("Sprite", Vector3.zero).AddComponent<SpriteImage>();
		image.spriteSet = set;
		SpriteImage.Animation walk = new SpriteImage.Animation { name = "walk" };
		foreach(string guid in new[] { "a", "b", "c" })
			walk.frames.Add(new SpriteImage.Frame { guid = guid });
		SpriteImage.Animation stand = new SpriteImage.Animation { name = "stand", loopMode = SpriteImage.LoopMode.Clamp };
		stand.frames.Add(new SpriteImage.Frame { guid = "c" });
		stand.frames.Add(new SpriteImage.Frame { guid = "a" });
		image.animations.AddRange(new[] { walk, stand });
		// Everything is configured while inactive; the test expects playback to begin on
		// activation at the first animation's first frame.
		image.gameObject.active = true;

		Assert.Equal(Quad(set.sprites[0], set.sprites[0].padding.x), MeshOf(image).vertices);
		Frames(7);
		// After seven frames walk shows "b"; uv[1] is the top-left texture corner of b's source
		// rectangle.
		Assert.Equal(Quad(set.sprites[1], set.sprites[1].padding.x), MeshOf(image).vertices);
		Assert.Equal(new Vector2(0.1f, 0.5f), MeshOf(image).uv[1]);
		Frames(12);
		// Nineteen frames in, walk has passed "c" and looped back to "a".
		Assert.Equal(Quad(set.sprites[0], set.sprites[0].padding.x), MeshOf(image).vertices);

		// With paused at 0.5 the frame holds for 29 more frames and reaches "b" after 8 further
		// ones.
		image.paused = 0.5f;
		Frames(29);
		Assert.Equal(Quad(set.sprites[0], set.sprites[0].padding.x), MeshOf(image).vertices);
		Frames(8);
		Assert.Equal(Quad(set.sprites[1], set.sprites[1].padding.x), MeshOf(image).vertices);

		// Switching animation shows its first frame, "c", at once.
		image.currentAnimationByName = "stand";
		Assert.Equal(Quad(set.sprites[2], set.sprites[2].padding.x), MeshOf(image).vertices);
		Frames(7);
		Assert.Equal(Quad(set.sprites[0], set.sprites[0].padding.x), MeshOf(image).vertices);
		// stand uses LoopMode.Clamp, so it stays on its last frame "a".
		Frames(60);
		Assert.Equal(Quad(set.sprites[0], set.sprites[0].padding.x), MeshOf(image).vertices);
		image.SetFrame(2);
		Assert.Equal(Quad(set.sprites[2], set.sprites[2].padding.x), MeshOf(image).vertices);
		// An unknown name is ignored and the current animation kept.
		image.currentAnimationByName = "nothing";
		Assert.Equal("stand", image.currentAnimationByName);
	}

	[Fact]
	public void AStillSpriteIsNotUpdated()
	{
		SpriteImage image = Inactive("Sprite", Vector3.zero).AddComponent<SpriteImage>();
		image.spriteSet = Set("a");
		SpriteImage.Animation still = new SpriteImage.Animation();
		still.frames.Add(new SpriteImage.Frame { guid = "a" });
		image.animations.Add(still);
		image.gameObject.active = true;
		// With a single frame there is nothing to advance, so the component is expected to disable
		// itself.
		Assert.False(image.enabled);
	}

	/// <summary>
	/// Sets up a 480×320 screen with a SpriteCamera, a target object, and a button at (100, 100)
	/// drawn with "up" (10 wide) and pressed with "down". Two frames are stepped before input.
	/// </summary>
	SpriteButton Button(SpriteButton.ButtonType type, string handler)
	{
		Screen.width = 480;
		Screen.height = 320;
		new GameObject("UI").AddComponent<Camera>().gameObject.AddComponent<SpriteCamera>();
		new GameObject("Target").AddComponent<ButtonTarget>();
		SpriteButton button = new GameObject("Button").AddComponent<SpriteButton>();
		button.transform.position = new Vector3(100, 100, 0);
		button.spriteSet = Set("up", "down");
		button.downGUID = "down";
		button.type = type;
		button.handler = handler;
		Frames(2);
		return button;
	}

	/// <summary>
	/// Each call is one frame of input: pointer position, primary button state, one host step.
	/// </summary>
	static void Mouse(float x, float y, bool down)
	{
		Input.mousePosition = new Vector3(x, y, 0);
		Input.SetMouseButton(0, down);
		Host.Step();
	}

	[Fact]
	public void OneShotButtonFiresOnReleaseInsideOnly()
	{
		SpriteButton button = Button(SpriteButton.ButtonType.OneShot, "Target.ButtonTarget.Pressed");
		ButtonTarget target = GameObject.Find("Target").GetComponent<ButtonTarget>();
		Mouse(105, 110, true);
		Assert.True(button.down);
		// While held, the mesh shows "down", which is 11 wide with padding.x 1, so its right edge
		// is 1 + 11 = 12.
		Assert.Equal(12f, MeshOf(button).vertices[2].x);
		Mouse(105, 110, false);
		Assert.Equal(1, target.presses);
		Assert.False(button.down);

		// Releasing outside after pressing inside must not fire, nor may presses at x 111 or 99,
		// just beyond the 10-wide sprite.
		Mouse(105, 110, true);
		Mouse(200, 110, true);
		Mouse(200, 110, false);
		Mouse(111, 110, true);
		Mouse(111, 110, false);
		Mouse(99, 110, true);
		Mouse(99, 110, false);
		Assert.Equal(1, target.presses);
	}

	[Fact]
	public void ToggleButtonFlipsABoolProperty()
	{
		Button(SpriteButton.ButtonType.Toggle, "Target.ButtonTarget.Lit");
		ButtonTarget target = GameObject.Find("Target").GetComponent<ButtonTarget>();
		// The toggle flips Lit on the press itself; the second press flips it back.
		Mouse(101, 119, true);
		Assert.True(target.Lit);
		Mouse(101, 119, false);
		Mouse(101, 119, true);
		Assert.False(target.Lit);
	}

	[Fact]
	public void RepeatButtonFiresEveryHeldFrameAndOnRelease()
	{
		Button(SpriteButton.ButtonType.Repeat, "Target.ButtonTarget.Pressed");
		ButtonTarget target = GameObject.Find("Target").GetComponent<ButtonTarget>();
		Mouse(101, 101, true);
		Mouse(101, 101, true);
		Mouse(101, 101, true);
		Assert.Equal(3, target.presses);
		// Repeat fires on every held frame and once more on release, but not on later frames with
		// the button up.
		Mouse(101, 101, false);
		Assert.Equal(4, target.presses);
		Mouse(101, 101, false);
		Assert.Equal(4, target.presses);
	}

	/// <summary>
	/// Builds a number at world x 50 whose digit d uses sprite d. setup runs before activation, so
	/// settings like watchedValue are in place.
	/// </summary>
	SpriteNumber Number(int value, System.Action<SpriteNumber> setup = null)
	{
		SpriteNumber number = Inactive("Number", new Vector3(50, 0, 0)).AddComponent<SpriteNumber>();
		number.spriteSet = Set("0", "1", "2", "3", "4", "5", "6", "7", "8", "9");
		number.guids = new[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };
		number.number = value;
		if(setup != null)
			setup(number);
		number.gameObject.active = true;
		return number;
	}

	// The x of each digit quad's left edge, from the rightmost digit.
	static List<float> Lefts(SpriteNumber number)
	{
		Vector3[] v = MeshOf(number).vertices;
		List<float> lefts = new List<float>();
		for(int i = 0; i < v.Length; i += 4)
			lefts.Add(v[i].x);
		return lefts;
	}

	[Fact]
	public void NumberIsDrawnDigitByDigitRightToLeft()
	{
		// Right-aligned digits run leftwards from x 0 without padding: 5 at -15, 0 at -25, 2 at
		// -37, 1 at -48. The three unused quads collapse to 0.
		SpriteNumber number = Number(1205);
		// Digit d is 10 + d wide.
		Assert.Equal(new float[] { -15, -25, -37, -48, 0, 0, 0 }, Lefts(number));
		Assert.Equal(new Vector2(0.5f, 0.5f), MeshOf(number).uv[1]);

		number.leadingZeroes = true;
		// With leadingZeroes, the spare slots get 10-wide zeroes.
		Assert.Equal(new float[] { -15, -25, -37, -48, -58, -68, -78 }, Lefts(number));
		number.leadingZeroes = false;
		number.alignment = SpriteNumber.Alignment.Left;
		// Left shifts the 48-wide run by 48, Center by 24.
		Assert.Equal(new float[] { 33, 23, 11, 0 }, Lefts(number).GetRange(0, 4));
		number.alignment = SpriteNumber.Alignment.Center;
		Assert.Equal(new float[] { 9, -1, -13, -24 }, Lefts(number).GetRange(0, 4));

		GameObject label = new GameObject("Label");
		number.anchoredOffset = new Vector2(2, 3);
		number.anchored = label.transform;
		// The anchored transform lands at an edge of the digits plus anchoredOffset. By default
		// that is the right edge, 50 + 24. With Left alignment it is 48 further left.
		Assert.Equal(new Vector3(50 + 2 + 24, 3, 0), label.transform.position);
		number.anchoredAlignment = SpriteNumber.Alignment.Left;
		Assert.Equal(new Vector3(50 + 2 + 24 - 48, 3, 0), label.transform.position);
	}

	[Fact]
	public void WatchedNumberRedrawsWhenTheValueChanges()
	{
		ButtonTarget source = new GameObject("Holder").AddComponent<ButtonTarget>();
		source.value = 7;
		SpriteNumber number = Number(0, n => n.watchedValue = "Holder.ButtonTarget.GetValue");
		Assert.Equal(-17f, Lefts(number)[0]);
		source.value = 42;
		Frames(1);
		// One frame after value changes, 42 is redrawn: 2 at -12, 4 at -26.
		Assert.Equal(new float[] { -12, -26, 0 }, Lefts(number).GetRange(0, 3));
	}

	[Fact]
	public void PixelCameraMapsAWorldUnitToAPixel()
	{
		Screen.width = 480;
		Screen.height = 320;
		Camera camera = new GameObject("UI").AddComponent<Camera>();
		camera.gameObject.AddComponent<SpriteCamera>();
		Frames(1);
		// World x and y map straight to pixels whatever z is.
		Vector3 screen = camera.WorldToScreenPoint(new Vector3(30, 40, 5));
		Assert.Equal(30f, screen.x, 3);
		Assert.Equal(40f, screen.y, 3);
		screen = camera.WorldToScreenPoint(new Vector3(480, 320, 0));
		Assert.Equal(480f, screen.x, 3);
		Assert.Equal(320f, screen.y, 3);

		Application.platform = RuntimePlatform.WindowsPlayer;
		camera.GetComponent<SpriteCamera>().UpdateProjection(480, 320);
		// On WindowsPlayer, recomputing the projection shifts the mapping by half a pixel.
		Assert.Equal(29.5f, camera.WorldToScreenPoint(new Vector3(30, 40, 0)).x, 3);
	}
}
