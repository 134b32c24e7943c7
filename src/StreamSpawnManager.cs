/*
 * Spawns falling obstacles in endless waves: Init lays out 11 spawn points along the top of the
 * view, and enabling starts a chain that runs a copy of a random active act for waveDuration
 * seconds, whose final callback starts the next wave while isSpawning holds. RunScriptObject
 * spawns cues at once through RunCue and runs acts as timed or random coroutines that can nest.
 * actTimeMultiplier, lowered by Update, scales every wait and the launch impulse. Difficulty steps
 * cycle through the ring colours and rebuild the act set each time the cycle wraps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class StreamSpawnManager : SpawnManager 
{
	private const float startTimeMultiplier = 1f;

	private List<Transform> spawnLocations;

	public GameObject[] objectPrefabs;

	private bool isSpawning = false;
	
	public float rectPadding = 0.0f;

	public static Rect spawnRect;

	private float waveDuration = 6.0f;
	private IEnumerator waveRoutine;
	
	//Acts - We store all possible streams, and the ones that are currently available
	private List<StreamAct> activeActs = new List<StreamAct>();
	private List<StreamAct> unusedActs;

	//times multiplies timer stuff in acts (less value means faster spawns)
	private float actTimeMultiplier = 1;

	//Difficulty
	private int currentDifficulty = 0;
	private int currentAbsDifficulty = 0;

	private int loop = 0; //how often did we return to the beginning

	override protected void Init ()
	{
		//Get our screen dimensions
		float unitHeight = Camera.main.orthographicSize * 2;
		// For an orthographic camera the visible height is twice orthographicSize and the width
		// follows the screen aspect: size 5 on 1920x1080 gives 10 by about 17.8 units.
		float unitWidth = unitHeight * Screen.width / Screen.height;
		
		spawnRect = new Rect(-rectPadding - unitWidth / 2, -rectPadding - unitHeight / 2, unitWidth + 2 * rectPadding, unitHeight + 2 * rectPadding);
		
		float distance = spawnRect.height / 2;
		float spawnPointSpacing = 0.34f;
		
		spawnLocations = new List<Transform>();

		Transform spawnPoints = new GameObject().transform;
		spawnPoints.name = "Spawn Points";
		//Create 11 spawn locations
		for (int j = -5; j<6; j++)
		{
			Transform spawnLocation = new GameObject().transform;
			spawnLocation.parent = spawnPoints;
			// j runs from -5 to 5, so the 11 points sit at x = -1.7 to 1.7 in 0.34 steps on the
			// rect's top edge; index 0 is leftmost, so a cue's spawnPosition must be 0 to 10.
			spawnLocation.position = new Vector2(j * spawnPointSpacing, distance);
			spawnLocation.up = new Vector2(0,-1); //point downwards
			spawnLocation.name = "Spawn Point";
			spawnLocations.Add(spawnLocation);
		}

	}


	override public void Prepare ()
	{
		SetDifficulty (0);
	}

	void Update () { 

		if (!isSpawning)
			return;

		// Equals 1 when timeSpentInCircle is 0 and 0.2 from 600 on, giving shorter gaps and
		// stronger launches the longer the player stays in the circle; it changes only while
		// spawning.
		actTimeMultiplier = 0.2f + 0.8f * (Mathf.Max (600 - GameManager.timeSpentInCircle, 0) / 600);
		
	}


	void StartSpawning ()
	{
		Debug.Log ("StartSpawning");
		StartRandomSpawnRoutine ();

	}

	
	void StartRandomSpawnRoutine ()
	{
		// The callback is passed as finalCallback, so the next wave starts only after the whole
		// act, end pause included, has finished.
		StreamAct randomAct = RandomAct (0);
		waveRoutine = RunScriptObject(randomAct, null, 0, waveDuration, null, delegate (ScriptObject obj) {

			//schedule next wave
			if(isSpawning)
				StartRandomSpawnRoutine();
			});
	}

	StreamAct RandomAct(int level)
	{
		// Runs a copy so currentTime, which the runners add to on the act itself, starts at 0 and
		// nested acts are cloned; cues stay shared with the stored act. activeActs must hold at
		// least one act.
		return new StreamAct (activeActs[UnityEngine.Random.Range(0,activeActs.Count)]);
	}

	IEnumerator RunScriptObject(ScriptObject obj, StreamAct parent, float delay, float duration, Action<ScriptObject> delayCallback = null, Action<ScriptObject> finalCallback = null)
	{
		obj.WasRun();
		IEnumerator routine = null;

		if (obj is StreamCue) {
			if(delayCallback != null)
				delayCallback(obj);

			RunCue((StreamCue)obj, parent);

			if(finalCallback != null)
				finalCallback(obj);

		} else if (obj is StreamAct) {
			StreamAct act = (StreamAct)obj;

			if(act.type == StreamAct.Type.Timed){
				routine = RunTimedAct(act, delay, duration, delayCallback:delayCallback ,finalCallback: finalCallback );
				StartCoroutine(routine);
			} else if(act.type == StreamAct.Type.Random){
				routine = RunRandomAct(act, delay, duration, delayCallback:delayCallback, finalCallback: finalCallback );
				StartCoroutine(routine);
			}
		}
		
		return routine;
	}

	

	/// <summary>
	/// Plays the script in list order, treating each entry's scaled time as its offset from the
	/// start of the current pass, then starts a new pass after the end pause. It stops once the
	/// next entry would fall at or after duration, waits endPause, resets run counts and calls
	/// finalCallback.
	/// </summary>
	IEnumerator RunTimedAct (StreamAct act, float delay, float duration, Action<ScriptObject> delayCallback = null, Action<ScriptObject> finalCallback = null)
	{
		if(delay > 0)
			yield return new WaitForSeconds(delay);

		if(delayCallback != null)
			delayCallback(act);

		int nextIndex = 0;
		float loopTime = 0;
		while (act.currentTime < duration) {

			act.currentTime += Time.deltaTime;
			loopTime += Time.deltaTime;


			ScriptObject o = act.script[nextIndex];
			while(o.time * actTimeMultiplier <= loopTime){
				RunScriptObject(o, act, 0, waveDuration);
				nextIndex = (nextIndex + 1) % act.script.Count;

				if(nextIndex == 0){
					if(act.endPause > 0){

						// Overshoot past the last entry comes off the pause: endPause 0.5, time 2,
						// loopTime 2.1 and multiplier 1 give a 0.4 second wait.
						float endPauseTimer = act.endPause * actTimeMultiplier - (loopTime - o.time * actTimeMultiplier);
						yield return new WaitForSeconds(endPauseTimer);
						yield return null;
					}
					loopTime = 0;
				}

				o = act.script[nextIndex];
			}

			float timeTillNextEvent = o.time * actTimeMultiplier - loopTime;
			if(act.currentTime + timeTillNextEvent >= duration)
				break;
			yield return null;
		}

		if (act.endPause > 0) {
			float endPauseTimer = act.endPause * actTimeMultiplier;
			while(endPauseTimer > 0){
				yield return null;
				endPauseTimer -= Time.deltaTime;
			}
		}
		
		//reset run-counts:
		foreach(ScriptObject obj in act.script)
			obj.runCount = 0;

		if(finalCallback != null)
			finalCallback(act);

	}

	/// <summary>
	/// Runs one weighted pick at once, then another each time the last pick's scaled time has
	/// counted down, until the next pick would land at or after duration: with duration 6,
	/// multiplier 1 and every time 1, picks run at about 0, 1, 2, 3, 4 and 5 seconds.
	/// </summary>
	IEnumerator RunRandomAct (StreamAct act, float delay, float duration, Action<ScriptObject> delayCallback = null, Action<ScriptObject> finalCallback = null)
	{

		if(delay > 0)
			yield return new WaitForSeconds(delay);

		if(delayCallback != null)
			delayCallback(act);

		ScriptObject current = act.GetRandomScriptObject ();
		float objectTimer = current.time * actTimeMultiplier;

		//run one at the start
		if(current is StreamAct){
			// WasRun goes to the entry held in act.script, since RunScriptObject applies it only
			// to the copy it is given.
			current.WasRun();
			RunScriptObject(new StreamAct((StreamAct)current), act, 0, waveDuration);
		} else {
			RunScriptObject(current, act, 0, waveDuration);
		}
		
		while (act.currentTime < duration) {
			
			act.currentTime += Time.deltaTime;
			objectTimer -= Time.deltaTime;

			if(objectTimer <= 0){
				//run something
				current = act.GetRandomScriptObject();
				objectTimer = current.time * actTimeMultiplier;
				if(current is StreamAct){
					current.WasRun();
					RunScriptObject(new StreamAct((StreamAct)current), act, 0, waveDuration);
				} else {
					RunScriptObject(current, act, 0, waveDuration);
				}
			}

			float timeTillNextEvent = objectTimer;
			if(act.currentTime + timeTillNextEvent >= duration)
				break;
			yield return null;
		}

		if (act.endPause > 0) {
			float endPauseTimer = act.endPause * actTimeMultiplier;
			while(endPauseTimer > 0){
				yield return null;
				endPauseTimer -= Time.deltaTime;
			}
		}

		//reset run-counts:
		foreach(ScriptObject obj in act.script)
			obj.runCount = 0;
			
		if(finalCallback != null)
			finalCallback(act);
	}

	
		
	void RunCue (StreamCue cue, StreamAct currentAct)
	{	
		Obstacle newObstacle = ObtainObstacle(cue.mass);
		Transform spawnLocation = spawnLocations[cue.spawnPosition];
		
		Vector2 position = spawnLocations[cue.spawnPosition].position;

		// Centre height of spawnRect, added to both x and y; Init centres the rect on the origin,
		// so with yMin -5 and height 10 this is 0.
		float rectOffset = spawnRect.yMin + spawnRect.height / 2.0f;

		position.x += rectOffset;
		position.y += rectOffset;

		newObstacle.obstacleTransform.position = position;
		
		// Impulse along the spawn point's downward up vector, scaled by body mass and divided by
		// actTimeMultiplier: mass 2 at multiplier 0.5 gives (0, -4).
		Vector2 force = spawnLocation.up * newObstacle.body.mass / actTimeMultiplier; 
		
		newObstacle.SetMoveForce(force);
		newObstacle.body.AddForce(force, ForceMode2D.Impulse);


		newObstacle.obstacleTransform.localScale = cue.scale;
		newObstacle.body.angularVelocity = cue.angularVelocity;
		
		Quaternion rotation = new Quaternion();
		rotation.eulerAngles = new Vector3 (0, 0, cue.randomiseRotation ? UnityEngine.Random.value * 360.0f : cue.rotation);
		newObstacle.obstacleTransform.rotation = rotation;
		
		newObstacle.DidSpawn ();
		
	}
	
	override public void Enable(bool enable = true)
	{
		isSpawning = enable;
		// The running wave stops, so its final callback can't start a second chain once spawning
		// is enabled again.
		if (waveRoutine != null)
			StopCoroutine (waveRoutine);
		if (enable)
			StartSpawning ();
	}

	public override void SetDifficulty (int d)
	{
	
		BuildActs ();
		currentDifficulty = 0;
		currentAbsDifficulty = 0;
		actTimeMultiplier = startTimeMultiplier;
		loop = 0;
		
		for (int i = 0; i < d; i++) {
			DifficultyUp ();
		}
		
	}

	public override void DifficultyUp ()
	{
		currentAbsDifficulty++;
		currentDifficulty++;
		// Wraps at the number of ring colours: with 4 colours the fourth step returns to 0,
		// rebuilds the acts and counts one loop, while currentAbsDifficulty keeps rising.
		currentDifficulty %= GameManager.singleton.ringManager.colorNames.Length;
		if (currentDifficulty == 0) {
			BuildActs(); //rebuild acts to get the new ones
			loop++;
		}
	}

	void BuildActs ()
	{
		activeActs.Clear();
		unusedActs = StreamScript.BuildActs();

		// Removal runs in a second pass because changing unusedActs while enumerating it would
		// throw.
		foreach (StreamAct act in unusedActs)
		{
			if(act.firstRound == 0)
				activeActs.Add(act);
		}
		foreach (StreamAct act in activeActs)
		{
			unusedActs.Remove(act);
		}
		
		Debug.Log ("Build Acts: " + currentAbsDifficulty + ", " + currentDifficulty + ", active acts: " + activeActs.Count);
	}

	public override void HurtBoss ()
	{

	}

	public override void EnterBossMode(bool startReadyToMove = false)
	{

		
	}
	
	public override void LeaveBossMode()
	{
	}

	public override bool IsInBossMode()
	{
		return false;
	}
	
}
