/*
 * Checks the game's visual scripts by running them in small scenes built on Host. A rope's
 * particles, smoke that fades and is destroyed, a screenshot written on a key press, transparent
 * render queues sorted by depth, and child meshes merged per material are all checked from the
 * state they leave behind. Other tests cover the splash screen's single title load, a pendulum
 * rope cut by a blade, particle and prefab pools that reuse objects, snow that follows and wraps
 * around the camera, tweened movers, and several scripts that must not log errors with little or
 * no setup.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EffectsTests : HostFixture
{
	/// <summary>
	/// A camera tagged MainCamera at z = -10, so that objects at z = 0 and beyond lie in front of
	/// it along its default forward axis.
	/// </summary>
	static GameObject Camera ()
	{
		var camera = new GameObject ("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera> ();
		camera.transform.position = new Vector3 (0, 0, -10);
		return camera;
	}

	[Fact]
	public void TheRopesParticlesLieBetweenItsEnds ()
	{
		Seil rope = null;
		Host.Build (() => {
			Camera ();
			var target = new GameObject ("target");
			target.transform.position = new Vector3 (4, 0, 0);
			var go = new GameObject ("rope");
			go.AddComponent<ParticleEmitter> ();
			go.AddComponent<ParticleRenderer> ();
			rope = go.AddComponent<Seil> ();
			// Twenty zigs give twenty particles between the rope's origin at x = 0 and the target
			// at x = 4.
			rope.zigs = 20;
			rope.target = target.transform;
		});
		Host.Run (3);
		var particles = rope.particleEmitter.particles;
		Assert.Equal (20, particles.Length);
		Assert.All (particles, p => Assert.InRange (p.position.x, -0.01f, 4.01f));
		// The middle particle, index 10 of 20, is expected halfway along at x = 2, to two decimal
		// places.
		Assert.Equal (2f, particles[10].position.x, 2);
	}

	[Fact]
	public void EmitterDestroyerFadesTheEmissionThenDestroysTheTree ()
	{
		var effect = new GameObject ("effect");
		var emitter = effect.AddComponent<ParticleEmitter> ();
		// Short particle energies on both emitters let them run out quickly once emission stops.
		emitter.minEnergy = emitter.maxEnergy = 0.2f;
		var child = new GameObject ("sparks");
		child.transform.parent = effect.transform;
		child.AddComponent<ParticleEmitter> ().minEnergy = 0.2f;
		child.GetComponent<ParticleEmitter> ().maxEnergy = 0.2f;
		EmitterDestroyer.DestroyNicely (effect, 1f);
		Host.Run (31);
		// After 31 frames of the one-second fade, the emission is expected to be partway down.
		Assert.InRange (emitter.minEmission, 20f, 30f);
		Host.Run (90);
		// After 90 more frames both the effect and its child are gone, so the whole tree is
		// destroyed, not just the root.
		Assert.True (effect == null);
		Assert.True (child == null);
	}

	[Fact]
	public void ScreenshotWritesAPngOnY ()
	{
		var shooter = Camera ().AddComponent<Screenshot> ();
		shooter.shotType = ScreenShotType.RenderToTexture;
		shooter.shotWidth = shooter.shotHeight = 16;
		// The finally block removes the Screenshots folder even when an assertion fails, so a
		// later run starts with no files.
		try {
			Host.Step ();
			Input.Press (KeyCode.Y);
			Host.Step ();
			var shots = Directory.GetFiles ("Screenshots", "*.png", SearchOption.AllDirectories);
			Assert.Single (shots);
			// The first four bytes of a PNG file are 0x89 followed by the letters PNG.
			Assert.Equal (new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes (shots[0]).Take (4).ToArray ());
		} finally {
			if (Directory.Exists ("Screenshots"))
				Directory.Delete ("Screenshots", true);
		}
	}

	[Fact]
	public void TransparentMaterialsAreQueuedByTheirDepth ()
	{
		Renderer near = null, far = null;
		Host.Build (() => {
			var material = new Material (Shader.Find ("Transparent/Diffuse"));
			near = new GameObject ("near").AddComponent<MeshRenderer> ();
			near.transform.position = new Vector3 (0, 0, -10);
			far = new GameObject ("far").AddComponent<MeshRenderer> ();
			far.transform.position = new Vector3 (0, 0, 10);
			// Both renderers start from one shared material, so two different queue values
			// afterwards mean the sorter gave each renderer a material of its own.
			near.sharedMaterial = far.sharedMaterial = material;
			new GameObject ("sorter").AddComponent<RenderQueueSorted> ();
		});
		// The values sit either side of 3000, Unity's transparent queue: z = -10 gets 3002 and z =
		// 10 gets 2998, so the object with the lower z is drawn later.
		Assert.Equal (3002, near.sharedMaterial.renderQueue);
		Assert.Equal (2998, far.sharedMaterial.renderQueue);
	}

	[Fact]
	public void ChildMeshesAreCombinedPerMaterial ()
	{
		var parent = new GameObject ("rocks");
		var material = new Material (Shader.Find ("Diffuse"));
		for (var i = 0; i < 2; i++) {
			var child = new GameObject ("rock" + i);
			child.transform.parent = parent.transform;
			child.transform.localPosition = new Vector3 (i * 5, 0, 0);
			var mesh = new Mesh ();
			// Each child is a single triangle of three vertices, and both children use the same
			// material.
			mesh.vertices = new[] { Vector3.zero, Vector3.up, Vector3.right };
			mesh.triangles = new[] { 0, 1, 2 };
			child.AddComponent<MeshFilter> ().sharedMesh = mesh;
			child.AddComponent<MeshRenderer> ().sharedMaterial = material;
		}
		parent.AddComponent<CombineChildren> ();
		Host.Step ();
		var combined = parent.GetComponent<MeshFilter> ().sharedMesh;
		// Two triangles of three vertices give six vertices, and their indices run on as 0 to 5 in
		// one submesh.
		Assert.Equal (6, combined.vertices.Length);
		Assert.Equal (new[] { 0, 1, 2, 3, 4, 5 }, combined.triangles);
		// Vertex 3 is the second child's origin, placed at local x = 5 by the loop's i * 5.
		Assert.Equal (5f, combined.vertices[3].x, 4);
		Assert.True (parent.renderer.enabled);
		// The parent now draws the merged mesh and the children's own renderers are switched off,
		// so nothing is drawn twice.
		Assert.False (parent.transform.GetChild (0).renderer.enabled);
	}

	[Fact]
	public void TheSplashFadesOutAndLoadsTheTitleOnceForAllItsKeys ()
	{
		Levels.Register ();
		var title = Host.Levels[1];
		var loads = 0;
		// Wraps the title level's loader in a counter so that the test can see how often it is
		// loaded.
		Host.Levels[1] = new System.Collections.Generic.KeyValuePair<string, System.Action> (title.Key, () => { loads++; title.Value (); });
		Host.LoadFirst (0);
		Host.Run (80);
		Input.Press (KeyCode.Return);
		Host.Step ();
		Input.Release (KeyCode.Return);
		// Space is pressed 45 frames after Return, while the fade started by Return is still
		// running.
		Host.Run (45);
		Input.Press (KeyCode.Space);
		Host.Step ();
		Input.Release (KeyCode.Space);
		// Steps until the level changes, capped at 300 frames so that a splash that never leaves
		// cannot hang the test.
		for (var i = 0; Application.loadedLevelName == "SplashScreen" && i < 300; i++)
			Host.Step ();
		// the splash's last frame, drawn before the title came: black, the second key did not restart the fade
		Assert.Equal (1f, GUI.backgroundColor.a, 2);
		Host.Run (120);
		Assert.Equal ("Title", Application.loadedLevelName);
		// Two keys pressed during the fade still load the title only once.
		Assert.Equal (1, loads);
	}

	[Fact]
	public void ACutPendulumSegmentDropsTheRopeBelowIt ()
	{
		var rope = new Rigidbody[8];
		Host.Build (() => {
			var above = new GameObject ("anchor").AddComponent<Rigidbody> ();
			above.isKinematic = true;
			var pendulum = new GameObject ("pendulum");
			// Builds from the top segment down so that each joint connects to the body made just
			// before it, ending at the kinematic anchor.
			for (var i = rope.Length - 1; i >= 0; i--) {
				// element 0, first by name, is the lowest; each hangs by its joint from the one above,
				// turned so that the y the pendulum frees on its joints runs sideways
				var segment = new GameObject ("Rope" + i);
				segment.transform.parent = pendulum.transform;
				// The height is i - 8, so rope[7] hangs at y = -1 and rope[0] at y = -8.
				segment.transform.position = new Vector3 (0, i - rope.Length, 0);
				segment.transform.rotation = Quaternion.Euler (0, 0, 90);
				segment.AddComponent<Identity> ().Id = "Rope";
				rope[i] = segment.AddComponent<Rigidbody> ();
				var joint = segment.AddComponent<ConfigurableJoint> ();
				joint.axis = Vector3.forward;
				joint.xMotion = joint.yMotion = joint.zMotion = ConfigurableJointMotion.Locked;
				joint.connectedBody = above;
				segment.AddComponent<PendulumSegment> ();
				above = rope[i];
			}
			pendulum.AddComponent<Pendulum> ();
		});
		Host.Step ();
		// the freed rope gets random side kicks that do not cancel out
		Assert.Contains (rope, r => Mathf.Abs (r.velocity.x) > 0.1f);
		Host.Run (30);

		var blade = new GameObject ("blade").AddComponent<Identity> ();
		// Segment 2 is cut; the segments below it are rope[1] and rope[0], and those above are
		// rope[3] to rope[7].
		Assert.Equal (HurtResponse.Destroyed, Hurt.Apply (blade, rope[2].gameObject, HurtType.Cut));
		// the same hit reaching another segment cuts nothing more
		Hurt.Apply (blade, rope[5].gameObject, HurtType.Cut);
		Host.Run (30);
		Assert.True (rope[2] == null);
		Assert.Null (rope[1].GetComponent<ConfigurableJoint> ());
		// rope[1] started at y = -7, so y below -7.5 and a downward speed mean it is falling
		// freely.
		Assert.True (rope[1].position.y < -7.5f && rope[1].velocity.y < -1f);
		Assert.True (rope[5] != null);
		// the part above swings on from the anchor, not falling with the part below
		Assert.True (rope[5].position.y > -4f && rope[3].position.y > -6f);
		Host.Run (600);
		// After 600 more frames the dropped pieces have been removed, while the part still on the
		// anchor remains.
		Assert.True (rope[0] == null && rope[1] == null);
		Assert.True (rope[3] != null);
	}

	[Fact]
	public void PooledPrefabsAreHandedOutAgainInsteadOfNewOnes ()
	{
		var dust = Host.Prefab (new GameObject ("dust"));
		// Emission is off, so the only particles are the five emitted by hand below.
		dust.AddComponent<ParticleSystem> ().enableEmission = false;
		var particles = new GameObject ("mole").AddComponent<ParticlePool> ();
		var first = particles.Oneshot (dust);
		first.GetComponent<ParticleSystem> ().Emit (5);
		Host.Run (60);
		// Sixty frames after the emit, the instance still counts as busy.
		Assert.True (first.activeSelf);
		// back in the pool once its particles are gone, then out again
		Host.Run (300);
		Assert.False (first.activeSelf);
		// The next Oneshot of the same prefab hands back the object from the pool instead of
		// making a new one.
		Assert.Same (first, particles.Oneshot (dust));
		Assert.True (first.activeSelf && first.transform.parent == null);

		var crate = Host.Prefab (new GameObject ("crate"));
		PrefabPoolTrigger spawner = null;
		Host.Build (() => {
			spawner = new GameObject ("spawner").AddComponent<PrefabPoolTrigger> ();
			spawner.prefab = crate;
			// A preheat count of 1 puts one inactive instance under the shared pool while the
			// scene is built.
			spawner.preheatCount = 1;
		});
		var preheated = PrefabPool.SharedInstance.transform.GetChild (0).gameObject;
		Assert.False (preheated.activeSelf);
		var player = new GameObject ("player");
		player.AddComponent<Identity> ().Id = "Player";
		spawner.Trigger (player);
		Assert.True (preheated.activeSelf && preheated.transform.parent == null);
		// Triggering hands out that preheated instance, unparented, leaving the pool with no
		// children.
		Assert.Equal (0, PrefabPool.SharedInstance.transform.childCount);
	}

	[Fact]
	public void SnowFollowsTheCameraWrapsItsFlakesAndFadesOutByPlace ()
	{
		GameObject camera = null;
		ParticleEmitter snow = null;
		Host.Build (() => {
			camera = Camera ();
			var go = new GameObject ("snow");
			snow = go.AddComponent<ParticleEmitter> ();
			snow.emit = false;
			var follow = go.AddComponent<FollowSnow> ();
			follow.enableFadeOut = true;
			follow.startFadeOutAt = 100;
			follow.fadeOutLength = 20;
		});
		// A flake 30 units left of the emitter, with enough energy to stay alive for the test.
		snow.particles = new[] { new Particle { position = new Vector3 (-30, 0, 10), energy = 60, startEnergy = 60 } };
		Host.Step ();
		camera.transform.position = new Vector3 (5, 0, -10);
		Host.Step ();
		// the snow moved with the camera, and a flake left behind on the left came round on the right
		Assert.Equal (5f, snow.transform.position.x, 3);
		// With the camera at x = 5, the flake at x = -30 has fallen behind on the left and is
		// moved round to x = 40, a shift of 70.
		Assert.Equal (40f, snow.particles[0].position.x, 3);
		// checked twice a second: in the fade range the emission thins out, behind it it stops
		camera.transform.position = new Vector3 (105, 0, -10);
		Host.Step ();
		// At x = 105 the camera is 5 units into the 20-unit fade range, but the check has not run
		// yet, so emission still has its starting value of 50.
		Assert.Equal (50f, snow.maxEmission, 3);
		Host.Run (30);
		// After the check, 50 reduced by 5/20 gives 37.5.
		Assert.Equal (37.5f, snow.maxEmission, 3);
		camera.transform.position = new Vector3 (130, 0, -10);
		Host.Run (31);
		// At x = 130 the camera is past 100 + 20, so emission stops.
		Assert.Equal (0f, snow.maxEmission);
	}

	[Fact]
	public void MothsAndTotemsAreTweenedBackAndForth ()
	{
		var moth = new GameObject ("moth").AddComponent<Moth> ();
		var totem = new GameObject ("totem").AddComponent<TotemMover> ();
		// Both movers travel 4 units and take moveSpeed, 1 here, for each direction.
		moth.moveDistance = totem.moveDistance = 4;
		moth.moveSpeed = totem.moveSpeed = 1;
		// out in moveSpeed seconds, back in as many
		Host.Run (31);
		// After 31 frames the moth is about halfway out, between x = 1.5 and 2.5.
		Assert.InRange (moth.transform.position.x, 1.5f, 2.5f);
		Host.Run (31);
		Assert.Equal (4f, moth.transform.position.x, 1);
		// The totem moves down along y while the moth moves along x.
		Assert.Equal (-4f, totem.transform.position.y, 1);
		Host.Run (61);
		// After 61 more frames both movers are back at their start.
		Assert.Equal (0f, moth.transform.position.x, 2);
		Assert.Equal (0f, totem.transform.position.y, 2);
	}

	[Fact]
	public void AStraightRopeLinesUpWithItsMovingTarget ()
	{
		var rope = new GameObject ("rope");
		rope.transform.position = new Vector3 (1, 2, 0);
		var end = new GameObject ("end");
		// The test never adds the LineRenderer read below, so StraightRope provides it.
		rope.AddComponent<StraightRope> ().target = end;
		Host.Step ();
		end.transform.position = new Vector3 (5, -2, 0);
		Host.Step ();
		var bounds = rope.GetComponent<LineRenderer> ().bounds;
		// A line from (1, 2, 0) to the moved end at (5, -2, 0) has these corners, so the line
		// follows the end's new position.
		Assert.Equal (new Vector3 (1, -2, 0), bounds.min);
		Assert.Equal (new Vector3 (5, 2, 0), bounds.max);
	}

	[Fact]
	public void AFenfireThatZipsByWaitsQuietlyWhileThereIsNoPlayer ()
	{
		var errors = Errors ();
		// No object named Player exists here, so the zip-by reload has no one to aim at for 30
		// frames.
		Host.Build (() => {
			var fenfire = new GameObject ("Fenfire");
			fenfire.AddComponent<SphereCollider> ();
			fenfire.AddComponent<Rigidbody> ().useGravity = false;
			var projectile = fenfire.AddComponent<FenfireProjectile> ();
			projectile.enableZipBy = true;
			projectile.zipByReloadTime = 0.1f;
		});
		Host.Run (30);
		Assert.Empty (errors);
	}

	[Fact]
	public void ARopeWithNoOrOneControlIsClearedWithoutErrors ()
	{
		var errors = Errors ();
		Host.Build (() => {
			var none = new GameObject ("rope none");
			none.AddComponent<ParticleSystem> ();
			// Neither rope has the two control points a spline needs, which is exactly the case
			// under test.
			none.AddComponent<RopeSplineRenderer> ().controlTransforms = new Transform[0];
			var one = new GameObject ("rope one");
			one.AddComponent<ParticleSystem> ();
			one.AddComponent<RopeSplineRenderer> ().controlTransforms = new[] { new GameObject ("end").transform };
		});
		Host.Run (5);
		Assert.Empty (errors);
	}

	[Fact]
	public void ASineMoverWithAStillWaveMovesByItsOtherWave ()
	{
		GameObject go = null;
		Host.Build (() => {
			go = new GameObject ("mover");
			go.AddComponent<SineMover> ().waves = new[] {
				new SineMover.SineWave { axis = Vector3.up, amplitude = 0f, speed = 1f },
				new SineMover.SineWave { axis = Vector3.right, amplitude = 1f, speed = 2f },
			};
		});
		Host.Run (10);
		Assert.True (go.transform.position.x > 0f);
		Assert.Equal (0f, go.transform.position.y);
	}
}
