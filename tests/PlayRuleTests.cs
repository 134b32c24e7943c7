using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// Rules of play under the jobs: the spawner's act slots, exploding bombs and the alert sounds.
[Collection("engine")]
public class PlayRuleTests {
	static FieldInfo Field(string name) {
		return typeof(StandardSpawnManager).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
	}

	[Fact]
	public void SpawnSlotsKeepOneChainEachAndStopWhenDisabled() {
		RuleScene.Load();
		StandardSpawnManager spawner = (StandardSpawnManager)GameManager.spawnManager;

		// A slot is marked running exactly when its act has begun, also when it begins at once.
		for (int attempt = 0; attempt < 5; attempt++) {
			spawner.Enable(true);
			EngineHost.Frame(RuleScene.FrameTime);
			bool[] running = (bool[])Field("mainSpawnRunning").GetValue(spawner);
			ActRunInstance[] acts = (ActRunInstance[])Field("mainSpawnActs").GetValue(spawner);
			for (int slot = 0; slot < running.Length; slot++) {
				Assert.True(running[slot] == acts[slot].currentTime > 0, "slot " + slot + " running " + running[slot]);
			}
			spawner.Enable(false);
		}

		// Disabled, nothing new spawns: no act, no quick cue.
		spawner.Enable(true);
		RuleScene.Wait(3);
		spawner.Enable(false);
		int used = spawner.obstaclePool.NumberOfUsedObjects();
		for (float t = 0; t < 10; t += RuleScene.FrameTime) {
			EngineHost.Frame(RuleScene.FrameTime);
			Assert.True(spawner.obstaclePool.NumberOfUsedObjects() <= used, "an obstacle spawned while disabled");
			used = spawner.obstaclePool.NumberOfUsedObjects();
		}

		// Enabled again, the four slots run four chains, no more.
		spawner.Enable(true);
		ObjectPool<ActRunInstance> instances = (ObjectPool<ActRunInstance>)Field("actRunInstancePool").GetValue(spawner);
		for (float t = 0; t < 30; t += RuleScene.FrameTime) {
			EngineHost.Frame(RuleScene.FrameTime);
			Assert.True(instances.size - instances.NumberOfFreeObjects() <= 4, "acts out: " + (instances.size - instances.NumberOfFreeObjects()));
		}

		// A schedule overdue past every act's start time still fills the waiting slots.
		spawner.Enable(false);
		spawner.Enable(true);
		Field("timeTillEndOfSchedule").SetValue(spawner, -100f);
		Task step = Task.Run(() => spawner.DifficultyUp());
		Assert.True(step.Wait(10000), "DifficultyUp never returned");
		spawner.Enable(false);

		// Enabled in boss mode the slots stay empty, so disabling frees nothing there.
		spawner.EnterBossMode(true);
		spawner.Enable(true);
		spawner.Enable(false);
	}

	[Fact]
	public void ExplodedBombSkipsWallsAndCollidesAgainWithWhatItPushedOnceReset() {
		RuleScene.Load();
		Bomb bomb = GameManager.spawnManager.ObtainBomb();
		Vector2 at = new Vector2(4, 3);
		bomb.obstacleTransform.position = at;
		bomb.StartTimer();
		RuleScene.Wait(1.1f);

		// A wall has a collider and no body.
		GameObject wall = new GameObject("Wall");
		wall.AddComponent<BoxCollider2D>();
		wall.transform.position = at;
		Assert.DoesNotContain("Exception", RuleScene.Capture(() => RuleScene.Wait(0.1f)));
		Object.Destroy(wall);

		// This body, an obstacle, has its collider on a child object.
		GameObject target = new GameObject("Target");
		target.layer = 9;
		Rigidbody2D targetBody = target.AddComponent<Rigidbody2D>();
		GameObject part = new GameObject("Target Part");
		part.transform.parent = target.transform;
		part.AddComponent<CircleCollider2D>();
		target.transform.position = at;
		RuleScene.Wait(0.1f);
		Assert.NotEqual(new Vector2(0, 0), targetBody.velocity);

		RuleScene.Wait(0.5f);
		bomb.Reset();
		bomb.gameObject.SetActive(true);
		bomb.obstacleTransform.position = at;
		target.transform.position = at;
		targetBody.velocity = new Vector2(0, 0);
		RuleScene.Wait(0.1f);
		// The contact arms the reset bomb.
		Assert.Equal(13, bomb.gameObject.layer);
		Object.Destroy(target);
		GameManager.spawnManager.FreeBomb(bomb);
	}

	[Fact]
	public void AlertFadeLeavesEffectsOnReusedSourcesAlone() {
		RuleScene.Load();
		List<AudioSource> effects = new List<AudioSource>();
		System.Action takeFreeSources = () => {
			for (int i = 0; i < 8; i++) {
				AudioSource source = SoundEffectManager.Obtain();
				source.clip = SoundEffectManager.singleton.pickupSound;
				source.loop = true;
				source.Play();
				effects.Add(source);
			}
		};

		// The vampire siren intro ends while the alert goes on; then the alert restarts outside vampire
		// mode, and its own clip ends before it is stopped.
		GameManager.gameMode = GameManager.GameMode.Vampire;
		SoundEffectManager.StartAlertSound();
		RuleScene.Wait(2.5f);
		takeFreeSources();
		GameManager.gameMode = GameManager.GameMode.Normal;
		SoundEffectManager.StartAlertSound();
		RuleScene.Wait(1.5f);
		takeFreeSources();
		SoundEffectManager.StopAlertSound();
		RuleScene.Wait(1);

		Assert.All(effects, source => {
			Assert.True(source.isPlaying);
			Assert.Equal(1f, source.volume);
		});
		effects.ForEach(source => source.Stop());
	}
}
