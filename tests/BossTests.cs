/*
 * Drives one boss through every hit it can take by calling WasHurt directly on the boss that
 * StandardSpawnManager spawns in boss mode inside the rule scene. The private state and form
 * fields are read through reflection, and state is forced to Active the same way, because every
 * counted hit leaves the boss waiting on an animation. A table gives the form, state and animator
 * bools expected after each of the first eight hits. The ninth hit must end boss mode, and once
 * its explosion has run the boss must be destroyed.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class BossTests {
	/// <summary>
	/// Looked up once by name. GetField returns null if the field is renamed, so these strings must
	/// follow Boss.
	/// </summary>
	static readonly FieldInfo stateField = typeof(Boss).GetField("state", BindingFlags.Instance | BindingFlags.NonPublic);
	static readonly FieldInfo formField = typeof(Boss).GetField("form", BindingFlags.Instance | BindingFlags.NonPublic);

	static Boss.State State(Boss boss) { return (Boss.State)stateField.GetValue(boss); }
	static Boss.Form Form(Boss boss) { return (Boss.Form)formField.GetValue(boss); }

	[Fact]
	public void WasHurtStepsThroughNineStagesAndDiesOnTheNinth() {
		RuleScene.Load();
		GameManager gm = GameManager.singleton;
		StandardSpawnManager spawner = (StandardSpawnManager)GameManager.spawnManager;
		GameManager.isGamePlaying = true;
		gm.isPlayerInCircle = false;
		spawner.EnterBossMode(true);
		Boss boss = spawner.boss;
		Animator animator = boss.GetComponent<Animator>();
		// One frame after spawning, the boss is already waiting to transform, which is the state
		// the first ignored hit is tried in.
		EngineHost.Frame(RuleScene.FrameTime);
		Assert.Equal(Boss.State.WaitingToTransform, State(boss));

		// Hits outside the Active state, or while the game is not playing, are ignored.
		float time = GameManager.timeSpentInCircle;
		boss.WasHurt();
		// Forced to Active so that the next hit is turned away only because the game is not
		// playing.
		stateField.SetValue(boss, Boss.State.Active);
		GameManager.isGamePlaying = false;
		boss.WasHurt();
		GameManager.isGamePlaying = true;
		// 0.6 s outlasts the half second over which a counted hit adds its time, so an unchanged
		// total shows that no hit counted.
		RuleScene.Wait(0.6f);
		Assert.Equal(Boss.Form.Front1, Form(boss));
		Assert.NotEqual("Hurt", animator.lastTrigger);
		Assert.False(animator.GetBool("Arms Half Out"));
		Assert.Equal(time, GameManager.timeSpentInCircle);

		// Side1 and Back1 turn no bool on. They clear the previous side's bools and wait to
		// untransform instead of waiting to transform.
		var stages = new (Boss.Form form, Boss.State state, string turnedOn, string[] turnedOff)[] {
			(Boss.Form.Front2, Boss.State.WaitingToTransform, "Arms Half Out", new string[0]),
			(Boss.Form.Front3, Boss.State.WaitingToTransform, "Arms Full Out", new string[0]),
			(Boss.Form.Side1, Boss.State.WaitingToUnTransform, null, new[] { "Front Form", "Arms Half Out", "Arms Full Out" }),
			(Boss.Form.Side2, Boss.State.WaitingToTransform, "Side Form Second", new string[0]),
			(Boss.Form.Side3, Boss.State.WaitingToTransform, "Side Form Third", new string[0]),
			(Boss.Form.Back1, Boss.State.WaitingToUnTransform, null, new[] { "Side Form", "Side Form Second", "Side Form Third" }),
			(Boss.Form.Back2, Boss.State.WaitingToTransform, "Back Form Second", new string[0]),
			(Boss.Form.Back3, Boss.State.WaitingToTransform, "Back Form Third", new string[0]),
		};
		for (int i = 0; i < 9; i++) {
			string stage = "stage " + (i + 1) + ": ";
			// Each hit leaves the boss in a waiting state, so it is set back to Active here;
			// otherwise the next hit would be ignored.
			stateField.SetValue(boss, Boss.State.Active);
			// Cleared so the Hurt check below sees this hit's trigger and not one left from the
			// last hit.
			animator.lastTrigger = null;
			time = GameManager.timeSpentInCircle;
			boss.WasHurt();
			Assert.Equal("Hurt", animator.lastTrigger);
			if (i < 8) {
				Assert.Equal(stages[i].form, Form(boss));
				Assert.Equal(stages[i].state, State(boss));
				if (stages[i].turnedOn != null) {
					Assert.True(animator.GetBool(stages[i].turnedOn), stage + stages[i].turnedOn);
				}
				foreach (string off in stages[i].turnedOff) {
					Assert.False(animator.GetBool(off), stage + off);
				}
			} else {
				Assert.Equal(Boss.Form.Back3, Form(boss));
				Assert.NotEqual(Boss.State.Active, State(boss));
			}
			// Only the ninth hit is deadly: the spawner leaves boss mode then and not before.
			Assert.True(spawner.IsInBossMode() == (i < 8), stage + "boss mode " + spawner.IsInBossMode());

			// Each counted hit is worth one ring of time, added over half a second.
			RuleScene.Wait(0.6f);
			// Exactly one ring per hit: a dropped or doubled hit shows up as a whole timePerRing
			// off.
			Assert.Equal(time + gm.ringManager.timePerRing, GameManager.timeSpentInCircle, 3);
			// Boss is a component, so once Unity destroys it, it compares equal to null. This
			// check catches an explosion that finishes before the ninth hit.
			Assert.True(boss != null, stage + "boss gone too early");
		}

		// The ninth stage set off Explode, whose end destroys the boss.
		GameManager.isGamePlaying = false;
		RuleScene.Wait(0.6f);
		Assert.True(boss == null, "boss still alive after its explosion");
	}
}
