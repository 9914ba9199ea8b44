using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EffectsTests : HostFixture
{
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
			rope.zigs = 20;
			rope.target = target.transform;
		});
		Host.Run (3);
		var particles = rope.particleEmitter.particles;
		Assert.Equal (20, particles.Length);
		Assert.All (particles, p => Assert.InRange (p.position.x, -0.01f, 4.01f));
		Assert.Equal (2f, particles[10].position.x, 2);
	}

	[Fact]
	public void EmitterDestroyerFadesTheEmissionThenDestroysTheTree ()
	{
		var effect = new GameObject ("effect");
		var emitter = effect.AddComponent<ParticleEmitter> ();
		emitter.minEnergy = emitter.maxEnergy = 0.2f;
		var child = new GameObject ("sparks");
		child.transform.parent = effect.transform;
		child.AddComponent<ParticleEmitter> ().minEnergy = 0.2f;
		child.GetComponent<ParticleEmitter> ().maxEnergy = 0.2f;
		EmitterDestroyer.DestroyNicely (effect, 1f);
		Host.Run (31);
		Assert.InRange (emitter.minEmission, 20f, 30f);
		Host.Run (90);
		Assert.True (effect == null);
		Assert.True (child == null);
	}

	[Fact]
	public void ScreenshotWritesAPngOnY ()
	{
		var shooter = Camera ().AddComponent<Screenshot> ();
		shooter.shotType = ScreenShotType.RenderToTexture;
		shooter.shotWidth = shooter.shotHeight = 16;
		try {
			Host.Step ();
			Input.Press (KeyCode.Y);
			Host.Step ();
			var shots = Directory.GetFiles ("Screenshots", "*.png", SearchOption.AllDirectories);
			Assert.Single (shots);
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
			near.sharedMaterial = far.sharedMaterial = material;
			new GameObject ("sorter").AddComponent<RenderQueueSorted> ();
		});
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
			mesh.vertices = new[] { Vector3.zero, Vector3.up, Vector3.right };
			mesh.triangles = new[] { 0, 1, 2 };
			child.AddComponent<MeshFilter> ().sharedMesh = mesh;
			child.AddComponent<MeshRenderer> ().sharedMaterial = material;
		}
		parent.AddComponent<CombineChildren> ();
		Host.Step ();
		var combined = parent.GetComponent<MeshFilter> ().sharedMesh;
		Assert.Equal (6, combined.vertices.Length);
		Assert.Equal (new[] { 0, 1, 2, 3, 4, 5 }, combined.triangles);
		Assert.Equal (5f, combined.vertices[3].x, 4);
		Assert.True (parent.renderer.enabled);
		Assert.False (parent.transform.GetChild (0).renderer.enabled);
	}
}
