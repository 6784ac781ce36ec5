/*
 * Covers several small services and components. It checks the EventDispatcher singleton and its
 * rules for changing handlers during a dispatch, and the SimpleSerializer text format and how it
 * recovers from malformed input. It also checks a two-level IK chain with a dummy following a
 * bone, a one-shot particle burst, a pendulum swing, simple movers, click forwarding and music
 * track switching. The Console helper swaps Console.Out for a StringWriter around an action, so
 * tests can assert on messages written there. MouseCounter counts the OnMouseDown calls it
 * receives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class MouseCounter : MonoBehaviour
{
	public int clicks;
	void OnMouseDown() { clicks++; }
}

public class MiscTests : SceneTest
{
	/// <summary>
	/// The real writer is restored in finally so a throwing action cannot leave later output
	/// captured, and the text is read only after that.
	/// </summary>
	static string Console(Action action)
	{
		TextWriter original = System.Console.Out;
		StringWriter captured = new StringWriter();
		System.Console.SetOut(captured);
		try { action(); }
		finally { System.Console.SetOut(original); }
		return captured.ToString();
	}

	[Fact]
	public void EventsReachTheHandlersOfTheirIndexOnly()
	{
		EventDispatcher dispatcher = EventDispatcher.Instance;
		Assert.Same(dispatcher, EventDispatcher.Instance);

		List<string> got = new List<string>();
		EventDispatcher.EventHandler first = (ei, p) => got.Add("first " + (int)ei + " " + p);
		EventDispatcher.EventHandler second = (ei, p) => got.Add("second " + (int)ei + " " + p);
		EventDispatcher.EventHandler other = (ei, p) => got.Add("other");
		// Two handlers on index 1 are expected to run in the order added, each receiving the index
		// and the parameter, while the handler on index 2 must not run.
		dispatcher.AddHandler((EventIndex)1, first);
		dispatcher.AddHandler((EventIndex)1, second);
		dispatcher.AddHandler((EventIndex)2, other);
		dispatcher.SendEvent((EventIndex)1, "x");
		Assert.Equal(new[] { "first 1 x", "second 1 x" }, got);

		got.Clear();
		dispatcher.RemoveHandler((EventIndex)1, first);
		// After first is removed only second remains, and an event for index 3, which has no
		// handlers, does nothing.
		dispatcher.SendEvent((EventIndex)1, 7);
		dispatcher.SendEvent((EventIndex)3, 7);
		Assert.Equal(new[] { "second 1 7" }, got);

		got.Clear();
		// The handler tries to add and remove during a dispatch. Both attempts are refused with a
		// console message and leave the index-1 list unchanged, as the later send shows.
		EventDispatcher.EventHandler meddler = (ei, p) =>
		{
			dispatcher.AddHandler((EventIndex)1, first);
			dispatcher.RemoveHandler((EventIndex)1, second);
		};
		dispatcher.AddHandler((EventIndex)4, meddler);
		string log = Console(() => dispatcher.SendEvent((EventIndex)4, null));
		Assert.Contains("Cannot add handler while dispatching messages", log);
		Assert.Contains("Cannot remove handler while dispatching messages", log);
		dispatcher.SendEvent((EventIndex)1, 0);
		Assert.Equal(new[] { "second 1 0" }, got);

		got.Clear();
		// In the nested case, index 5's first handler sends event 6, and the meddler after it must
		// still be refused once that inner send has returned.
		dispatcher.AddHandler((EventIndex)5, (ei, p) => dispatcher.SendEvent((EventIndex)6, null));
		dispatcher.AddHandler((EventIndex)5, meddler);
		log = Console(() => dispatcher.SendEvent((EventIndex)5, null));
		Assert.Contains("Cannot add handler while dispatching messages", log);
		// Once index 6 has a throwing handler, the exception must escape SendEvent, yet the
		// dispatcher must recover. Adding first afterwards succeeds, and it now runs after second.
		dispatcher.AddHandler((EventIndex)6, (ei, p) => { throw new InvalidOperationException(); });
		Assert.Throws<InvalidOperationException>(() => dispatcher.SendEvent((EventIndex)5, null));
		dispatcher.AddHandler((EventIndex)1, first);
		dispatcher.SendEvent((EventIndex)1, 2);
		Assert.Equal(new[] { "second 1 2", "first 1 2" }, got);
	}

	[Fact]
	public void SerializerRoundTripsIntsStringsAndArrays()
	{
		SimpleSerializer writer = new SimpleSerializer();
		// Names ignore case, so Score and then score share one entry that keeps its first spelling
		// and the last value, 6. A null string is written as empty.
		writer.Write("Score", 5);
		writer.Write("name", "bob");
		// The third argument breaks the array after every 3 items, giving "(\n1, 2, 3, \n4)".
		writer.Write("grid", new[] { 1, 2, 3, 4 }, 3);
		writer.Write("score", 6);
		writer.Write("nothing", (string)null);
		string text = writer.Serialize();
		Assert.Equal("int Score = 6;\nstring name = bob;\nint[] grid = (\n1, 2, 3, \n4);\nstring nothing = ;\n", text);

		SimpleSerializer reader = new SimpleSerializer();
		reader.Deserialize(text);
		// Reads ignore case as well.
		Assert.Equal(6, reader.ReadInt("SCORE", -1));
		Assert.Equal("bob", reader.ReadString("Name", null));
		Assert.Equal(new[] { 1, 2, 3, 4 }, reader.ReadArray("grid"));
		Assert.Equal("", reader.ReadString("nothing", null));
	}

	[Fact]
	public void SerializerFallsBackOnBadInput()
	{
		SimpleSerializer reader = new SimpleSerializer();
		// Each bad statement is handled separately. A missing type, a missing space before the
		// name and an unknown type are each logged. A bad int leaves the default, and a bad array
		// item reads as 0. A string queried as an int or an array, an empty array, and an array
		// queried as a string all fall back to the default or to empty.
		string log = Console(() => reader.Deserialize("garbage; lonely= 1; float f = 1; int n = abc; int[] a = (1, x, 3); string s = t; int[] k = ();"));
		Assert.Contains("Invalid variable declaration: garbage", log);
		Assert.Contains("Invalid type declaration: lonely= 1", log);
		Assert.Contains("Unable to resolve type: float", log);
		Assert.Equal(9, reader.ReadInt("n", 9));
		Assert.Equal(new[] { 1, 0, 3 }, reader.ReadArray("a"));
		Assert.Equal(-1, reader.ReadInt("s", -1));
		Assert.Empty(reader.ReadArray("s"));
		Assert.Empty(reader.ReadArray("k"));
		Assert.Equal("none", reader.ReadString("a", "none"));
	}

	[Fact]
	public void IkChainReachesItsTargetAndDrivesItsChildChain()
	{
		// The arm, forearm and hand are 2 units apart along x, with the finger 1 unit beyond. The
		// target at (1, 3, 0) is about 3.16 from the arm root, within the root chain's reach of 4.
		GameObject arm = new GameObject("Arm"), fore = new GameObject("Fore"), hand = new GameObject("Hand"), finger = new GameObject("Finger");
		fore.transform.parent = arm.transform;
		fore.transform.localPosition = new Vector3(2, 0, 0);
		hand.transform.parent = fore.transform;
		hand.transform.localPosition = new Vector3(2, 0, 0);
		finger.transform.parent = hand.transform;
		finger.transform.localPosition = new Vector3(1, 0, 0);
		GameObject target = new GameObject("Target"), fingerTarget = new GameObject("FingerTarget");
		target.transform.position = new Vector3(1, 3, 0);
		IKChain root = arm.AddComponent<IKChain>();
		root.target = target.transform;
		IKChain child = hand.AddComponent<IKChain>();
		// The hand chain gets its target only after the first frame, one unit below where the hand
		// then is. It is expected to be marked as a child, with the root chain ending at the hand,
		// so both targets are met at once.
		IKDummy dummy = new GameObject("Dummy").AddComponent<IKDummy>();
		dummy.target = finger.transform;
		Frames(1);
		fingerTarget.transform.position = hand.transform.position + new Vector3(0, -1, 0);
		child.target = fingerTarget.transform;
		Frames(2);

		Assert.True(child.isChild);
		Assert.Equal(new[] { arm.transform, fore.transform }, root.GetLinks());
		Assert.Same(hand.transform, root.GetEndEffector());
		Assert.True(Vector3.Distance(hand.transform.position, target.transform.position) < 0.05f);
		Assert.True(Vector3.Distance(finger.transform.position, hand.transform.position + new Vector3(0, -1, 0)) < 0.1f);
		// The dummy copies the finger's position one frame later.
		Frames(1);
		Assert.Equal(finger.transform.position, dummy.transform.position);
	}

	[Fact]
	public void BurstEmitsThenRestoresAndDeactivates()
	{
		GameObject go = Inactive("Burst", new Vector3(1, 2, 3));
		ParticleEmitter emitter = go.AddComponent<ParticleEmitter>();
		EmitOneShot burst = go.AddComponent<EmitOneShot>();
		// Set while inactive so the component wakes with these values. Emission starts on the
		// first frame, not on activation itself.
		burst.emitOnAwake = true;
		burst.deactivateAfterEmit = true;
		burst.particleEmitters = new[] { emitter };
		go.active = true;
		Assert.False(emitter.emit);
		Frames(1);
		Assert.True(emitter.emit);
		// Moving the object away checks that it is put back at (1, 2, 3) when emission stops,
		// between frames 11 and 15. Deactivation follows between frames 71 and 75.
		go.transform.position = Vector3.zero;
		Frames(10);
		Assert.True(emitter.emit);
		Frames(4);
		Assert.False(emitter.emit);
		Assert.Equal(new Vector3(1, 2, 3), go.transform.position);
		Frames(56);
		Assert.True(go.active);
		Frames(4);
		Assert.False(go.active);

		// With emitOnEnable, reactivating alone is expected to restart emission within one frame.
		burst.emitOnAwake = false;
		burst.emitOnEnable = true;
		go.active = true;
		Frames(1);
		Assert.True(emitter.emit);
	}

	[Fact]
	public void SwingTurnsByTheCosineAndSoundsEachHalfSwing()
	{
		GameObject head = new GameObject("Head");
		AudioSource audio = head.AddComponent<AudioSource>();
		Swing swing = new GameObject("Swing").AddComponent<Swing>();
		swing.segments = new[] { new GameObject("S1"), new GameObject("S2") };
		swing.plumb = new GameObject("Plumb");
		swing.head = head;
		swing.audioClip = new AudioClip { length = 10 };
		int plays = 0;
		// A play is counted when the source's time is within about one step of zero, which marks a
		// fresh start. 120 steps are expected to give 3 starts.
		for(int i = 0; i < 120; i++)
		{
			Host.Step();
			if(audio.isPlaying && audio.time <= Time.deltaTime * 1.3f)
				plays++;
		}
		// The segment angle is 15 times cos(5t), and the plumb turns the opposite way by twice
		// that.
		float rot = Mathf.Cos(Time.time * 5f);
		Assert.Equal(Quaternion.Euler(0, 0, rot * 15f), swing.segments[1].transform.localRotation);
		Assert.Equal(Quaternion.Euler(0, 0, -rot * 30f), swing.plumb.transform.localRotation);
		Assert.Equal(3, plays);
		Assert.InRange(audio.pitch, 0.8f, 1.2f);
		Assert.NotEqual(1f, audio.pitch);
	}

	[Fact]
	public void MoversMoveAtTheirSpeedAndSwing()
	{
		// Both movers keep their default fields. 150 steps of 0.02 s make 3 s, after which the
		// linear mover is at x 6 and the sine mover at sin(9) × 10, having come close to ±10. One
		// of them is expected to set the target frame rate to 60.
		LinearMove linear = new GameObject("Linear").AddComponent<LinearMove>();
		SineMove sine = new GameObject("Sine").AddComponent<SineMove>();
		float min = 0, max = 0;
		for(int i = 0; i < 150; i++)
		{
			Host.Step(0.02f);
			min = Mathf.Min(min, sine.transform.position.x);
			max = Mathf.Max(max, sine.transform.position.x);
		}
		Assert.Equal(6f, linear.transform.position.x, 3);
		Assert.Equal(60, Application.targetFrameRate);
		Assert.InRange(max, 9.9f, 10f);
		Assert.InRange(min, -10f, -9.9f);
		Assert.Equal(Mathf.Sin(3f * 3f) * 10f, sine.transform.position.x, 3);
	}

	[Fact]
	public void ClickIsPassedOnToEveryTarget()
	{
		MouseCounter a = new GameObject("A").AddComponent<MouseCounter>(), b = new GameObject("B").AddComponent<MouseCounter>();
		PassItOn pass = new GameObject("Button").AddComponent<PassItOn>();
		pass.TargetGameObjects = new[] { a.gameObject, b.gameObject };
		// A single OnMouseDown on the button must reach each target exactly once.
		pass.SendMessage("OnMouseDown");
		Assert.Equal(new[] { 1, 1 }, new[] { a.clicks, b.clicks });
	}

	[Fact]
	public void MusicSwitchesToTheCheckpointTrack()
	{
		// Both sources are started, but one frame after the manager appears the checkpoint source
		// is stopped. Play(EndLevelCheckpoint) then stops the other source and starts the
		// checkpoint one.
		AudioSource background = new GameObject("CAM").AddComponent<AudioSource>();
		AudioSource checkpoint = new GameObject("Music-EndCheckpoint").AddComponent<AudioSource>();
		background.clip = checkpoint.clip = new AudioClip { length = 60 };
		background.Play();
		checkpoint.Play();
		MusicManager music = new GameObject("Music").AddComponent<MusicManager>();
		Frames(1);
		Assert.False(checkpoint.isPlaying);
		music.Play(MusicManager.Tracks.EndLevelCheckpoint);
		Assert.False(background.isPlaying);
		Assert.True(checkpoint.isPlaying);
	}
}
