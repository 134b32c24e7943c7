/*
 * Holds the data that spawn scripts are made of. An Act groups child Cues or nested Acts with
 * timing, round range, rotation and draw-weighting settings. A Cue gives one obstacle's spawn
 * angle and distance, heading, speed, size, mass, spin and time. StandardSpawnManager runs Timed
 * acts by each child's time and Random acts by repeated draws from GetRandomScriptObject, which
 * reorders the act's list by runCount. Script.BuildActs fills the set of acts that manager uses.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Act : ScriptObject {

	/// <summary>
	/// Timed runs each child once its time offset is reached; Random keeps drawing children, and
	/// each child's time is the wait before the next draw.
	/// </summary>
	public enum Type {
		Timed,
		Random
	}

	public Type type;
	/// <summary>
	/// For a Timed act this must be sorted by ascending time, because the runner stops scanning at
	/// the first child whose time is still ahead.
	/// </summary>
	public List<ScriptObject> script;
	/// <summary>
	/// Length that reserves the act's place in a spawn slot; a Random act also runs until this,
	/// scaled by its own time multiplier, while a Timed act ends when its last child spawns.
	/// </summary>
	public float baseDuration;
	/// <summary>
	/// Unscaled seconds during which a Random act keeps drawing; zero or less is replaced by
	/// baseDuration when the act first runs.
	/// </summary>
	public float spawnDuration;
	/// <summary>
	/// Delay before the act begins in a slot, scaled like its length and counted into the slot's
	/// reserved time.
	/// </summary>
	public float startTime;
	/// <summary>
	/// The act joins the active list when currentDifficulty equals firstRound; with lastRound -1 it
	/// stays until acts are rebuilt, otherwise it is dropped once currentDifficulty exceeds
	/// lastRound.
	/// </summary>
	public int firstRound;
	public int lastRound = -1;
	public bool randomizeChildRotation;
	/// <summary>
	/// Zero gives every child an equal chance; a larger value adds that many extra draw entries per
	/// runCount step to children run less often.
	/// </summary>
	public int evenSpreadFactor;
	public int evenSpreadMemory = 4;
	/// <summary>
	/// Limits a freshly drawn rotation to within 45 degrees of 0 or of 180.
	/// </summary>
	public bool restrictAngle;

	List<ScriptObject> randomScriptObjectHelperList = new List<ScriptObject>();

	public Act() {
		script = new List<ScriptObject>();
	}

	public Act(int firstRound, int lastRound = -1) {
		script = new List<ScriptObject>();
		Build(firstRound, lastRound);
	}

	public Act(Act copy) {
		Build(copy);
	}

	public void Build(int firstRound, int lastRound = -1) {
		this.firstRound = firstRound;
		this.lastRound = lastRound;
	}

	public void Build(Act copy) {
		this.baseDuration = copy.baseDuration;
		this.startTime = copy.startTime;
		this.firstRound = copy.firstRound;
		this.lastRound = copy.lastRound;
		this.type = copy.type;
		this.time = copy.time;
		this.randomizeChildRotation = copy.randomizeChildRotation;
		this.spawnDuration = copy.spawnDuration;
		this.evenSpreadFactor = copy.evenSpreadFactor;
		this.evenSpreadMemory = copy.evenSpreadMemory;
		this.restrictAngle = copy.restrictAngle;

		// Children are added by reference, so the copy shares its child objects, and their
		// runCount, with the source; a child that is neither Act nor Cue makes the cast throw
		// InvalidCastException.
		script = new List<ScriptObject>(copy.script.Count);
		for (int i = 0; i < copy.script.Count; i++) {
			ScriptObject obj = copy.script[i];
			if (obj is Act) {
				script.Add((Act)obj);
			}
			else {
				script.Add((Cue)obj);
			}
		}
	}

	public void Add(ScriptObject s) {
		this.script.Add(s);
	}

	public void Add(float time, ScriptObject s) {
		s.time = time;
		this.script.Add(s);
	}

	/// <summary>
	/// Returns a uniform pick when evenSpreadFactor is 0; otherwise fills the helper list with each
	/// child repeated by a weight that falls as its runCount rises, then picks one entry.
	/// </summary>
	public ScriptObject GetRandomScriptObject() {
		if (evenSpreadFactor == 0) {
			return script[Random.Range(0, script.Count)];
		}

		// order them by run counts
		script = script.OrderBy(x => x.runCount).ToList();

		// find objects we don't want to spawn {script[..toNotSpawn]}
		int toNotSpawn = evenSpreadMemory > 0 ? Mathf.Max(script.Count - evenSpreadMemory, 0) : 0;
		int currentIndex = toNotSpawn;

		// find how many of the spawned objects except from the last will have a run difference of 1
		int changePoints = toNotSpawn;
		for (int i = toNotSpawn + 1; i < script.Count; i++) {
			if (script[i].runCount > script[i-1].runCount) {
				changePoints++;
			}
		}

		// how many different run count differences with run diff of one
		int changeCount = changePoints - currentIndex;

		// add main objects
		for (int i = 0; i <= toNotSpawn; i++) {
			ScriptObject s = script[i];

			long minSpawn = 1 + changeCount * evenSpreadFactor;
			
			for (int j = 0; j < minSpawn; j++) {
				randomScriptObjectHelperList.Add(s);
			}
		}

		// add oberser objects with changes
		int alreadySpawned = toNotSpawn;
		for (int i = toNotSpawn + 1; i < script.Count; i++) {
			ScriptObject s = script[i];

			if (s.runCount > script[i-1].runCount) {
				alreadySpawned++;
			}

			// Each runCount rise past toNotSpawn lowers the weight by evenSpreadFactor. With
			// factor 2, memory 4 and sorted runCounts 0,0,1,1,2: toNotSpawn 1 and changeCount 2,
			// so the weights are 5,5,3,3,1 and the two least-run children fill 10 of 17 entries.
			long mySpawn = 1 + (changeCount - (alreadySpawned - currentIndex)) * evenSpreadFactor;

			for (int j = 0; j < mySpawn; j++) {
				randomScriptObjectHelperList.Add(s);
			}
		}

		// pick random
		int index = Random.Range(0, randomScriptObjectHelperList.Count);
		ScriptObject sc = randomScriptObjectHelperList[index];
		randomScriptObjectHelperList.Clear();
		return sc;
	}
}

public class Cue : ScriptObject {

	public int shape;
	public SpawnManager.Mass mass;
	/// <summary>
	/// Degrees around the spawn circle, 0 at the top and counterclockwise; negated when the run is
	/// mirrored.
	/// </summary>
	public float positionAngle;
	public float positionMagnitude;
	public float rotation;
	public Vector2 moveDirection;
	public float moveSpeed;
	public Vector2 scale;
	public float angularVelocity;
	public bool randomiseRotation;

	public Cue() {

	}

	public Cue(float time, int shape,
			float positionAngle, float positionMagnitude,
			float rotation,
			Vector2 moveDirection, float moveSpeed,
			Vector2 scale,
			SpawnManager.Mass mass,
			float angularVelocity = 0,
			bool randomiseRotation = false) {
		Build(time, shape, positionAngle, positionMagnitude, rotation, moveDirection, moveSpeed, scale, mass, angularVelocity, randomiseRotation);
	}

	/// <summary>
	/// time is an offset from the act's start in a Timed parent and the wait before the next draw
	/// in a Random parent.
	/// </summary>
	public void Build(float time, int shape,
			float positionAngle, float positionMagnitude,
			float rotation,
			Vector2 moveDirection, float moveSpeed,
			Vector2 scale,
			SpawnManager.Mass mass,
			float angularVelocity = 0,
			bool randomiseRotation = false) {
		
		this.shape = shape;
		this.mass = mass;
		this.positionAngle = positionAngle;
		this.positionMagnitude = positionMagnitude;
		this.rotation = rotation;
		this.moveDirection = moveDirection;
		this.moveSpeed = moveSpeed;
		this.scale = scale;
		this.angularVelocity = angularVelocity;

		this.time = time;
		this.randomiseRotation = randomiseRotation;
	}
}

/// <summary>
/// Builds the acts StandardSpawnManager draws from. Each call makes new objects, since run counts
/// live on them. Round 0 keeps list order: 0 normal, 1 light and 2 heavy are the tutorial waves,
/// and the playground runs 1, 3, 5, 6 and 9.
/// </summary>
public class Script {

	public static List<Act> BuildActs() {
		List<Act> acts = new List<Act>();

		// positionMagnitude 1 is the spawn edge; down moves a cue at angle 0 toward the centre.
		Vector2 down = new Vector2(0, -1);
		Act act;

		// 0: normal wave, two rows of quads
		act = new Act(0);
		act.Add(new Cue(0, 0, -20, 1, 0, down, 2, new Vector2(1.5f, 1.5f), SpawnManager.Mass.Normal));
		act.Add(new Cue(0, 0, 0, 1, 0, down, 2, new Vector2(1.5f, 1.5f), SpawnManager.Mass.Normal));
		act.Add(new Cue(0, 0, 20, 1, 0, down, 2, new Vector2(1.5f, 1.5f), SpawnManager.Mass.Normal));
		act.Add(new Cue(1.5f, 0, -10, 1, 0, down, 2, new Vector2(1.5f, 1.5f), SpawnManager.Mass.Normal));
		act.Add(new Cue(1.5f, 0, 10, 1, 0, down, 2, new Vector2(1.5f, 1.5f), SpawnManager.Mass.Normal));
		act.type = Act.Type.Timed;
		// The last row spawns at 1.5 s, yet the slot stays booked for 3 s times the act time
		// multiplier.
		act.baseDuration = 3;
		acts.Add(act);

		// 1: light wave, small quads from every side
		act = new Act(0);
		// In a Random act this 0.3 is the wait, times the time multiplier, before the next draw
		// after this cue.
		act.Add(new Cue(0.3f, 0, 0, 1, 0, down, 2.5f, new Vector2(1, 1), SpawnManager.Mass.SuperLight));
		act.Add(new Cue(0.5f, 0, 0, 1, 0, down, 2, new Vector2(1.5f, 1.5f), SpawnManager.Mass.Light));
		act.Add(new Cue(0.3f, 0, 0, 1, 0, down, 3, new Vector2(0.5f, 2), SpawnManager.Mass.SuperLight, 0, true));
		act.type = Act.Type.Random;
		act.randomizeChildRotation = true;
		// Drawing stops at 4 s; the rest of the scaled 5 s spawns nothing.
		act.spawnDuration = 4;
		act.baseDuration = 5;
		acts.Add(act);

		// 2: heavy wave, a wall then two blocks
		act = new Act(0);
		act.Add(new Cue(0, 0, 0, 1, 0, down, 1.5f, new Vector2(3, 1), SpawnManager.Mass.Immovable));
		act.Add(new Cue(1.5f, 0, -25, 1, 0, down, 2, new Vector2(1.5f, 1.5f), SpawnManager.Mass.Heavy));
		act.Add(new Cue(1.5f, 0, 25, 1, 0, down, 2, new Vector2(1.5f, 1.5f), SpawnManager.Mass.Heavy));
		act.type = Act.Type.Timed;
		// The wall waits 1 s times the multiplier, and the slot reserves (3 + 1) times the
		// multiplier.
		act.startTime = 1;
		act.baseDuration = 3;
		acts.Add(act);

		// 3: train of quads along one line
		act = new Act(0);
		for (int i = 0; i < 5; i++) {
			act.Add(new Cue(i * 0.4f, 0, 0, 1, 0, down, 3, new Vector2(1, 1), SpawnManager.Mass.Normal));
		}
		act.type = Act.Type.Timed;
		act.baseDuration = 2.5f;
		acts.Add(act);

		// 4: spinning bar
		act = new Act(0);
		act.Add(new Cue(0, 0, 0, 1, 0, down, 1.5f, new Vector2(4, 0.5f), SpawnManager.Mass.Heavy, 90));
		act.type = Act.Type.Timed;
		act.baseDuration = 2;
		acts.Add(act);

		// 5: bars closing in from four sides
		act = new Act(0);
		act.Add(new Cue(0, 0, 0, 1, 0, down, 2, new Vector2(2, 0.5f), SpawnManager.Mass.Light));
		// Angle 90 puts the cue on the left and (1, 0) heads right, so each of the four bars moves
		// toward the centre; mirroring flips angle and x direction together.
		act.Add(new Cue(0, 0, 90, 1, 90, new Vector2(1, 0), 2, new Vector2(2, 0.5f), SpawnManager.Mass.Light));
		act.Add(new Cue(0, 0, 180, 1, 180, new Vector2(0, 1), 2, new Vector2(2, 0.5f), SpawnManager.Mass.Light));
		act.Add(new Cue(0, 0, 270, 1, 270, new Vector2(-1, 0), 2, new Vector2(2, 0.5f), SpawnManager.Mass.Light));
		act.type = Act.Type.Timed;
		act.baseDuration = 2;
		acts.Add(act);

		// 6: crossfire of bars and quads from every side
		act = new Act(0);
		act.Add(new Cue(0.6f, 0, 0, 1, 0, down, 2.5f, new Vector2(0.5f, 3), SpawnManager.Mass.Normal, 0, true));
		act.Add(new Cue(0.4f, 0, 0, 1, 0, down, 3, new Vector2(1, 1), SpawnManager.Mass.Normal));
		act.type = Act.Type.Random;
		act.randomizeChildRotation = true;
		act.spawnDuration = 3;
		act.baseDuration = 4;
		acts.Add(act);

		// 7: a gate of heavy blocks, a light quad through the gap
		act = new Act(0);
		act.Add(new Cue(0, 0, -22, 1, 0, down, 1.5f, new Vector2(2, 2), SpawnManager.Mass.Heavy));
		act.Add(new Cue(0, 0, 22, 1, 0, down, 1.5f, new Vector2(2, 2), SpawnManager.Mass.Heavy));
		act.Add(new Cue(1, 0, 0, 1, 0, down, 2.5f, new Vector2(1, 1), SpawnManager.Mass.Light));
		act.type = Act.Type.Timed;
		act.baseDuration = 2.5f;
		acts.Add(act);

		// 8: rain of tiny quads from one side, spread evenly
		act = new Act(0);
		for (int i = -2; i <= 2; i++) {
			// Angles -30, -15, 0, 15 and 30; evenSpreadFactor 2 tilts draws toward the angles used
			// least.
			act.Add(new Cue(0.15f, 0, i * 15, 1, 0, down, 3, new Vector2(0.5f, 0.5f), SpawnManager.Mass.SuperLight));
		}
		act.type = Act.Type.Random;
		act.evenSpreadFactor = 2;
		act.spawnDuration = 3;
		act.baseDuration = 4;
		acts.Add(act);

		// 9: two bars spinning opposite ways, then a quad
		act = new Act(0);
		act.Add(new Cue(0, 0, -15, 1, 0, down, 1.5f, new Vector2(3, 0.5f), SpawnManager.Mass.Heavy, 120));
		act.Add(new Cue(0, 0, 15, 1, 0, down, 1.5f, new Vector2(3, 0.5f), SpawnManager.Mass.Heavy, -120));
		act.Add(new Cue(1, 0, 0, 1, 0, down, 2.5f, new Vector2(1, 1), SpawnManager.Mass.Normal));
		act.type = Act.Type.Timed;
		act.baseDuration = 2.5f;
		acts.Add(act);

		// round 2: fast train of light quads
		act = new Act(2);
		for (int i = 0; i < 6; i++) {
			act.Add(new Cue(i * 0.25f, 0, 0, 1, 0, down, 4, new Vector2(1, 1), SpawnManager.Mass.Light));
		}
		act.type = Act.Type.Timed;
		act.baseDuration = 2;
		acts.Add(act);

		// rounds 4 to 6: two staggered walls
		act = new Act(4, 6);
		for (int i = -2; i <= 2; i++) {
			act.Add(new Cue(0, 0, i * 20, 1, 0, down, 2, new Vector2(1.5f, 1.5f), SpawnManager.Mass.Normal));
		}
		for (int i = -2; i < 2; i++) {
			act.Add(new Cue(1.5f, 0, i * 20 + 10, 1, 0, down, 2, new Vector2(1.5f, 1.5f), SpawnManager.Mass.Normal));
		}
		act.type = Act.Type.Timed;
		act.baseDuration = 3;
		acts.Add(act);

		// round 6: heavy crossfire
		act = new Act(6);
		act.Add(new Cue(0.7f, 0, 0, 1, 0, down, 2.5f, new Vector2(1, 2), SpawnManager.Mass.Heavy, 0, true));
		act.Add(new Cue(1, 0, 0, 1, 0, down, 2, new Vector2(1, 1), SpawnManager.Mass.Immovable));
		act.type = Act.Type.Random;
		act.randomizeChildRotation = true;
		act.spawnDuration = 4;
		act.baseDuration = 5;
		acts.Add(act);

		// round 8: long immovable spinner
		act = new Act(8);
		act.Add(new Cue(0, 0, 0, 1, 0, down, 1.2f, new Vector2(6, 0.5f), SpawnManager.Mass.Immovable, 60));
		act.type = Act.Type.Timed;
		act.startTime = 1;
		act.baseDuration = 3;
		acts.Add(act);

		return acts;
	}
}
