// Stand-in for the engine's object model (UnityEngine): objects with the engine's null semantics,
// game objects, components, behaviours and transforms. Host.cs runs their callbacks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string _name = string.Empty;
		internal bool destroyed;
		internal bool pendingDestroy;

		public virtual string name { get { return _name; } set { _name = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		internal Object Copy() { Object o = (Object)MemberwiseClone(); o.destroyed = o.pendingDestroy = false; return o; }

		// Clones the object's GameObject, places it, then activates it as the original is; for a
		// component, returns the clone's component.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject go = original as GameObject;
			Component c = original as Component;
			// A null original fails here with NullReferenceException at c.gameObject, as does any
			// object that is neither a GameObject nor a Component; Unity throws ArgumentException
			// for a null original.
			GameObject source = go ?? c.gameObject;
			GameObject clone = source.CloneHierarchy(null);
			clone.name = source.name + "(Clone)";
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			clone.ActivateAs(source);
			return go != null ? (Object)clone : clone.components[source.components.IndexOf(c)];
		}

		/// <summary>Carried out at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if(obj == null)
				return;
			obj.pendingDestroy = true;
			Host.destroyQueue.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			go.keepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>Active objects only; the array's element type is the type asked for.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach(GameObject go in Host.objects)
			{
				if(!go.active || go.pendingDestroy)
					continue;
				if(type.IsInstanceOfType(go))
					found.Add(go);
				foreach(Component c in go.components)
					if(type.IsInstanceOfType(c) && !c.pendingDestroy)
						found.Add(c);
			}
			Array result = Array.CreateInstance(type, found.Count);
			for(int i = 0; i < found.Count; i++)
				result.SetValue(found[i], i);
			return (Object[])result;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		bool _active;

		/// <summary>
		/// Any string is accepted in this stub; Unity throws when a tag is set that is not defined
		/// in the project.
		/// </summary>
		public string tag = "Untagged";

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool active)
		{
			this.name = name;
			_active = active;
			Transform t = new Transform();
			t._go = this;
			components.Add(t);
			Host.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }

		/// <summary>The object's own flag: deactivating a parent leaves its children as they are.</summary>
		public bool active
		{
			get { return _active; }
			set
			{
				if(_active == value)
					return;
				_active = value;
				if(value)
					Host.Activate(this);
				else
					Host.Deactivate(this);
			}
		}

		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach(Transform child in transform)
				child.gameObject.SetActiveRecursively(state);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className) { return AddComponent(Host.FindType(className)); }

		public Component AddComponent(Type type)
		{
			foreach(RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if(GetComponent(req.type) == null)
					AddComponent(req.type);
			Component c = (Component)Activator.CreateInstance(type, true);
			c._go = this;
			components.Add(c);
			if(_active && c is MonoBehaviour)
				Host.Wake((MonoBehaviour)c);
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.Find(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public Component GetComponent(string type) { return components.Find(c => (c.GetType().Name == type || c.GetType().FullName == type) && !c.destroyed); }

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>This object and its descendants, active ones only.</summary>
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			CollectInChildren(found);
			return found.ToArray();
		}

		void CollectInChildren<T>(List<T> found) where T : Component
		{
			if(!_active)
				return;
			foreach(Component c in components)
				if(c is T && !c.destroyed)
					found.Add((T)c);
			foreach(Transform child in transform)
				child.gameObject.CollectInChildren(found);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		/// <summary>
		/// Calls the method of that name, public or not, taking no parameter or one, on every
		/// MonoBehaviour of this object, enabled or not; one that returns IEnumerator runs as a coroutine.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach(Component c in components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if(mb == null || mb.destroyed)
					continue;
				MethodInfo m = Host.FindMethod(mb.GetType(), methodName, value);
				if(m == null)
					continue;
				received = true;
				object result = Host.Invoke(m, mb, value);
				if(result is IEnumerator)
					mb.StartCoroutine((IEnumerator)result);
			}
			if(!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			// Only the object's own name is compared, so a name with '/' never matches here; Unity
			// treats such a name as a path through the hierarchy.
			return Host.objects.Find(go => go.active && !go.pendingDestroy && go.name == name);
		}

		internal GameObject CloneHierarchy(Transform parent)
		{
			GameObject clone = new GameObject(name, false);
			clone.tag = tag;
			Transform t = clone.transform;
			t.SetParentRaw(parent);
			t.localPosition = transform.localPosition;
			t.localRotation = transform.localRotation;
			t.localScale = transform.localScale;
			for(int i = 1; i < components.Count; i++)
			{
				Component c = (Component)components[i].Copy();
				c._go = clone;
				Behaviour b = c as Behaviour;
				if(b != null)
					b.awakened = b.started = false;
				clone.components.Add(c);
			}
			foreach(Transform child in transform)
				child.gameObject.CloneHierarchy(t);
			return clone;
		}

		internal void ActivateAs(GameObject source)
		{
			active = source.active;
			for(int i = 0; i < transform.childCount; i++)
				transform.GetChild(i).gameObject.ActivateAs(source.transform.GetChild(i).gameObject);
		}
	}

	public class Component : Object
	{
		internal GameObject _go;

		public GameObject gameObject { get { return _go; } }
		public Transform transform { get { return _go.transform; } }
		public override string name { get { return _go.name; } set { _go.name = value; } }
		public string tag { get { return _go.tag; } set { _go.tag = value; } }
		public bool active { get { return _go.active; } set { _go.active = value; } }

		public Renderer renderer { get { return _go.renderer; } }
		public Camera camera { get { return _go.camera; } }
		public AudioSource audio { get { return _go.audio; } }
		public Animation animation { get { return _go.animation; } }
		internal GUITexture guiTexture { get { return _go.guiTexture; } }

		public T GetComponent<T>() where T : Component { return _go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return _go.GetComponent(type); }
		public Component GetComponent(string type) { return _go.GetComponent(type); }
		public T GetComponentInChildren<T>() where T : Component { return _go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return _go.GetComponentsInChildren<T>(); }

		public void SendMessage(string methodName) { _go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { _go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { _go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { _go.SendMessage(methodName, value, options); }

		// Work the engine does for this component each frame (animation, audio).
		internal virtual void EngineUpdate() { }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		internal bool awakened, started;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if(_enabled == value)
					return;
				_enabled = value;
				if(awakened && _go.active)
					Host.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			return StartCoroutine((IEnumerator)Host.Invoke(Host.FindMethod(GetType(), methodName, value), this, value));
		}
	}

	public class ScriptableObject : Object { }

	public class Transform : Component, IEnumerable
	{
		Vector3 _localPosition;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;
		Transform _parent;
		readonly List<Transform> _children = new List<Transform>();

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value.Normalized(); } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

		/// <summary>Setting it keeps the world position and rotation.</summary>
		public Transform parent
		{
			get { return _parent; }
			set
			{
				// Only world position and rotation are kept in this stub; local scale stays as it
				// was. A child of a parent scaled by 2, moved to the root, halves in world size
				// here, whereas Unity changes its local scale to keep the world scale.
				Vector3 p = position;
				Quaternion r = rotation;
				SetParentRaw(value);
				position = p;
				rotation = r;
			}
		}

		internal void SetParentRaw(Transform p)
		{
			if(!ReferenceEquals(_parent, null))
				_parent._children.Remove(this);
			_parent = p;
			if(!ReferenceEquals(p, null))
				p._children.Add(this);
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
				return _parent == null ? m : _parent.localToWorldMatrix * m;
			}
		}
		internal Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.localToWorldMatrix.MultiplyPoint3x4(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
		public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		/// <summary>True for this transform itself too.</summary>
		public bool IsChildOf(Transform parent)
		{
			for(Transform t = this; t != null; t = t._parent)
				if(t == parent)
					return true;
			return false;
		}

		public int childCount { get { return _children.Count; } }
		public Transform GetChild(int index) { return _children[index]; }
		public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal float resumeAt;
		internal int frame;
		internal bool done;
	}

	public sealed class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	public sealed class ExecuteInEditMode : Attribute { }
	public sealed class SerializeField : Attribute { }
	public sealed class HideInInspector : Attribute { }
}
