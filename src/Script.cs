using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A script of Cues and nested Acts. Timed acts run entries at their times, and Random acts pick
/// entries repeatedly.
/// </summary>
public class Act : ScriptObject {

	public enum Type {
		Timed,
		Random
	}

	public Type type;
	public List<ScriptObject> script;
	public float baseDuration;
	public float spawnDuration;
	public float startTime;
	public int firstRound;
	public int lastRound = -1;
	public bool randomizeChildRotation;
	public int evenSpreadFactor;
	public int evenSpreadMemory = 4;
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

		// Shallow copy: the child objects are shared with the source, including their run counts.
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
	/// With evenSpreadFactor above 0, entries that have run less get more tickets in the draw. Each
	/// run count step below the highest adds evenSpreadFactor extra tickets. For example, with
	/// counts 0, 0, 1 and a factor of 2, the weights are 3, 3, 1.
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

			// Uses long because the product can grow with the factor.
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
