// Stand-in for the iTween tweening script: each call adds a tween to the object that runs over the
// following frames, waits its "delay", eases and sends its callbacks by SendMessage. Written from
// the calls the game makes; keys: time, delay, position, isLocal, ignoretimescale, easetype, from,
// to, x, y, z, amount, onstart, onupdate, oncomplete, oncompletetarget.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Each static call adds an iTween component to the target; the component waits out its delay,
/// reads its start values on the first frame after, moves them toward the target every Update, then
/// sends oncomplete and removes itself.
/// </summary>
public class iTween : MonoBehaviour
{
	enum Kind { Color, Fade, Move, Value, Punch }

	Kind kind;
	Hashtable args;
	float time, delay, elapsed;
	bool running;
	Color[] fromColors;
	Renderer[] renderers;
	Color toColor;
	Vector3 fromVector, toVector;
	float fromValue, toValue;

	static GameObject cameraFade;

	public static void ColorTo(GameObject target, Color color, float time)
	{
		Hashtable args = new Hashtable();
		args["color"] = color;
		args["time"] = time;
		Launch(target, Kind.Color, args);
	}

	/// <summary>Fades a full-screen black overlay's alpha to "amount".</summary>
	public static void CameraFadeTo(Hashtable args)
	{
		if(cameraFade == null)
		{
			cameraFade = new GameObject("iTween Camera Fade");
			cameraFade.transform.position = new Vector3(0.5f, 0.5f, 1000f);
			GUITexture overlay = cameraFade.AddComponent<GUITexture>();
			Texture2D black = new Texture2D(1, 1);
			black.SetPixel(0, 0, Color.black);
			black.Apply();
			overlay.texture = black;
			overlay.color = new Color(0.5f, 0.5f, 0.5f, 0f);
		}
		Launch(cameraFade, Kind.Fade, args);
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, Kind.Value, args); }

	/// <summary>Swings the scale out by x, y and z and back to where it was.</summary>
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, Kind.Punch, args); }

	static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
		tween.time = Number(args, "time", 1f);
		tween.delay = Number(args, "delay", 0f);
	}

	static float Number(Hashtable args, string key, float fallback)
	{
		return args.Contains(key) ? Convert.ToSingle(args[key]) : fallback;
	}

	void Update()
	{
		float dt = args.Contains("ignoretimescale") && (bool)args["ignoretimescale"] ? Time.unscaledDeltaTime : Time.deltaTime;
		if(delay > 0f)
		{
			delay -= dt;
			if(delay > 0f)
				return;
			dt = -delay;
		}
		if(!running)
		{
			running = true;
			Begin();
			Send("onstart", null);
		}
		elapsed += dt;
		float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		Apply(t);
		if(t >= 1f)
		{
			Send("oncomplete", null);
			Destroy(this);
		}
	}

	// Captures where the tween starts from, once its delay is over.
	void Begin()
	{
		switch(kind)
		{
		case Kind.Color:
			renderers = GetComponentsInChildren<Renderer>();
			fromColors = new Color[renderers.Length];
			for(int i = 0; i < renderers.Length; i++)
				fromColors[i] = renderers[i].material.color;
			toColor = (Color)args["color"];
			break;
		case Kind.Fade:
			fromValue = guiTexture.color.a;
			toValue = Number(args, "amount", 1f);
			break;
		case Kind.Move:
			bool local = args.Contains("isLocal") && (bool)args["isLocal"];
			fromVector = local ? transform.localPosition : transform.position;
			toVector = (Vector3)args["position"];
			break;
		case Kind.Value:
			fromValue = Number(args, "from", 0f);
			toValue = Number(args, "to", 0f);
			break;
		case Kind.Punch:
			fromVector = transform.localScale;
			toVector = new Vector3(Number(args, "x", 0f), Number(args, "y", 0f), Number(args, "z", 0f));
			break;
		}
	}

	void Apply(float t)
	{
		float e = Ease(t);
		switch(kind)
		{
		case Kind.Color:
			for(int i = 0; i < renderers.Length; i++)
				renderers[i].material.color = Color.Lerp(fromColors[i], toColor, e);
			break;
		case Kind.Fade:
			Color c = guiTexture.color;
			c.a = fromValue + (toValue - fromValue) * e;
			guiTexture.color = c;
			break;
		case Kind.Move:
			Vector3 p = fromVector + (toVector - fromVector) * e;
			if(args.Contains("isLocal") && (bool)args["isLocal"])
				transform.localPosition = p;
			else
				transform.position = p;
			break;
		case Kind.Value:
			Send("onupdate", fromValue + (toValue - fromValue) * e);
			break;
		case Kind.Punch:
			transform.localScale = fromVector + toVector * Mathf.Sin(t * Mathf.PI);
			break;
		}
	}

	float Ease(float t)
	{
		// Only "easeInOutSine" has its own curve here, and every other ease type moves at a steady
		// rate, whereas iTween offers many named ease curves.
		if(args.Contains("easetype") && (string)args["easetype"] == "easeInOutSine")
			return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
		return t;
	}

	void Send(string key, object value)
	{
		if(!args.Contains(key))
			return;
		GameObject target = args.Contains(key + "target") ? (GameObject)args[key + "target"] : gameObject;
		target.SendMessage((string)args[key], value, SendMessageOptions.DontRequireReceiver);
	}
}
