// Stand-in for the engine's host (UnityEngine): the frame loop that calls the scripts, coroutines,
// time, input, levels, preferences, screen and log. Host is the small API through which a program
// or a test plays the host's part: it builds objects in code, feeds input and steps frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static bool levelPending;
		static int pendingLevel;
		static string pendingLevelName;

		/// <summary>The level names in build order, for Application.LoadLevel by name or index.</summary>
		public static List<string> levels = new List<string>();

		/// <summary>
		/// One frame: time, input, Start, FixedUpdate and the physics step, Update, coroutines,
		/// LateUpdate, OnGUI, end-of-frame waits, destroys and a requested level load.
		/// </summary>
		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.NextFrame();
			foreach(MonoBehaviour mb in Behaviours())
				if(!mb.started)
				{
					mb.started = true;
					object result = Call(mb, "Start");
					if(result is IEnumerator)
						mb.StartCoroutine((IEnumerator)result);
				}
			// FixedUpdate and the physics step run exactly once per frame here, whatever deltaTime
			// is, unlike Unity, which runs them on a fixed timestep, zero or several times in one
			// frame.
			CallAll("FixedUpdate");
			Physics.Step();
			CallAll("Update");
			foreach(GameObject go in objects.ToArray())
				if(go.active && !go.destroyed)
					foreach(Component c in go.components.ToArray())
						c.EngineUpdate();
			RunCoroutines(false);
			CallAll("LateUpdate");
			CallAll("OnGUI");
			RunCoroutines(true);
			foreach(Object o in destroyQueue.ToArray())
				DestroyNow(o);
			destroyQueue.Clear();
			if(levelPending)
				LoadPendingLevel();
		}

		public static void Step() { Step(1f / 60f); }

		/// <summary>Steps frames of deltaTime until that many seconds have passed.</summary>
		public static void Run(float seconds, float deltaTime)
		{
			int frames = Mathf.CeilToInt(seconds / deltaTime - 1e-4f);
			for(int i = 0; i < frames; i++)
				Step(deltaTime);
		}

		/// <summary>An empty scene: every object is gone, time and input start over.</summary>
		public static void Reset()
		{
			foreach(GameObject go in objects.ToArray())
				DestroyNow(go);
			objects.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			levelPending = false;
			levels.Clear();
			Application.loadedLevel = 0;
			Application.loadedLevelName = null;
			Time.Reset();
			Input.Reset();
			Physics.Reset();
		}

		internal static void LoadLevel(int index, string name)
		{
			levelPending = true;
			pendingLevel = index;
			pendingLevelName = name;
		}

		static void LoadPendingLevel()
		{
			levelPending = false;
			foreach(GameObject go in objects.ToArray())
				if(go.transform.parent == null && !go.keepOnLoad)
					DestroyNow(go);
			Application.loadedLevel = pendingLevelName != null ? levels.IndexOf(pendingLevelName) : pendingLevel;
			Application.loadedLevelName = pendingLevelName ?? (pendingLevel >= 0 && pendingLevel < levels.Count ? levels[pendingLevel] : null);
			foreach(GameObject go in objects.ToArray())
				go.SendMessage("OnLevelWasLoaded", Application.loadedLevel, SendMessageOptions.DontRequireReceiver);
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach(GameObject go in objects.ToArray())
				if(go.active && !go.pendingDestroy)
					foreach(Component c in go.components)
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if(mb != null && mb.enabled && mb.awakened && !mb.pendingDestroy)
							list.Add(mb);
					}
			return list;
		}

		static void CallAll(string callback)
		{
			foreach(MonoBehaviour mb in Behaviours())
				if(mb.started && mb.enabled && mb.gameObject.active && !mb.pendingDestroy && !mb.gameObject.pendingDestroy)
					Call(mb, callback);
		}

		internal static object Call(Behaviour b, string callback)
		{
			MethodInfo m = FindMethod(b.GetType(), callback, null);
			return m != null && m.GetParameters().Length == 0 ? Invoke(m, b, null) : null;
		}

		internal static void Wake(MonoBehaviour mb)
		{
			if(!mb.awakened)
			{
				mb.awakened = true;
				Call(mb, "Awake");
			}
			if(mb.enabled && mb.gameObject.active)
				Call(mb, "OnEnable");
		}

		internal static void Activate(GameObject go)
		{
			foreach(Component c in go.components.ToArray())
				if(c is MonoBehaviour && go.active)
					Wake((MonoBehaviour)c);
		}

		internal static void Deactivate(GameObject go)
		{
			foreach(Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if(mb != null && mb.awakened && mb.enabled)
					Call(mb, "OnDisable");
			}
			coroutines.RemoveAll(co => ReferenceEquals(co.owner._go, go));
		}

		internal static void DestroyNow(Object o)
		{
			if(o.destroyed)
				return;
			GameObject go = o as GameObject;
			if(go != null)
			{
				foreach(Transform child in go.transform)
					DestroyNow(child.gameObject);
				if(go.active)
					Deactivate(go);
				foreach(Component c in go.components)
					c.destroyed = true;
				go.transform.SetParentRaw(null);
				objects.Remove(go);
			}
			Component comp = o as Component;
			if(comp != null && !comp._go.destroyed)
			{
				MonoBehaviour mb = comp as MonoBehaviour;
				if(mb != null && mb.awakened && mb.enabled && mb.gameObject.active)
					Call(mb, "OnDisable");
				coroutines.RemoveAll(co => ReferenceEquals(co.owner, comp));
				comp._go.components.Remove(comp);
			}
			o.destroyed = true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			co.frame = Time.frameCount;
			if(!co.routine.MoveNext())
			{
				co.done = true;
				coroutines.Remove(co);
				return;
			}
			co.wait = co.routine.Current;
			WaitForSeconds w = co.wait as WaitForSeconds;
			if(w != null)
				co.resumeAt = Time.time + w.seconds;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach(Coroutine co in coroutines.ToArray())
			{
				if(co.done || !coroutines.Contains(co))
					continue;
				bool ready;
				if(co.wait is WaitForEndOfFrame)
					ready = endOfFrame;
				else if(endOfFrame || co.frame == Time.frameCount)
					ready = false;
				else if(co.wait is WaitForSeconds)
					ready = Time.time >= co.resumeAt;
				else if(co.wait is Coroutine)
					ready = ((Coroutine)co.wait).done;
				else
					ready = true;
				if(ready)
					Advance(co);
			}
		}

		/// <summary>
		/// The method of that name, public or not, on the type or a base type: one whose single
		/// parameter takes the value first, then one with no parameter, then any with one.
		/// </summary>
		internal static MethodInfo FindMethod(Type type, string name, object value)
		{
			string key = type.FullName + ":" + name + ":" + (value == null ? "" : value.GetType().FullName);
			MethodInfo found;
			if(methods.TryGetValue(key, out found))
				return found;
			MethodInfo none = null, one = null;
			for(Type t = type; t != null && found == null; t = t.BaseType)
				foreach(MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if(m.Name != name)
						continue;
					ParameterInfo[] p = m.GetParameters();
					if(p.Length == 1 && value != null && p[0].ParameterType.IsInstanceOfType(value))
					{
						found = m;
						break;
					}
					if(p.Length == 0 && none == null)
						none = m;
					if(p.Length == 1 && one == null)
						one = m;
				}
			found = found ?? none ?? one;
			methods[key] = found;
			return found;
		}

		internal static object Invoke(MethodInfo m, object target, object value)
		{
			ParameterInfo[] p = m.GetParameters();
			object[] args = null;
			if(p.Length == 1)
				args = new object[] { value ?? (p[0].ParameterType.IsValueType ? Activator.CreateInstance(p[0].ParameterType) : null) };
			return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		internal static Type FindType(string name)
		{
			foreach(Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				foreach(Type t in a.GetTypes())
					if(t.FullName == name || (t.Name == name && typeof(Component).IsAssignableFrom(t)))
						return t;
			return null;
		}
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float timeScale = 1f;
		internal static int frameCount { get; private set; }
		internal static float unscaledDeltaTime;

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			frameCount++;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	public enum TouchPhase { Began, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	/// <summary>Input as the host feeds it: Set* take effect at the next frame.</summary>
	public static class Input
	{
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly HashSet<string> held = new HashSet<string>();
		static HashSet<string> frameHeld = new HashSet<string>();
		static HashSet<string> lastHeld = new HashSet<string>();

		public static Vector3 mousePosition;
		/// <summary>
		/// No touch is ever reported, so touchCount is always 0, unlike Unity on a touch device.
		/// </summary>
		public static readonly Touch[] touches = new Touch[0];
		public static int touchCount { get { return touches.Length; } }

		internal static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
		public static float GetAxisRaw(string name) { return GetAxis(name); }
		public static bool GetButton(string name) { return frameHeld.Contains(name); }
		public static bool GetButtonDown(string name) { return frameHeld.Contains(name) && !lastHeld.Contains(name); }
		public static bool GetButtonUp(string name) { return !frameHeld.Contains(name) && lastHeld.Contains(name); }
		public static bool GetMouseButton(int button) { return GetButton("mouse " + button); }
		public static bool GetMouseButtonDown(int button) { return GetButtonDown("mouse " + button); }

		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetButton(string name, bool down) { if(down) held.Add(name); else held.Remove(name); }
		public static void SetMouseButton(int button, bool down) { SetButton("mouse " + button, down); }

		internal static void NextFrame()
		{
			lastHeld = frameHeld;
			frameHeld = new HashSet<string>(held);
		}

		internal static void Reset()
		{
			axes.Clear();
			held.Clear();
			frameHeld = new HashSet<string>();
			lastHeld = new HashSet<string>();
			mousePosition = Vector3.zero;
		}
	}

	public enum RuntimePlatform
	{
		WindowsPlayer, WindowsWebPlayer, WindowsEditor, XBOX360, LinuxPlayer
	}

	public static class Application
	{
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; }
		/// <summary>
		/// The platform is fixed to LinuxPlayer whatever machine runs this, unlike Unity, which
		/// reports the platform it actually runs on.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static int targetFrameRate = -1;

		/// <summary>PERSISTENT_DATA_PATH, or a folder under the machine's temporary folder.</summary>
		public static string persistentDataPath
		{
			get { return Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "game-data"); }
		}

		/// <summary>Carried out at the end of the frame.</summary>
		public static void LoadLevel(int index) { Host.LoadLevel(index, null); }
		public static void LoadLevel(string name) { Host.LoadLevel(-1, name); }
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size comes from SCREEN_WIDTH and SCREEN_HEIGHT, or 1024 by 768, and never
		/// follows a real window, unlike Unity, which reports the current screen.
		/// </summary>
		public static int width = Setting("SCREEN_WIDTH", 1024);
		public static int height = Setting("SCREEN_HEIGHT", 768);
		public static float sleepTimeout = -2f;

		static int Setting(string name, int fallback)
		{
			int v;
			return int.TryParse(Environment.GetEnvironmentVariable(name), out v) ? v : fallback;
		}
	}

	/// <summary>Kept in the file "playerprefs" under Application.persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs"); } }

		static Dictionary<string, object> Values()
		{
			if(values == null || loadedFrom != FilePath)
			{
				loadedFrom = FilePath;
				values = new Dictionary<string, object>();
				if(File.Exists(loadedFrom))
					foreach(string line in File.ReadAllLines(loadedFrom))
					{
						string[] p = line.Split('\t');
						if(p.Length == 3)
							values[Uri.UnescapeDataString(p[1])] = p[0] == "i" ? (object)int.Parse(p[2]) : Uri.UnescapeDataString(p[2]);
					}
			}
			return values;
		}

		/// <summary>
		/// Each set rewrites the whole file at once, unlike Unity, which keeps changes in memory
		/// until PlayerPrefs.Save or application quit.
		/// </summary>
		static void Set(string key, object value)
		{
			Values()[key] = value;
			List<string> lines = new List<string>();
			foreach(KeyValuePair<string, object> kv in values)
				lines.Add((kv.Value is int ? "i" : "s") + "\t" + Uri.EscapeDataString(kv.Key) + "\t" + (kv.Value is int ? kv.Value.ToString() : Uri.EscapeDataString((string)kv.Value)));
			Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
			File.WriteAllLines(loadedFrom, lines);
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return Values().TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return Values().TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
	}

	public static class Debug
	{
		public static bool isDebugBuild = true;
		/// <summary>
		/// Messages go to standard output, warnings and errors with a text prefix, rather than to
		/// Unity's console and player log.
		/// </summary>
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public static class Random
	{
		static System.Random generator = new System.Random();
		internal static float value { get { return (float)generator.NextDouble(); } }
		/// <summary>The upper bound is excluded.</summary>
		public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }
		/// <summary>
		/// value lies in [0, 1), so max itself is never returned here, unlike Unity's float Range,
		/// which can return max.
		/// </summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }
	}

	public static class GUI
	{
		/// <summary>Nothing is drawn; the text comes back unchanged.</summary>
		public static string TextField(Rect position, string text, int maxLength) { return text; }
	}

	/// <summary>Editor drawing: the calls are accepted and nothing is drawn.</summary>
	public static class Gizmos
	{
		public static Color color;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
