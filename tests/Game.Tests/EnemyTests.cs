/*
 * Drives EnemyController2D through its AI types on a long ground box. The hero is parked far to
 * the left so it stays out of sight unless a test moves it. The Enemy helper builds each enemy
 * inactive with four looping clips and an audio source, lets a callback set fields, and then
 * activates it so the controller wakes with those values. The tests step the host and sample x and
 * GetState each frame, asserting on turn points, waypoint order, state sequences, death records
 * and pause and reset.
 */
using System.Collections.Generic;
using ProtoTest;
using UnityEngine;
using Xunit;

public class EnemyTests : SceneTest
{
	GameObject hero;

	public EnemyTests()
	{
		Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(200, 1, 4));
		// At x -60 the hero is out of sight; the kill tests detect a touch by the hero being sent
		// back to this spawn.
		hero = Hero(new Vector3(-60, 1, 0)).gameObject;
	}

	/// <summary>
	/// setup runs while the object is inactive, so fields such as waypoints and movementType are in
	/// place before the component wakes. Every enemy starts facing right.
	/// </summary>
	internal static EnemyController2D Enemy(float x, EnemyController2D.AITypes type, System.Action<EnemyController2D> setup = null)
	{
		GameObject go = Inactive("Enemy", new Vector3(x, 1, 0));
		Animation animation = go.AddComponent<Animation>();
		foreach(string name in new[] { "walk", "run", "idle", "chaseAnticipation" })
			animation.AddClip(new AnimationClip { length = 0.5f, wrapMode = WrapMode.Loop }, name);
		go.AddComponent<AudioSource>();
		EnemyController2D enemy = go.AddComponent<EnemyController2D>();
		enemy.AIType = type;
		enemy.intitialLinearDirection = EnemyController2D.LinearDirections.right;
		if(setup != null)
			setup(enemy);
		go.active = true;
		return enemy;
	}

	static float X(EnemyController2D enemy) { return enemy.transform.position.x; }

	[Fact]
	public void WandererTurnsAtAnEdgeMarker()
	{
		EnemyController2D enemy = Enemy(0, EnemyController2D.AITypes.wander);
		// A trigger marker at x 3 on the right side. The enemy should turn before passing it, so
		// its peak x lies between 2 and 3.2, and it then walks back more than 1 unit.
		Box("Edge", new Vector3(3, 1, 0), new Vector3(0.2f, 2, 2), true).gameObject.AddComponent<EdgeMarker>().side = EdgeMarker.Sides.right;
		bool turned = false;
		float maxX = 0;
		for(int i = 0; i < 300; i++)
		{
			Host.Step();
			maxX = Mathf.Max(maxX, X(enemy));
			// changeDirectionWandering may last only a few frames, so it is caught by sampling
			// every step rather than by checking at the end.
			turned |= enemy.GetState() == EnemyController2D.States.changeDirectionWandering;
		}
		Assert.True(turned);
		Assert.InRange(maxX, 2f, 3.2f);
		Assert.Equal(EnemyController2D.States.wandering, enemy.GetState());
		Assert.True(X(enemy) < maxX - 1f);
	}

	[Fact]
	public void PatrollerWalksBetweenItsWaypoints()
	{
		GameObject a = new GameObject("A"), b = new GameObject("B");
		a.transform.position = new Vector3(-3, 1, 0);
		b.transform.position = new Vector3(3, 1, 0);
		EnemyController2D enemy = Enemy(0, EnemyController2D.AITypes.patrol, e => e.waypoints = new[] { a, b });
		GameObject only = new GameObject("Only");
		only.transform.position = new Vector3(40, 1, 0);
		// A patroller with a single waypoint at x 40 is expected to walk there from 37 and stay
		// exactly on it.
		EnemyController2D single = Enemy(37, EnemyController2D.AITypes.patrol, e => e.waypoints = new[] { only });
		List<int> ends = new List<int>();
		for(int i = 0; i < 1200; i++)
		{
			Host.Step();
			// Each frame is classed as near the left end (-1), near the right end (1) or between
			// (0). Only changes are recorded, so the list is the order of ends visited, and the
			// enemy must never leave -3.5 to 3.5.
			int end = X(enemy) < -2.8f ? -1 : (X(enemy) > 2.8f ? 1 : 0);
			if(end != 0 && (ends.Count == 0 || ends[ends.Count - 1] != end))
				ends.Add(end);
			Assert.InRange(X(enemy), -3.5f, 3.5f);
		}
		Assert.Equal(new[] { -1, 1, -1 }, ends.GetRange(0, 3));
		Assert.Equal(40f, X(single), 0);
	}

	[Fact]
	public void JumpersHopAlong()
	{
		EnemyController2D wanderer = Enemy(0, EnemyController2D.AITypes.wander, e => e.movementType = EnemyController2D.Movements.jump);
		GameObject a = new GameObject("A"), b = new GameObject("B");
		a.transform.position = new Vector3(57, 1, 0);
		b.transform.position = new Vector3(63, 1, 0);
		EnemyController2D patroller = Enemy(60, EnemyController2D.AITypes.patrol, e =>
		{
			e.movementType = EnemyController2D.Movements.jump;
			e.waypoints = new[] { a, b };
		});
		// top tracks the wanderer's highest y, and farthest tracks the patroller's largest x,
		// which is expected to pass the right waypoint at 63.
		float top = 0, farthest = 0;
		for(int i = 0; i < 240; i++)
		{
			Host.Step();
			top = Mathf.Max(top, wanderer.transform.position.y);
			farthest = Mathf.Max(farthest, X(patroller));
		}
		Assert.True(top > 3);
		Assert.True(X(wanderer) > 5);
		Assert.True(farthest > 63);
	}

	[Fact]
	public void GuardWalksBackToItsPost()
	{
		EnemyController2D enemy = Enemy(0, EnemyController2D.AITypes.guard);
		Frames(5);
		Assert.Equal(EnemyController2D.States.guarding, enemy.GetState());
		// With the guard moved 4 units off its post, asking for guarding is expected to give
		// returningToGuardPost instead, and within 600 frames the guard is back guarding at x 0.
		enemy.transform.position = new Vector3(4, 1, 0);
		enemy.SetState(EnemyController2D.States.guarding);
		Assert.Equal(EnemyController2D.States.returningToGuardPost, enemy.GetState());
		Frames(600);
		Assert.Equal(EnemyController2D.States.guarding, enemy.GetState());
		Assert.Equal(0f, X(enemy), 1);

		// The same return check for a jumping guard posted at x 40.
		EnemyController2D jumper = Enemy(40, EnemyController2D.AITypes.guard, e => e.movementType = EnemyController2D.Movements.jump);
		jumper.transform.position = new Vector3(44, 1, 0);
		jumper.SetState(EnemyController2D.States.guarding);
		Frames(600);
		Assert.Equal(EnemyController2D.States.guarding, jumper.GetState());
		Assert.Equal(40f, X(jumper), 1);
	}

	[Fact]
	public void GuardThatTurnsAtAWallInAChaseGoesBackToGuarding()
	{
		// A wall at x 3 stands between the guard at 0 and the hero at 8. Once the chase starts the
		// hero is moved away to 60. The guard is expected to change direction at some point and
		// end up guarding at x 0, without ever entering wandering.
		Box("Wall", new Vector3(3, 2, 0), new Vector3(1, 4, 4));
		hero.transform.position = new Vector3(8, 1, 0);
		EnemyController2D enemy = Enemy(0, EnemyController2D.AITypes.guard);
		List<EnemyController2D.States> seen = new List<EnemyController2D.States>();
		for(int i = 0; i < 600; i++)
		{
			Host.Step();
			if(enemy.GetState() == EnemyController2D.States.chasing)
				hero.transform.position = new Vector3(60, 1, 0);
			if(seen.Count == 0 || seen[seen.Count - 1] != enemy.GetState())
				seen.Add(enemy.GetState());
		}
		Assert.Contains(EnemyController2D.States.changeDirectionWandering, seen);
		Assert.DoesNotContain(EnemyController2D.States.wandering, seen);
		Assert.Equal(EnemyController2D.States.guarding, enemy.GetState());
		Assert.Equal(0f, X(enemy), 1);
	}

	[Fact]
	public void PlayerInSightLeadsThroughAnticipationToAChaseAndATouchKills()
	{
		hero.transform.position = new Vector3(10, 1, 0);
		EnemyController2D enemy = Enemy(0, EnemyController2D.AITypes.wander);
		List<EnemyController2D.States> seen = new List<EnemyController2D.States>();
		// The loop ends once the hero is sent back to the -60 spawn, and states are recorded only
		// before that, so the list is exactly the lead-up to the kill.
		for(int i = 0; i < 600 && hero.transform.position.x > 0; i++)
		{
			Host.Step();
			if(hero.transform.position.x > 0 && (seen.Count == 0 || seen[seen.Count - 1] != enemy.GetState()))
				seen.Add(enemy.GetState());
		}
		Assert.Equal(new[] { EnemyController2D.States.wandering, EnemyController2D.States.anticipatingChase, EnemyController2D.States.chasing }, seen);
		Assert.Equal(-60f, hero.transform.position.x, 1);
	}

	[Fact]
	public void ADeathVolumeChildKillsOnTouch()
	{
		// The trigger child sits 4 units ahead of the guard. The first check only confirms nothing
		// moved the distant hero. Placing the hero at 4.5, inside the volume, must then send it
		// back to -60 within one frame.
		EnemyController2D enemy = Enemy(0, EnemyController2D.AITypes.guard, e =>
		{
			GameObject volume = new GameObject("DeathVolume");
			volume.transform.parent = e.transform;
			volume.transform.localPosition = new Vector3(4, 0, 0);
			volume.AddComponent<BoxCollider>().isTrigger = true;
			volume.AddComponent<DeathVolumeAI>();
		});
		Frames(2);
		Assert.Equal(-60f, hero.transform.position.x, 1);
		hero.transform.position = new Vector3(4.5f, 1, 0);
		Frames(1);
		Assert.Equal(-60f, hero.transform.position.x, 1);
	}

	[Fact]
	public void DeathIsRecordedAndTheEnemyRemoved()
	{
		// The level is begun first so that the recorded deaths carry LevelId 31.
		GameDataManager.Instance.OnLevelBegun(31);
		EnemyController2D plain = Enemy(0, EnemyController2D.AITypes.guard);
		GameObject effect = new GameObject("Burst");
		ParticleEmitter burst = effect.AddComponent<ParticleEmitter>();
		EnemyController2D withEffect = Enemy(20, EnemyController2D.AITypes.guard, e => e.deathEffect = burst);
		Frames(1);

		// The cause travels as the message argument, and the last two records are read in order.
		plain.SendMessage("OnDeath", "spikes");
		withEffect.SendMessage("OnDeath", "lava");
		List<DeathVO> deaths = (List<DeathVO>)GameDataManager.Instance.GetPlayerDataProperty("EnemyDeaths");
		Assert.Equal(new[] { "spikes", "lava" }, new[] { deaths[deaths.Count - 2].Cause, deaths[deaths.Count - 1].Cause });
		Assert.Equal("Enemy", deaths[deaths.Count - 1].EntityType);
		Assert.Equal(31, deaths[deaths.Count - 1].LevelId);
		Frames(1);
		// Without a death effect the enemy is gone by the next frame. With one, its
		// CharacterController is disabled and the emitter taken from the found list emits until
		// both are destroyed within 20 frames.
		Assert.True(plain == null);
		Assert.False(withEffect.GetComponent<CharacterController>().enabled);
		ParticleEmitter clone = (ParticleEmitter)Object.FindObjectsOfType(typeof(ParticleEmitter))[1];
		Assert.True(clone.emit);
		Frames(20);
		Assert.True(withEffect == null);
		Assert.True(clone == null);
	}

	[Fact]
	public void PauseStopsItAndResetPutsItBack()
	{
		EnemyController2D enemy = Enemy(0, EnemyController2D.AITypes.wander);
		Frames(60);
		// OnPause is expected to set state none and freeze position. OnReset puts the enemy back
		// at (0, 1, 0) in wandering, and it moves again.
		enemy.SendMessage("OnPause");
		float x = X(enemy);
		Frames(30);
		Assert.Equal(EnemyController2D.States.none, enemy.GetState());
		Assert.Equal(x, X(enemy));
		enemy.SendMessage("OnReset");
		Assert.Equal(new Vector3(0, 1, 0), enemy.transform.position);
		Assert.Equal(EnemyController2D.States.wandering, enemy.GetState());
		Frames(30);
		Assert.True(X(enemy) > 0.3f);
	}

	[Fact]
	public void StateSoundPlaysAtTheRandomPitch()
	{
		// With the randomizer on, entering a state that has a sound is expected to set a pitch
		// between 0.8 and 1.2 that is not exactly 1.
		EnemyController2D enemy = Enemy(0, EnemyController2D.AITypes.guard, e =>
		{
			e.usePitchRandomizer = true;
			e.WanderingSounds = new[] { new AudioClip { length = 1 } };
		});
		enemy.SetState(EnemyController2D.States.wandering);
		Assert.InRange(enemy.audio.pitch, 0.8f, 1.2f);
		Assert.NotEqual(1f, enemy.audio.pitch);
	}
}
