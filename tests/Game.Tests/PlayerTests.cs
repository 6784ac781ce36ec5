/*
 * Tests Controller2D on a flat ground box, with the hero spawned 1.5 above it and driven through
 * the simulated Input axis and button. The player tests check landing at y 1, facing, single and
 * double jumps, respawn on death, a jump pressed just before landing, and disabled control.
 * TriggerTests checks that only the hero, not another collider, raises the trigger flag while
 * inside the zone.
 */
using UnityEngine;
using Xunit;

public class PlayerTests : SceneTest
{
	Controller2D player;

	public PlayerTests()
	{
		Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(200, 1, 4));
		player = Hero(new Vector3(0, 1.5f, 0));
	}

	Vector3 Position { get { return player.transform.position; } }

	[Fact]
	public void RunsTurnsLandsJumpsAndRespawns()
	{
		Frames(20);
		Assert.True(player.GetComponent<CharacterController>().isGrounded);
		Assert.Equal(1f, Position.y, 3);

		Input.SetAxis("Horizontal", 1f);
		Frames(30);
		Assert.True(Position.x > 3f);
		Assert.True(player.transform.forward.x > 0.9f);
		Input.SetAxis("Horizontal", -1f);
		Frames(30);
		Assert.True(player.transform.forward.x < -0.9f);
		Input.SetAxis("Horizontal", 0f);

		// A one-frame press starts a jump, and a second press 10 frames later gives a double jump
		// that lifts the player more than 0.5 above where it was. After 120 more frames it has
		// landed at y 1 again.
		Input.SetButton("Jump", true);
		Frames(1);
		Assert.True(player.jump.jumping);
		Input.SetButton("Jump", false);
		Frames(10);
		float beforeSecond = Position.y;
		Assert.False(player.jump.doubleJumping);
		Input.SetButton("Jump", true);
		Frames(1);
		Input.SetButton("Jump", false);
		Assert.True(player.jump.doubleJumping);
		Frames(5);
		Assert.True(Position.y > beforeSecond + 0.5f);
		Frames(120);
		Assert.False(player.jump.jumping);
		Assert.Equal(1f, Position.y, 3);

		// Death is expected to put the player back exactly at the spawn point (0, 1.5, 0).
		player.SendMessage("OnDeath", "Enemy");
		Assert.Equal(new Vector3(0, 1.5f, 0), Position);
	}

	[Fact]
	public void JumpPressedJustBeforeLandingStillJumps()
	{
		// After 3 frames the player is still falling. A press held now does not jump at once but
		// does within the next 8 frames, once the player is grounded.
		Frames(3);
		Assert.False(player.GetComponent<CharacterController>().isGrounded);
		Input.SetButton("Jump", true);
		Frames(1);
		Assert.False(player.jump.jumping);
		Frames(8);
		Assert.True(player.jump.jumping);
	}

	[Fact]
	public void NoControlMeansNoRunAndNoJump()
	{
		Frames(20);
		// With control off, held input must neither move the player nor make it jump.
		player.SendMessage("SetControllable", false);
		Input.SetAxis("Horizontal", 1f);
		Input.SetButton("Jump", true);
		Frames(20);
		Assert.Equal(0f, Position.x, 3);
		Assert.False(player.jump.jumping);
	}
}

public class TriggerTests : SceneTest
{
	[Fact]
	public void FlagIsSetWhilePlayerIsInside()
	{
		GameObject hero = new GameObject("HRO");
		hero.AddComponent<CharacterController>();
		hero.transform.position = new Vector3(-5, 1, 0);
		// A crate entering the zone must not set the flag; only the HRO object does, and leaving
		// clears it again.
		Trigger trigger = Box("Zone", new Vector3(0, 1, 0), new Vector3(2, 2, 2), true).gameObject.AddComponent<Trigger>();
		GameObject other = new GameObject("Crate");
		other.AddComponent<BoxCollider>();

		Frames(1);
		Assert.False(trigger.isPlayerInTrigger);
		other.transform.position = new Vector3(0, 1, 0);
		Frames(1);
		Assert.False(trigger.isPlayerInTrigger);
		hero.transform.position = new Vector3(0.5f, 1, 0);
		Frames(1);
		Assert.True(trigger.isPlayerInTrigger);
		hero.transform.position = new Vector3(5, 1, 0);
		Frames(1);
		Assert.False(trigger.isPlayerInTrigger);
	}
}
