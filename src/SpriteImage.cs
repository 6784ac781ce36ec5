using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Quad that shows frames from a SpriteSet; per-frame geometry is cached in Setup so switching
/// frames only copies four vertices and UVs.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class SpriteImage : MonoBehaviour
{
	[System.Serializable]
	public class Frame
	{
		public string guid;
		public float time;
		public Vector3[] vertices;
		public Vector2[] uvs;
	}
	public enum LoopMode
	{
		Repeat,
		Clamp
	}

	[System.Serializable]
	public class Animation
	{
		public string name = "My Animation";
		public float time = 0;
		public int currentFrame = 0;
		public List<Frame> frames = new List<Frame>();
		/// <summary>
		/// Frames per second; time counts in frames, so speed 10 after 0.35 s gives frame 3.
		/// </summary>
		public float speed = 10;
		public LoopMode loopMode = LoopMode.Repeat;

		public void Reset()
		{
			time = 0;
			currentFrame = 0;
		}
	}

	[SerializeField]
	SpriteSet _spriteSet;

	[SerializeField]
	Vector3[] _vertices;
	[SerializeField]
	Vector2[] _uvs;
	[SerializeField]
	Mesh _mesh;

	/// <summary>
	/// Seconds left before the animation moves again; counts down in Update.
	/// </summary>
	public float paused = 0;

	public List<Animation> animations = new List<Animation>();
	[SerializeField]
	int _currentAnimation = 0;

	public SpriteSet spriteSet { get { return _spriteSet; } set {
		if(value != null && value != _spriteSet)
		{
				_spriteSet = value;
				renderer.sharedMaterial = _spriteSet.translucentMaterial;
		}
	} }

	/// <summary>
	/// Switching restarts the new animation at frame 0 and shows that frame; values out of range are ignored.
	/// </summary>
	public int currentAnimation
	{
		get { return _currentAnimation; }
		set {
			int nextAnimation = value;
			if(nextAnimation != _currentAnimation && nextAnimation >= 0 && nextAnimation < animations.Count)
			{
				_currentAnimation = nextAnimation;
				animations[_currentAnimation].Reset();
				UpdateMesh();
			}
		}
	}

	public string currentAnimationByName
	{
		get
		{
			if(_currentAnimation < 0 || _currentAnimation >= animations.Count)
				return null;

			return animations[_currentAnimation].name;
		}

		// An unknown name keeps the current animation; with duplicate names the first one wins.
		set
		{
			if(_currentAnimation >= 0 && _currentAnimation < animations.Count)
			{
				if(animations[_currentAnimation].name == value)
					return;
			}

			for(int i=0; i<animations.Count; i++)
			{
				if(animations[i].name == value)
				{
					currentAnimation = i;
					break;
				}
			}
		}
	}

	protected void Awake()
	{
		bool foundNonStaticAnim = false;
		for(int i = 0; i < animations.Count; i++)
		{
			if(animations[i].frames.Count > 1)
				foundNonStaticAnim = true;
		}
		// If no animation has more than one frame, Update is disabled since nothing ever changes.
		if(foundNonStaticAnim == false)
			enabled = false;

		Setup();
	}
	
	// Call this after adding and editing sprites to get updated frames
	[SpriteSetUpdateCallback]
	public void Setup()
	{
		Setup(false);
	}

	public void Setup(bool __clearMesh)
	{
		// Cannot reference any mesh used by another instance of a sprite image.
		
		SpriteImage[] all = FindObjectsOfType(typeof(SpriteImage)) as SpriteImage[];
		for(int i=0; i<all.Length; i++)
		{
			if(all[i] == this)
				continue;
			
			MeshFilter filter = all[i].GetComponent<MeshFilter>();
			if(filter != null && filter.sharedMesh == _mesh)
			{
				_mesh = null;
				break;
			}
		}
		
		// / Cannot reference any mesh used by another instance of a sprite image.

		if(_mesh == null || __clearMesh)
		{
			if(_mesh != null)
				_mesh.Clear();
			else
				_mesh = new Mesh();

			// Create the vertex and UV arrays with their initial positions
			_vertices = new Vector3[4];
			_uvs = new Vector2[4];
			_vertices[0] = new Vector3(0.0f, 0.0f, 0.0f);
			_vertices[1] = new Vector3(0.0f, 0.0f, 0.0f);
			_vertices[2] = new Vector3(0.0f, 0.0f, 0.0f);
			_vertices[3] = new Vector3(0.0f, 0.0f, 0.0f);
			// Use a (0..1) space UV
			_uvs[0] = new Vector2(0.0f, 0.0f);
			_uvs[1] = new Vector2(0.0f, 1.0f);
			_uvs[2] = new Vector2(1.0f, 1.0f);
			_uvs[3] = new Vector2(1.0f, 0.0f);
			
			// Triangle indices
			int[] tri = new int[6];	// 2 triangles
			tri[0] = 0;	// first triangle
			tri[1] = 1;
			tri[2] = 2;
			tri[3] = 2;	// second triangle
			tri[4] = 3;
			tri[5] = 0;
			
			// Assign the initialized values to the mesh
			_mesh.vertices = _vertices;
			_mesh.uv = _uvs;
			_mesh.triangles = tri;
		}

		if (animations != null)
		{
			for (int a = 0; a < animations.Count; a++)
			{
				Animation animation = animations[a];

				// Set up the fields for each frame
				for (int f = 0; f < animation.frames.Count; f++)
				{
					Frame frame = animation.frames[f];

					SpriteSet.Sprite spriteInfo = spriteSet.FindByGUID(frame.guid);

					// Frames with a bad GUID keep zeroed arrays, so they draw as a collapsed quad
					// instead of throwing.
					frame.vertices = new Vector3[4];
					frame.uvs = new Vector2[4];

					if (spriteInfo == null)
					{
						Debug.Log("Please assign valid GUID for frame " + f + " in animation " + a + ": " + frame.guid);
					}
					else
					{
						float left = spriteInfo.padding.x;
						float right = left + spriteInfo.pixelSize.x;
						float bottom = spriteInfo.padding.y;
						float top = bottom + spriteInfo.pixelSize.y;

						// Create the new vertex positions based on the sprite
						frame.vertices[0] = new Vector3(left, bottom, 0.0f);
						frame.vertices[1] = new Vector3(left, top, 0.0f);
						frame.vertices[2] = new Vector3(right, top, 0.0f);
						frame.vertices[3] = new Vector3(right, bottom, 0.0f);

						// Get the UV Rect from the sprite
						Rect r = spriteInfo.source;
						frame.uvs[0] = new Vector2(r.xMin, r.yMin);
						frame.uvs[1] = new Vector2(r.xMin, r.yMax);
						frame.uvs[2] = new Vector2(r.xMax, r.yMax);
						frame.uvs[3] = new Vector2(r.xMax, r.yMin);
					}
				}
			}

			if (_currentAnimation < 0 || _currentAnimation >= animations.Count)
			{
				_currentAnimation = 0;
			}
		}

		UpdateMesh();

		// Update this objects MeshFilter
		GetComponent<MeshFilter>().sharedMesh = _mesh;
	}
	
	void UpdateMesh()
	{
		// Update the mesh with the current frame

		if (animations == null || _currentAnimation < 0 || _currentAnimation >= animations.Count)
		{
			return;
		}

		Animation animation = animations[_currentAnimation];

		if(animation.frames.Count <= 0)
		{
			return;
		}

		// Modulo gives Repeat looping; currentFrame keeps growing without limit, e.g. frame 13 of
		// 5 shows index 3.
		Frame frame = animation.frames[animation.currentFrame % animation.frames.Count];
		
		for (int i = 0; i < 4; ++i)
		{
			_vertices[i] = frame.vertices[i];
			_uvs[i] = frame.uvs[i];
		}

		_mesh.vertices = _vertices;
		_mesh.uv = _uvs;
		_mesh.RecalculateBounds();
	}
	
	protected void Update()
	{
		// Update the current time in the animation
		// Find the frame to display this frame

		float dt = Time.deltaTime;
		if(paused > 0.0f)
		{
			paused -= Time.deltaTime;
			if(paused <= 0.0f)
			{
				// Only the overshoot past the pause counts, so the timing does not drift.
				dt = -paused;
			}
			else
			{
				return;
			}
		}

		if (_currentAnimation < 0 || _currentAnimation >= animations.Count)
		{
			return;
		}

		Animation animation = animations[_currentAnimation];

		animation.time += dt * animation.speed;
		
		int oldFrame = animation.currentFrame;
		animation.currentFrame = Mathf.FloorToInt(animation.time);
		
		switch (animation.loopMode)
		{
		case LoopMode.Repeat:
			{
				break;
			}
			
		case LoopMode.Clamp:
			{
				// Clamp holds the last frame while time keeps growing; a later switch to Repeat
				// jumps forward.
				animation.currentFrame = Mathf.Min(animation.currentFrame, animation.frames.Count - 1);
				break;
			}
		}
		
		if (oldFrame != animation.currentFrame)
		{
			UpdateMesh();
		}
	}

	public void SetFrame(int __frame)
	{
		SetFrame(__frame, true);
	}

	public void SetFrame(int __frame, bool __wrap)
	{
		if(_currentAnimation >= 0 && _currentAnimation < animations.Count)
		{
			var animation = animations[_currentAnimation];

			// SetFrame does not change animation.time, so the next Update overwrites this frame
			// unless the sprite is disabled or paused.
			int frame = __wrap ? __frame % animation.frames.Count : Mathf.Min(__frame, animation.frames.Count - 1);

			if(animation.currentFrame != frame)
			{
				animation.currentFrame = frame;

				UpdateMesh();
			}
		}
	}
}
