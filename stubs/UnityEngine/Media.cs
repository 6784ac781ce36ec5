// Stand-in for the engine's animation, audio and particles (UnityEngine): states and clips are
// timed frame by frame; nothing is heard or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode = WrapMode.Default;
	}

	public class AnimationState
	{
		internal string name;
		internal AnimationClip clip;
		public WrapMode wrapMode;
		internal float time;
		internal float length { get { return clip.length; } }
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		AnimationState playing;

		public AnimationState this[string name] { get { AnimationState s; return states.TryGetValue(name, out s) ? s : null; } }

		public bool isPlaying { get { return playing != null; } }
		public bool IsPlaying(string name) { return playing != null && playing.name == name; }

		public void AddClip(AnimationClip clip, string newName)
		{
			states[newName] = new AnimationState { name = newName, clip = clip, wrapMode = clip.wrapMode };
		}

		public bool Play(string name)
		{
			AnimationState s = this[name];
			if(s == null)
			{
				Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
				return false;
			}
			playing = s;
			s.time = 0f;
			return true;
		}

		/// <summary>Switches to the state at once; a state already playing goes on.</summary>
		public void CrossFade(string name, float fadeLength)
		{
			if(playing == null || playing.name != name)
				Play(name);
		}

		// A Once (or Default) state stops after its length; the others play on.
		internal override void EngineUpdate()
		{
			if(playing == null || !enabled)
				return;
			playing.time += Time.deltaTime;
			if((playing.wrapMode == WrapMode.Once || playing.wrapMode == WrapMode.Default) && playing.time >= playing.length)
			{
				playing.time = 0f;
				playing = null;
			}
		}
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1f;
		public float time;
		bool playing;

		public bool isPlaying { get { return playing; } }

		public void Play()
		{
			playing = clip != null;
			time = 0f;
		}

		public void Stop() { playing = false; }

		/// <summary>Plays over the source's clip without changing it.</summary>
		public void PlayOneShot(AudioClip oneShot)
		{
			Debug.Log("AudioSource on " + name + ": one shot " + (oneShot == null ? "(none)" : oneShot.name) + " at pitch " + pitch);
		}

		// Playback runs in real time at the source's pitch.
		internal override void EngineUpdate()
		{
			if(!playing)
				return;
			time += Time.unscaledDeltaTime * pitch;
			if(time >= clip.length)
			{
				playing = false;
				time = 0f;
			}
		}
	}

	public class ParticleEmitter : Component
	{
		public bool emit;
		public bool enabled = true;
	}
}
