using System;
using System.IO;
using UnityEngine;
using Xunit;

// The effect scripts (Explosion, ExplosionScript, ParticleLayer, Rocket and the scene's effects), each run on the engine stand-in from an object that carries it.
public class UnityEffectsTests : IDisposable
{
	private readonly string prefs = Path.Combine(Path.GetTempPath(), "mb-effects-" + Guid.NewGuid() + ".txt");

	public UnityEffectsTests()
	{
		EngineHost.Reset();
		EngineHost.PrefsPath = prefs;
		EngineHost.FrameTime = 0.02f;
		EngineHost.RethrowExceptions = true;
	}

	public void Dispose()
	{
		EngineHost.RethrowExceptions = false;
		EngineHost.Reset();
		File.Delete(prefs);
	}

	private static ParticleEmitter AddEmitterChild(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return (ParticleEmitter)child.AddComponent(typeof(ParticleEmitter));
	}

	private static void AssertNear(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 0.001f, "expected " + expected + " got " + actual);
	}

	[Fact]
	public void ExplosionStopsChildEmittersAfterOneFrameAndGoesAfterFiveSeconds()
	{
		GameObject boom = new GameObject("explosion");
		ParticleEmitter sparks = AddEmitterChild(boom, "sparks");
		ParticleEmitter smoke = AddEmitterChild(boom, "smoke");
		boom.AddComponent(typeof(Explosion));

		EngineHost.Step();
		Assert.True(sparks.emit && smoke.emit);
		EngineHost.Step();
		Assert.False(sparks.emit || smoke.emit);

		EngineHost.RunFor(4.8f);
		Assert.True(boom != null);
		EngineHost.RunFor(0.2f);
		Assert.True(boom == null);
	}

	[Fact]
	public void ExplosionScriptEmitsHalfASecondThenGoesAfterItsTimeout()
	{
		GameObject boom = new GameObject("explosion");
		ParticleEmitter emitter = (ParticleEmitter)boom.AddComponent(typeof(ParticleEmitter));
		emitter.emit = false;
		ExplosionScript script = (ExplosionScript)boom.AddComponent(typeof(ExplosionScript));
		script.explosionTimeout = 1f;

		EngineHost.Step();
		Assert.True(emitter.emit);
		EngineHost.RunFor(0.44f);
		Assert.True(emitter.emit);
		EngineHost.RunFor(0.06f);
		Assert.False(emitter.emit);

		EngineHost.RunFor(0.96f);
		Assert.True(boom != null);
		EngineHost.RunFor(0.04f);
		Assert.True(boom == null);
	}

	private static Rocket LaunchRocket(out ParticleEmitter trail)
	{
		GameObject explosion = EngineHost.CreatePrefab("Boom");
		GameObject rocketObject = new GameObject("rocket");
		trail = AddEmitterChild(rocketObject, "trail");
		Rocket rocket = (Rocket)rocketObject.AddComponent(typeof(Rocket));
		rocket.speed = 10f;
		rocket.explosion = explosion;
		return rocket;
	}

	[Fact]
	public void RocketHittingAColliderExplodesThereFacingTheNormalAndLeavesItsTrail()
	{
		GameObject wall = new GameObject("wall");
		wall.transform.position = new Vector3(0f, 0f, 5f);
		wall.AddComponent(typeof(BoxCollider));
		ParticleEmitter trail;
		Rocket rocket = LaunchRocket(out trail);
		GameObject rocketObject = rocket.gameObject;

		EngineHost.RunFor(0.3f);
		Assert.True(rocketObject != null);
		Assert.Null(GameObject.Find("Boom(Clone)"));
		EngineHost.RunFor(0.2f);

		Assert.True(rocketObject == null);
		GameObject boom = GameObject.Find("Boom(Clone)");
		Assert.NotNull(boom);
		AssertNear(new Vector3(0f, 0f, 4.5f), boom.transform.position);
		AssertNear(new Vector3(0f, 0f, -1f), boom.transform.forward);
		Assert.True(trail != null);
		Assert.Null(trail.transform.parent);
		Assert.False(trail.emit);
	}

	[Fact]
	public void RocketWithNothingInItsWayKeepsFlyingForward()
	{
		ParticleEmitter trail;
		Rocket rocket = LaunchRocket(out trail);
		rocket.transform.rotation = Quaternion.LookRotation(Vector3.right);

		EngineHost.RunFor(1f);

		Assert.True(rocket != null);
		AssertNear(new Vector3(10f, 0f, 0f), rocket.transform.position);
		Assert.True(trail.emit);
		Assert.Null(GameObject.Find("Boom(Clone)"));
	}

	[Fact]
	public void ParticleLayerStaysItsHeightFromItsPlaceTowardsTheCamera()
	{
		GameObject cameraObject = new GameObject("camera");
		cameraObject.tag = "MainCamera";
		cameraObject.AddComponent(typeof(Camera));
		cameraObject.transform.position = new Vector3(1f, 10f, 0f);
		GameObject holder = new GameObject("holder");
		holder.transform.position = new Vector3(0f, 0f, 2f);
		GameObject layerObject = new GameObject("clouds");
		layerObject.transform.parent = holder.transform;
		layerObject.transform.localPosition = new Vector3(1f, 0f, 0f);
		ParticleLayer layer = (ParticleLayer)layerObject.AddComponent(typeof(ParticleLayer));
		layer.layerhieght = 3f;

		EngineHost.Step();

		Vector3 place = new Vector3(1f, 0f, 2f);
		AssertNear(place + (cameraObject.transform.position - place).normalized * 3f, layerObject.transform.position);
	}

	[Fact]
	public void BallExplosionIsGoneAfterFiveSeconds()
	{
		GameObject fx = new GameObject("fight");
		fx.AddComponent(typeof(BallExplosion));

		EngineHost.RunFor(4.9f);
		Assert.True(fx != null);
		EngineHost.RunFor(0.2f);
		Assert.True(fx == null);
	}

	[Fact]
	public void LightningFlashesWithThunderAtFiveToTenSecondsWhileEnabledOnly()
	{
		UnityEngine.Random.seed = 7;
		new GameObject("Common").AddComponent(typeof(UnityEvents));
		GameObject soundsObject = new GameObject("Sounds");
		AudioSource speaker = (AudioSource)soundsObject.AddComponent(typeof(AudioSource));
		Sounds sounds = (Sounds)soundsObject.AddComponent(typeof(Sounds));
		sounds.thunder = new AudioClip();
		GameObject sky = new GameObject("lightning");
		Light flash = (Light)sky.AddComponent(typeof(Light));
		flash.enabled = false;
		sky.AddComponent(typeof(Lightning));
		EngineHost.Step();

		Lightning.Instance.Enable();
		float lastFlash = Time.time;
		int flashes = 0;
		while (flashes < 3)
		{
			bool wasOn = flash.enabled;
			EngineHost.Step();
			if (flash.enabled && !wasOn && Time.time - lastFlash > 1f)
			{
				float interval = Time.time - lastFlash;
				Assert.InRange(interval, 4.97f, 10.03f);
				lastFlash = Time.time;
				flashes++;
				Assert.False(speaker.isPlaying);
				EngineHost.RunFor(0.5f);
				Assert.False(flash.enabled);
				Assert.True(speaker.isPlaying);
				Assert.Same(sounds.thunder, speaker.clip);
				speaker.Stop();
			}
			Assert.True(Time.time - lastFlash < 10.5f, "no flash within 10 s");
		}

		Lightning.Instance.Disable();
		for (int i = 0; i < 1000; i++)
		{
			EngineHost.Step();
			Assert.False(flash.enabled);
		}
		Assert.False(speaker.isPlaying);
	}
}
