/*
 * Draws a button as a four-vertex quad whose corners and UVs come from a SpriteSet sprite, showing
 * the down sprite or the default sprite depending on the pressed flag. Start binds the handler
 * string through reflection to a public bool property setter or a parameterless method, builds the
 * mesh through Setup, and then finds a camera for hit testing. Each Update reads touches, or the
 * mouse when there are none, according to the button type. It then changes _down, refreshes the
 * quad through UpdateState and SetState, and fires the handlers through LaunchHandler, which also
 * records the static current button. The clickable rectangle computed in SetState is projected to
 * screen space at most once per frame.
 */
using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class SpriteButton : MonoBehaviour
{
	/// <summary>
	/// Toggle flips state on each press that begins inside; Repeat fires every frame while held
	/// inside and once on release; OneShot fires once on a release that ended with no active touch
	/// and no held mouse, so dragging outside cancels without firing.
	/// </summary>
	public enum ButtonType
	{
		Toggle,
		Repeat,
		OneShot
	}

	public struct ButtonState
	{
		public string name;
		public bool state;
	}

	/// <summary>
	/// Set in Start and used by IsInsideButton to project the clickable area to screen space.
	/// </summary>
	Camera __cam;
	[SerializeField]
	SpriteSet _spriteSet;
	/// <summary>
	/// Value of _frame when _screenBounds was last computed, so several touches tested in one frame
	/// share one projection.
	/// </summary>
	int _boundsFrame;
	int _frame;
	public string defaultGUID;
	public string downGUID;
	public ButtonType type;
	[SerializeField]
	Vector3[] _vertices;
	[SerializeField]
	Vector2[] _uvs;
	[SerializeField]
	Mesh _mesh;

	/// <summary>
	/// Three dot-separated parts name an instance member as GameObject.Script.member, and two name
	/// a static member as Script.member; any other count only logs a warning.
	/// </summary>
	public string handler = string.Empty;

	[SerializeField]
	bool _useSizeOverride = false;
	[SerializeField]
	float _sizeOverride = 1.0f;

	[SerializeField]
	bool _useClickableAreaOverride = false;
	/// <summary>
	/// Given in unscaled local units; the size override is applied to it afterwards in SetState.
	/// </summary>
	[SerializeField]
	Rect _clickableAreaOverride;

	/// <summary>
	/// Selects downGUID or defaultGUID and is the value passed to the property handler.
	/// </summary>
	bool _down = false;
	Rect _screenBounds;
	/// <summary>
	/// Clickable rectangle in local space, filled by SetState; it stays a 1x1 square at the origin
	/// until a sprite is applied.
	/// </summary>
	Vector2 _size = Vector2.one;
	Vector2 _offset = Vector2.zero;
	public delegate void BoolPropertyDelegate(bool _value);
	public delegate void FunctionDelegate();
	BoolPropertyDelegate _propertyHandler;
	FunctionDelegate _functionHandler;
	/// <summary>
	/// Assigned by LaunchHandler before any handler runs, so one handler shared by several buttons
	/// can tell which one fired.
	/// </summary>
	static SpriteButton _current = null;

	/// <summary>
	/// Static, so setting it false halts input on every SpriteButton at once while leaving states
	/// and sprites unchanged.
	/// </summary>
	public static bool allowInput = true;

	/// <summary>
	/// A null set or the set already assigned is ignored; otherwise the material is swapped, both
	/// GUIDs reset to the first sprite, and the mesh is rebuilt.
	/// </summary>
	public SpriteSet spriteSet { get { return _spriteSet; } set {
			if(value != null && value != _spriteSet)
			{
				_spriteSet = value;
				renderer.sharedMaterial = _spriteSet.translucentMaterial;
				defaultGUID = downGUID = _spriteSet.sprites[0].guid;
				// Pretend the size override changed so mesh updates.
				Setup();
			}
		} }

	public bool useSizeOverride { get { return _useSizeOverride; } set {
			if(value != _useSizeOverride)
			{
				_useSizeOverride = value;
				Setup();
			}
		} }

	/// <summary>
	/// Differences of 0.0001 or less are treated as no change, so no rebuild happens.
	/// </summary>
	public float sizeOverride { get { return _sizeOverride; } set {
			if(Mathf.Abs(value - _sizeOverride) > 0.0001f)
			{
				_sizeOverride = value;
				// Pretend the size override changed so mesh updates.
				Setup();
			}
		} }

	public bool useClickableAreaOverride { get { return _useClickableAreaOverride; } set {
			if(value != _useClickableAreaOverride)
			{
				_useClickableAreaOverride = value;
				Setup();
			}
		} }

	public Rect clickableAreaOverride { get { return _clickableAreaOverride; } set {
			if(Mathf.Abs(value.x - _clickableAreaOverride.x) > 0.0001f ||
			   Mathf.Abs(value.y - _clickableAreaOverride.y) > 0.0001f ||
			   Mathf.Abs(value.width - _clickableAreaOverride.width) > 0.0001f ||
			   Mathf.Abs(value.height - _clickableAreaOverride.height) > 0.0001f)
			{
				_clickableAreaOverride = value;
				Setup();
			}
		} }

	/// <summary>
	/// Stays set after the handler returns, until another button fires.
	/// </summary>
	public static SpriteButton current { get { return _current; } }

	/// <summary>
	/// Handlers are bound before Setup, so a bool property's value already read into _down chooses
	/// the sprite on the first build.
	/// </summary>
	protected void Start()
	{
		if(_spriteSet != null)
		{
			if(_spriteSet.FindByGUID(defaultGUID) == null)
				Debug.LogWarning("Invalid default button assigned to " + gameObject.name);
			if(_spriteSet.FindByGUID(downGUID) == null)
				Debug.LogWarning("Invalid down button assigned to " + gameObject.name);
		}

		// Handling delegates.

		if(string.IsNullOrEmpty(handler) == false)
		{
			// Empty entries are dropped, so "A..B" counts as two parts and is treated as a static
			// handler.
			string[] parts = handler.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
			if(parts.Length == 3)
			{
				// Instance property/method.
				string goName = parts[0].Trim();
				string scriptType = parts[1].Trim();
				string member = parts[2].Trim();

				SetupInstanceHandler(goName, scriptType, member);
			}
			else
			{
				if(parts.Length == 2)
				{
					// Static property/method.
					string scriptType = parts[0].Trim();
					string member = parts[1].Trim();

					SetupStaticHandler(scriptType, member);
				}
				else
				{
					Debug.LogWarning("Handler on " + gameObject.name + " has invalid format.");
				}
			}
		}
			                                                   
		// / Handling delegates.

		Setup();

		// First find a camera in the parent chain.

		Transform parent = transform.parent;
		// The nearest ancestor that has a Camera component wins.
		while(parent != null)
		{
			if(parent.camera != null)
			{
				__cam = parent.camera;
				break;
			}

			parent = parent.parent;
		}

		// Second, find camera in scene if nothing is found in the parent chain.

		if(__cam == null)
		{
			SpriteCamera spriteCamera = FindObjectOfType(typeof(SpriteCamera)) as SpriteCamera;
			if(spriteCamera != null)
			{
				__cam = spriteCamera.camera;
			}
		}
		
		// Finally, if not found and no parent, defualt to the main camera in the scene.
		
		if(__cam == null)
		{
			__cam = Camera.main;
		}
		
		// Disabling the component stops Update, so IsInsideButton never runs without a camera.
		if (__cam == null)
		{
		    Debug.LogWarning("No camera to calculate button stuff, disabling update for button " + gameObject.name);
		    enabled = false;
		} 
	}

	/// <summary>
	/// Searches public static members with the given name. A property is used only if it has a
	/// public setter taking one bool, and its getter, if present, seeds _down. A method is used
	/// only through its parameterless overload.
	/// </summary>
	void SetupStaticHandler(string __scriptType, string __member)
	{
		// Static method - find script.

		Type scriptType = Type.GetType(__scriptType);
		if(scriptType == null)
		{	
			Debug.LogWarning("Unable to find script " + __scriptType + " - cannot use handler");
			return;
		}

		MemberInfo[] memberInfo = scriptType.GetMember(__member, BindingFlags.Static | BindingFlags.Public);
		if(memberInfo.Length == 0)
		{
			Debug.LogWarning("Unable to find member " + __member + " on " + scriptType + " - cannot use handler.");
			return;
		}

		for(int i=0; i<memberInfo.Length; i++)
		{
			// Get property or method.

			MemberInfo member = memberInfo[i];
			if(member.MemberType == MemberTypes.Property)
			{
				// Handle property, find as a bool.

				PropertyInfo property = scriptType.GetProperty(__member);
				
				MethodInfo setMethod = property.GetSetMethod();
				if(setMethod == null)
					continue;	// Read-only, or no public setter.
				ParameterInfo[] parameters = setMethod.GetParameters();
				if(parameters.Length != 1)
					continue;	// Not a bool parameter.
				
				if(parameters[0].ParameterType != typeof(bool))
					continue;	// Not a bool parameter.
				
				// Create property setter.

				_propertyHandler = (BoolPropertyDelegate)Delegate.CreateDelegate(typeof(BoolPropertyDelegate), null, setMethod);

				MethodInfo get = property.GetGetMethod();
				if(get != null)
				{
					_down = (bool)get.Invoke(null, null);
				}
			}
			else
			{
				if(member.MemberType == MemberTypes.Method)
				{
					// Handle method.

					MethodInfo method = scriptType.GetMethod(__member, new Type[]{});
					if(method == null)
						continue;	// Only overloads that take parameters.
					_functionHandler = (FunctionDelegate)Delegate.CreateDelegate(typeof(FunctionDelegate), null, method);
				}
			}
		}

		if(_functionHandler == null && _propertyHandler == null)
			Debug.LogWarning("Could not find static method or property of type bool with name: " + __member);

		// Some value changed - run this state.
		
		if(_propertyHandler != null)
			_propertyHandler(_down);
	}

	/// <summary>
	/// Finds the GameObject by name and the component by type name, then applies the same property
	/// and method rules as the static case to the component's public members.
	/// </summary>
	void SetupInstanceHandler(string __goName, string __scriptType, string __member)
	{
		// Find game object.

		GameObject go = GameObject.Find(__goName);
		if(go == null)
		{	
			Debug.LogWarning("Unable to find GameObject: " + __goName + " - cannot use handler.");
			return;
		}

		// Instance method - find script.

		Component script = go.GetComponent(__scriptType);
		if(script == null)
		{	
			Debug.LogWarning("Unable to find script on " + __goName + ": " + __scriptType + " - cannot use handler");
			return;
		}

		MemberInfo[] memberInfo = script.GetType().GetMember(__member);
		if(memberInfo.Length == 0)
		{
			Debug.LogWarning("Unable to find member " + handler + " - cannot use handler.");
			return;
		}

		for(int i=0; i<memberInfo.Length; i++)
		{
			// Get property or method.

			MemberInfo member = memberInfo[i];
			if(member.MemberType == MemberTypes.Property)
			{
				// Handle property, find as a bool.

				PropertyInfo property = script.GetType().GetProperty(__member);
				
				MethodInfo setMethod = property.GetSetMethod();
				if(setMethod == null)
					continue;	// Read-only, or no public setter.
				ParameterInfo[] parameters = setMethod.GetParameters();
				if(parameters.Length != 1)
					continue;	// Not a bool parameter.
				
				if(parameters[0].ParameterType != typeof(bool))
					continue;	// Not a bool parameter.
				
				// Create property setter.

				_propertyHandler = (BoolPropertyDelegate)Delegate.CreateDelegate(typeof(BoolPropertyDelegate), setMethod.IsStatic ? null : script, setMethod);

				MethodInfo get = property.GetGetMethod();
				if(get != null)
				{
					_down = (bool)get.Invoke(script, null);
				}
			}
			else
			{
				if(member.MemberType == MemberTypes.Method)
				{
					// Handle method.

					MethodInfo method = script.GetType().GetMethod(__member, new Type[]{});
					if(method == null)
						continue;	// Only overloads that take parameters.
					_functionHandler = (FunctionDelegate)Delegate.CreateDelegate(typeof(FunctionDelegate), method.IsStatic ? null : script, method);
				}
			}
		}

		if(_functionHandler == null && _propertyHandler == null)
			Debug.LogWarning("Could not find instance method or property of type bool with name: " + __member);

		// Some value changed - run this state.

		if(_propertyHandler != null)
			_propertyHandler(_down);
	}

	// Call this after adding and editing sprites
	// You can also call it manually after you change the size
	[SpriteSetUpdateCallback]
	public void Setup()
	{
		// Cannot reference any mesh used by another instance of a sprite button.

		SpriteButton[] all = FindObjectsOfType(typeof(SpriteButton)) as SpriteButton[];
		// If another button's MeshFilter already shows this same mesh object, the reference is
		// dropped and a new mesh is built below, so editing one quad cannot reshape another.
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

		// / Cannot reference any mesh used by another instance of a sprite button.

		// Ensure mesh.

		if(_mesh == null)
		{
			// A 64x64 placeholder quad spanning the full texture, used until a sprite is applied.
			_mesh = new Mesh();

			// Create the vertex and UV arrays with their initial positions
			_vertices = new Vector3[4];
			_uvs = new Vector2[4];
			_vertices[0] = new Vector3(0.0f, 0.0f, 0.0f);
			_vertices[1] = new Vector3(0.0f, 64.0f, 0.0f);
			_vertices[2] = new Vector3(64.0f, 64.0f, 0.0f);
			_vertices[3] = new Vector3(64.0f, 0.0f, 0.0f);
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

		// / Ensure mesh.

		if( _spriteSet != null && !string.IsNullOrEmpty(defaultGUID) )
		{
			// The sprite is applied only when a set and a default GUID exist; otherwise the mesh
			// keeps its previous or placeholder geometry.
			UpdateState();
		}
		
		// Update this objects MeshFilter
		GetComponent<MeshFilter>().sharedMesh = _mesh;
	}

	void UpdateState()
	{
		if(_down)
			SetState(downGUID);
		else
			SetState(defaultGUID);
	}

	/// <summary>
	/// Example: padding (4,2) and pixelSize (32,16) give left 4, right 36, bottom 2, top 18; with a
	/// size override of 2 they become 8, 72, 4, 36.
	/// </summary>
	void SetState(string __guid)
	{
		if(spriteSet == null)
		{
			Debug.LogWarning("No SpriteSet on SpriteButton");
			return;
		}

		// Find sprite by GUID.

		SpriteSet.Sprite spriteInfo = spriteSet.FindByGUID(__guid);

		// An unknown GUID leaves the mesh and hit area unchanged and only logs a warning.
		if( spriteInfo != null && _mesh )
		{		
			float left = spriteInfo.padding.x;
			float right = left + spriteInfo.pixelSize.x;
			float bottom = spriteInfo.padding.y;
			float top = bottom + spriteInfo.pixelSize.y;

			if(_useSizeOverride)
			{
				left *= _sizeOverride;
				right *= _sizeOverride;
				bottom *= _sizeOverride;
				top *= _sizeOverride;
			}

			// Create the new vertex positions based on the sprite
			_vertices[0] = new Vector3(left, bottom, 0.0f);
			_vertices[1] = new Vector3(left, top, 0.0f);
			_vertices[2] = new Vector3(right, top, 0.0f);
			_vertices[3] = new Vector3(right, bottom, 0.0f);
			
			// Get the UV Rect from the sprite
			Rect r = spriteInfo.source;
			_uvs[0] = new Vector2(r.xMin, r.yMin);
			_uvs[1] = new Vector2(r.xMin, r.yMax);
			_uvs[2] = new Vector2(r.xMax, r.yMax);
			_uvs[3] = new Vector2(r.xMax, r.yMin);
			
			// Update the mesh with new vertices and UVs
			_mesh.vertices = _vertices;
			_mesh.uv = _uvs;
			// Bounds are recomputed so renderer culling uses the new extents.
			_mesh.RecalculateBounds();

			// Example: an override of (0,0,50,20) with a size override of 2 gives offset (0,0) and
			// size (100,40).
			if(_useClickableAreaOverride)
			{
				_offset.x = _clickableAreaOverride.x;
				_offset.y = _clickableAreaOverride.y;
				_size.x = _clickableAreaOverride.width;
				_size.y = _clickableAreaOverride.height;
			}
			else
			{
				_offset.x = spriteInfo.padding.x;
				_offset.y = spriteInfo.padding.y;
				_size.x = spriteInfo.pixelSize.x;
				_size.y = spriteInfo.pixelSize.y;
			}

			if(_useSizeOverride)
			{
				_offset.x *= _sizeOverride;
				_offset.y *= _sizeOverride;
				_size.x *= _sizeOverride;
				_size.y *= _sizeOverride;
			}
		}
		else
		{
			Debug.LogWarning("Invalid GUID: " + __guid);
		}
	}
	
	protected void Update()
	{
		// Counts Update calls and also keys the once-per-frame bounds cache in IsInsideButton.
		_frame++;

		// Skip the first frame so input is not handled before the button is in position.
		if(_frame < 2)
			return;

		if(allowInput == false)
			return;

		switch(type)
		{
			case ButtonType.Toggle:
			{
				HandleToggleButton();
				break;
			}

			case ButtonType.OneShot:
			{
				HandleOneShotButton();
				break;
			}

			case ButtonType.Repeat:
			{
				HandleRepeatButton();
				break;
			}

			// Reached only if type holds a value outside the three enum members.
			default:
			{
				Debug.LogWarning("Unhandled button type: " + type);
				break;
			}
		}
	}

	/// <summary>
	/// When any touch exists the mouse is ignored. Several touches beginning inside on one frame
	/// still toggle only once. The handler runs before UpdateState, so it already sees the new
	/// _down.
	/// </summary>
	void HandleToggleButton()
	{
		bool down = false;

		if(Input.touchCount > 0)
		{
			for(int i=0; i<Input.touchCount; i++)
			{
				Touch touch = Input.touches[i];
				if(touch.phase == TouchPhase.Began && IsInsideButton(touch.position))
				{
					down = true;
				}
			}
		}
		else
		{
			if(Input.GetMouseButtonDown(0) && IsInsideButton(Input.mousePosition))
			{
				down = true;
			}
		}
		
		if(down == false)
			return;
		
		_down = !_down;
		LaunchHandler();
		UpdateState();
	}

	/// <summary>
	/// Skips the input and allowInput checks but otherwise behaves like a toggle press.
	/// </summary>
	public void ForceToggle()
	{
		_down = !_down;
		LaunchHandler();
		UpdateState();
	}
	
	void HandleOneShotButton()
	{
		bool outside = false;
		bool inside = false;

		if(Input.touchCount > 0)
		{
			// While pressed, every touch still on screen votes inside or outside; while released,
			// only touches beginning this frame can press.
			if(_down)
			{
				for(int i=0; i<Input.touchCount; i++)
				{
					Touch touch = Input.touches[i];
					if( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled )
						continue;

					if(IsInsideButton(touch.position) == false)
						outside = true;
					else
						inside = true;
				}
			}
			else
			{
				for(int i=0; i<Input.touchCount; i++)
				{
					Touch touch = Input.touches[i];
					if(touch.phase != TouchPhase.Began)
						continue;

					if(IsInsideButton(touch.position))
						inside = true;
				}
			}
		}
		else
		{
			if(_down)
			{
				if( Input.GetMouseButton(0) )
				{
					if(IsInsideButton(Input.mousePosition))
						inside = true;
					else
						outside = true;
				}
			}
			else
			{
				if(Input.GetMouseButtonDown(0) && IsInsideButton(Input.mousePosition))
					inside = true;
			}
		}
		
		// State changes only on a press or when pressed with no active contact inside. The handler
		// fires only when neither inside nor outside was seen, which is a plain release.
		if(inside != _down)
		{
			if(_down == true && inside == false && outside == false)
				LaunchHandler();

			_down = inside;			
			UpdateState();
		}
	}
	
	/// <summary>
	/// Pressed while any active touch or the held mouse is inside. The transition branch fires too,
	/// so releasing gives one last call with _down false.
	/// </summary>
	void HandleRepeatButton()
	{
		bool down = false;
		if(Input.touchCount > 0)
		{
			for(int i=0; i<Input.touchCount; i++)
			{
				Touch touch = Input.touches[i];
				if( touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled && IsInsideButton(touch.position) )
					down = true;
			}
		}
		else
		{
			if(Input.GetMouseButton(0) && IsInsideButton(Input.mousePosition))
				down = true;
		}

		if(_down != down)
		{
			_down = down;
			UpdateState();
			LaunchHandler();
		}
		else
		{
			if(down)
				LaunchHandler();
		}
	}

	/// <summary>
	/// The function handler runs first, then the property handler with the current _down.
	/// </summary>
	void LaunchHandler()
	{
		// Cache current button.

		_current = this;

		// / Cache current button.

		if(_functionHandler != null)
		{
			_functionHandler();
		}

		if(_propertyHandler != null)
		{
			_propertyHandler(_down);
		}
	}

	/// <summary>
	/// Projects the four corners and takes their min and max, so rotation or mirroring still gives
	/// a valid rectangle. Example: corners at (100,50), (200,50), (100,90), (200,90) give x 100, y
	/// 50, width 100, height 40. Movement later in the same frame is not seen.
	/// </summary>
	bool IsInsideButton(Vector2 __coord)
	{
		if(_boundsFrame != _frame)
		{		
			Vector3 worldLB = transform.TransformPoint(_offset);
			Vector3 worldRB = transform.TransformPoint(_offset + Vector2.right * _size.x);
			Vector3 worldLT = transform.TransformPoint(_offset + Vector2.up * _size.y);
			Vector3 worldRT = transform.TransformPoint(_offset + _size);
			
			worldLB = __cam.WorldToScreenPoint(worldLB);
			worldRB = __cam.WorldToScreenPoint(worldRB);
			worldLT = __cam.WorldToScreenPoint(worldLT);
			worldRT = __cam.WorldToScreenPoint(worldRT);
			
			_screenBounds.x = Mathf.Min(worldLB.x, Mathf.Min(worldRB.x, Mathf.Min(worldLT.x, worldRT.x)));
			_screenBounds.y = Mathf.Min(worldLB.y, Mathf.Min(worldRB.y, Mathf.Min(worldLT.y, worldRT.y)));
			_screenBounds.width = Mathf.Max(worldLB.x, Mathf.Max(worldRB.x, Mathf.Max(worldLT.x, worldRT.x))) - _screenBounds.x;
			_screenBounds.height = Mathf.Max(worldLB.y, Mathf.Max(worldRB.y, Mathf.Max(worldLT.y, worldRT.y))) - _screenBounds.y;
			
			_boundsFrame = _frame;
		}

		if(_screenBounds.Contains(__coord))
			return true;
		
		return false;
	}

	/// <summary>
	/// Draws the clickable rectangle in world space, using the offset and size from the last
	/// SetState.
	/// </summary>
	protected void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		
		Vector3 worldLB = transform.TransformPoint(_offset);
		Vector3 worldRB = transform.TransformPoint(_offset + Vector2.right * _size.x);
		Vector3 worldLT = transform.TransformPoint(_offset + Vector2.up * _size.y);
		Vector3 worldRT = transform.TransformPoint(_offset + _size);
		
		Gizmos.DrawLine(worldLB, worldRB);
		Gizmos.DrawLine(worldLB, worldLT);
		Gizmos.DrawLine(worldLT, worldRT);
		Gizmos.DrawLine(worldRT, worldRB);
	}

	/// <summary>
	/// Replaces only the function handler; a bound property handler keeps firing alongside it.
	/// </summary>
	public void SetHandler(FunctionDelegate __functionHandler)
	{
		_functionHandler = __functionHandler;
	}

	/// <summary>
	/// Changes the sprite without running any handler.
	/// </summary>
	public bool down { get { return _down; } set {
		if(_down != value)
			{
				_down = value;
				UpdateState();
			}
		} }
}
