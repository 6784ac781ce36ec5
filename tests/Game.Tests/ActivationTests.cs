/*
 * Checks that OscuraGameObjectManager disables enemies and deactivates name-matched objects whose
 * renderer boxes fall outside the camera view widened by 1.5, that it switches them back on when
 * the view returns, and that it drops destroyed entries. A second manager must remove itself. The
 * view width is checked for both perspective and orthographic cameras.
 */
using UnityEngine;
using Xunit;

public class CountingManager : OscuraGameObjectManager
{
	/// <summary>
	/// Sums the manager's three lists, so a test can read how many objects it tracks.
	/// </summary>
	public int Tracked { get { return enemies.Count + bugs.Count + waters.Count; } }
}

public class ActivationTests : SceneTest
{
	Camera cam;

	public ActivationTests()
	{
		Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(400, 1, 4));
		GameObject hero = new GameObject("HRO");
		hero.transform.position = new Vector3(0, 1, 0);
		cam = new GameObject("CAM").AddComponent<Camera>();
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 1, -10);
	}

	/// <summary>
	/// The two vertices give a 2-wide box centred on x, so the renderer bounds run from x-1 to x+1.
	/// </summary>
	static GameObject Thing(string name, float x)
	{
		GameObject go = new GameObject(name);
		go.transform.position = new Vector3(x, 1, 0);
		go.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(-1, -1, 0), new Vector3(1, 1, 0) } };
		go.AddComponent<MeshRenderer>();
		return go;
	}

	[Fact]
	public void ObjectsOutsideTheViewAreSwitchedOffAndBackOn()
	{
		// At 10 units the view is 15.4 wide; scaled by 1.5 it reaches 11.5 either side.
		EnemyController2D near = EnemyTests.Enemy(10, EnemyController2D.AITypes.guard);
		EnemyController2D far = EnemyTests.Enemy(60, EnemyController2D.AITypes.guard);
		// The bug at 12 spans 11 to 13; its box reaches past the 11.5 edge, so it stays on.
		GameObject[] things = { Thing("bbbug!!", 12), Thing("_waterVector", 60), Thing("WaterPool", 60), Thing("LavaPool", 60) };
		Thing("Rock", 60);
		CountingManager manager = new GameObject("Manager").AddComponent<CountingManager>();
		// The count is two enemies plus the four name-matched things; Rock is not counted.
		Assert.Equal(6, manager.Tracked);
		Frames(1);
		Assert.True(near.enabled);
		Assert.False(far.enabled);
		Assert.Equal(new[] { true, false, false, false }, System.Array.ConvertAll(things, t => t.active));
		Assert.True(GameObject.Find("Rock").active);

		far.animation.Play("run");
		// Centred at 55, the widened view reaches 43.5 to 66.5, so everything at 60 comes on and
		// the enemy at 10 goes off.
		cam.transform.position = new Vector3(55, 1, -10);
		Frames(1);
		Assert.False(near.enabled);
		Assert.True(far.enabled);
		// The test expects the enemy to come back playing idle even though run was playing when it
		// was switched off.
		Assert.True(far.animation.IsPlaying("idle"));
		Assert.Equal(new[] { false, true, true, true }, System.Array.ConvertAll(things, t => t.active));

		Object.Destroy(things[1]);
		Object.Destroy(far.gameObject);
		Frames(2);
		// With the destroyed water and enemy gone, the count falls from 6 to 4.
		Assert.Equal(4, manager.Tracked);
	}

	[Fact]
	public void ASecondManagerRemovesItself()
	{
		OscuraGameObjectManager first = new GameObject("Manager").AddComponent<OscuraGameObjectManager>();
		OscuraGameObjectManager second = new GameObject("Manager 2").AddComponent<OscuraGameObjectManager>();
		// After one frame the later manager is gone and the first one stays.
		Frames(1);
		Assert.True(first != null);
		Assert.True(second == null);
	}

	[Fact]
	public void AnOrthographicViewIsItsSizeAtAnyDepth()
	{
		// 12 wide however far away; scaled by 1.5 it reaches 9 either side.
		cam.orthographic = true;
		cam.orthographicSize = 3;
		cam.aspect = 2;
		cam.transform.position = new Vector3(0, 1, -100);
		// Half of 12 is 6, and 6 times 1.5 gives 9, so the thing at 7.5 (6.5 to 8.5) is on and the
		// one at 10.5 (9.5 to 11.5) is off.
		GameObject[] things = { Thing("bbbug!!", 7.5f), Thing("bbbug!!", 10.5f) };
		new GameObject("Manager").AddComponent<OscuraGameObjectManager>();
		Frames(1);
		Assert.Equal(new[] { true, false }, System.Array.ConvertAll(things, t => t.active));
	}
}
