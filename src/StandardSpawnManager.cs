/*
 * Four spawn slots each run one act at a time, queued one after another on the shared countdown
 * timeTillEndOfSchedule; a finished act refills its slot while spawning is enabled. Acts run as
 * coroutines that spawn Cues through RunCue, which places each on a circle around the centre and
 * gives it an impulse, turned and mirrored per act run. Difficulty steps add and drop active acts,
 * shorten act and quick-cue timing and rebuild all acts when the round wraps. Boss mode stops
 * every coroutine and frees the slots until LeaveBossMode restarts them. A quick-cue routine and,
 * in vampire mode, a pickup routine run beside the slots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class StandardSpawnManager : SpawnManager {

	public static StandardSpawnManager singleton;

	public GameObject[] objectPrefabs;

	/// <summary>
	/// Number of slots; the four slot arrays hold one entry per slot id.
	/// </summary>
	private int spawnRoutineQueueLength = 4;
	private bool isSpawning = false;

	public static Rect screenRect, spawnRect, destroyRect, playingRect;

	/// <summary>
	/// 	The width and height the obects will be spawned outside the camera view
	/// 	and the additional width and height of the recycling rectangle.
	/// </summary>
	public float rectPadding;

	[Header("Difficulty")]
	private float startTimeMultiplier = 1;
	public GameObject bossPrefab;
	/// <summary>
    /// The boss instance in the game.
    /// </summary>
	[HideInInspector]
	public Boss boss;
	private bool isInBossMode = false;
	
	public float bombRatio = 0.4f;

	#region pickups

	[Header("Vampire Pickups")]
	private IEnumerator pickupRoutine;
	
	float pickupSpawnTime = 5f;
	float smallPickupChance = 0.2f;

	#endregion Pickups

	#region acts

	ObjectPool<ActRunInstance> actRunInstancePool;

	List<Act> activeActs = new List<Act>();
	List<Act> unusedActs;

	private static List<Act> toRemove = new List<Act>();

	/// <summary>
	/// Seconds until the last act queued in any slot ends: Update counts it down,
	/// StartRandomSpawnRoutine extends it and ReplaceWaitingActs shrinks it; it goes negative once
	/// the queue has run out.
	/// </summary>
	float timeTillEndOfSchedule;

	System.Collections.IEnumerator[] mainSpawnRoutines;
	float[] mainSpawnDuration;
	/// <summary>
	/// False while a slot's act still waits out its start delay; only such slots are swapped by
	/// ReplaceWaitingActs.
	/// </summary>
	bool[] mainSpawnRunning;
	ActRunInstance[] mainSpawnActs;

	bool isSpawningPickups = false;

	#region Difficulty

	/// <summary>
	/// Starts at startTimeMultiplier and drops 0.1 per difficulty step to no less than 0.8; scales
	/// act start delays and lengths.
	/// </summary>
	private float actTimeMultiplier;
	/// <summary>
	/// speedMultiplier shortens Timed child offsets and Random draw waits and raises cue speed;
	/// durationMultiplier shortens only slot scheduling times.
	/// </summary>
	private float speedMultiplier = 1;
	private float durationMultiplier = 1;

	private float startSpeedMultiplier = 1;
	private float startDurationMultiplier = 1;

	/// <summary>
	/// currentDifficulty wraps at the number of ring colours, currentAbsDifficulty keeps counting,
	/// and loop counts the wraps.
	/// </summary>
	private int currentDifficulty;
	private int currentAbsDifficulty;
	private int loop;

	#endregion Difficulty

	#region QuickCues

	float minQuickCueTime = 2;
	float quickCueTimeSpread = 5;
	Mass quickCueMass;

	float timeUntilNextQuickCue;

	private IEnumerator quickActRoutine;

	#endregion QuickCues

	#endregion acts
	
	protected override void Init() {
		singleton = this;

		float height = Camera.main.orthographicSize * 2;
		// With orthographicSize 5 at 1920 by 1080, height is 10 and width about 17.78; with
		// rectPadding 2, spawnRect spans -10.89..10.89 by -7..7.
		float width = height * Screen.width / Screen.height;

		screenRect = new Rect(0, 0, width, height);

		// move rect x and y by -width/2 and -height/2 to center circle on 0
		spawnRect = new Rect(-rectPadding - width/2, -rectPadding - height/2, width + rectPadding * 2, height + rectPadding * 2);

		destroyRect = new Rect();
		destroyRect.width = spawnRect.width + 10;
		destroyRect.height = spawnRect.height + 10;
		destroyRect.center = spawnRect.center;

		playingRect = new Rect();
		playingRect.width = width - 1.5f;
		playingRect.height = height - 1.5f;
		playingRect.center = spawnRect.center;
	}

	public override void Prepare() {
		actRunInstancePool = new ObjectPool<ActRunInstance>(10, false);

		SetDifficulty(0);
	}
	
	// Update is called once per frame
	void Update () {
		if (!isSpawning) {
			return;
		}

		timeTillEndOfSchedule -= Time.deltaTime;

		// Starts pickups once; isSpawningPickups then stays true, so later frames do not restart
		// them.
		if (GameManager.IsInVampireMode() && !isSpawningPickups && GameManager.gameOverTimeRatio < 1) {
			StartSpawningPickups();
		}
	}

	/// <summary>
    /// Enables the spawning of cues.
    /// </summary>
    /// <param name="enable">A value indicating whether the cues should be spawned or not.</param>
	public override void Enable(bool enable = true) {
		isSpawning = enable;

		if (enable) {
			StartSpawning();
		}
		else {
			// Stops what StartSpawning started and frees the slot acts, so nothing spawns while
			// disabled and no old act refills a slot after spawning is enabled again. In boss mode
			// the slots are empty.
			if (quickActRoutine != null) { StopCoroutine(quickActRoutine); }
			if (pickupRoutine != null) { StopCoroutine(pickupRoutine); }
			if (mainSpawnActs != null && !isInBossMode) {
				for (int i = 0; i < spawnRoutineQueueLength; i++) {
					StopCoroutine(mainSpawnRoutines[i]);
					FreeActRunInstance(mainSpawnActs[i]);
				}
			}
			mainSpawnRunning = null;
			mainSpawnActs = null;
		}
	}

	private void StartSpawning() {
		Debug.Log("StartSpawning");

		timeTillEndOfSchedule = 0;

		mainSpawnRoutines = new IEnumerator[spawnRoutineQueueLength];
		mainSpawnDuration = new float[spawnRoutineQueueLength];
		mainSpawnRunning = new bool[spawnRoutineQueueLength];
		mainSpawnActs = new ActRunInstance[spawnRoutineQueueLength];

		if (!isInBossMode) {
			// Slots queue one after another: with multiplier 1, act 0 (start 0, length 3) gets
			// delay 0 and moves the end to 3, then act 2 (start 1, length 3) gets delay 4 and
			// moves it to 7.
			for (int i = 0; i < spawnRoutineQueueLength; i++) {
				StartRandomSpawnRoutine(i);
			}
		}

		// quick acts
		if (quickActRoutine != null) { StopCoroutine(quickActRoutine); }
		quickActRoutine = QuickActRoutine();
		StartCoroutine(quickActRoutine);

		// vampire mode
		if (GameManager.IsInVampireMode()) {
			// give a push if mid-game
			if (isSpawningPickups) {
				StartSpawningPickups();
			}
		}
	}

	public void StartSpawningPickups() {
		if (pickupRoutine != null) { StopCoroutine(pickupRoutine); }
		pickupRoutine = PickupRoutine();
		StartCoroutine(pickupRoutine);
		isSpawningPickups = true;
	}

	private void StartRandomSpawnRoutine(int id) {
		// find random acts until we get one that would start before the 
		// current spawn run has finished, while any active act still can
		Act act = RandomAct(0);
		// When the queue end has already passed and this act's startTime cannot make up the lag,
		// another act is drawn, but only while some active act could; otherwise the pick stands
		// and its negative delay makes it start at once.
		while (timeTillEndOfSchedule + act.startTime < 0 && activeActs.Exists(a => timeTillEndOfSchedule + a.startTime >= 0)) {
			act = RandomAct(0);
		}
		
		// Local value hiding the field. With the field at 0.9, durationMultiplier 1, act 2 (start
		// 1, length 3) and a queue end of 2, the delay is 2.9, the length 3.6 and the new end 5.6.
		float actTimeMultiplier = this.actTimeMultiplier / durationMultiplier;
		float actStartTime = timeTillEndOfSchedule + act.startTime * actTimeMultiplier;
		float actDuration = (act.baseDuration + act.startTime) * actTimeMultiplier;
		timeTillEndOfSchedule += actDuration;

		// The slot is marked waiting before the act starts: with no delay, RunScriptObject runs
		// the start callback at once.
		mainSpawnRunning[id] = false;
		ActRunInstance instance = RunScriptObject(act, null, actStartTime, 
			a => {
				mainSpawnRunning[id] = true;
			},
			a => {
				// Refills the slot when its act finishes, only while spawning; a Timed act
				// finishes when its last child spawns.
				if (isSpawning) {
					StartRandomSpawnRoutine(id);
				}
			}
		);
		mainSpawnRoutines[id] = instance.routine;
		mainSpawnDuration[id] = actDuration;
		mainSpawnActs[id] = instance;
	}

	public void RunTutorialAct(int index) {
		// Runs outside the slots with no callbacks, so the slot queue is untouched; the index
		// follows activeActs order.
		Act act = activeActs[index];
		RunScriptObject(act, null);
	}

	/// <summary>
	/// A Cue spawns at once, with both callbacks fired back to back, and null is returned; an Act
	/// gets a pooled instance and a coroutine, and the instance, holding that routine, is returned.
	/// </summary>
	private ActRunInstance RunScriptObject(ScriptObject obj, ActRunInstance parent, float delay = 0f, System.Action<ScriptObject> delayCallback = null, System.Action<ScriptObject> finalCallback = null) {
		obj.WasRun();

		IEnumerator routine = null;
		ActRunInstance instance = null;

		if (obj is Cue) {
			if (delayCallback != null) {
				delayCallback(obj);
			}

			RunCue((Cue)obj, parent);

			if (finalCallback != null) {
				finalCallback(obj);
			}
		}
		else if (obj is Act) {
			Act act = (Act)obj;

			instance = ObtainActRunInstance(act);

			// if the parent doesn't want to randomize his children's rotation, just take it over
			if (parent != null && !parent.act.randomizeChildRotation) {
				instance.rotation = parent.rotation;
				instance.reflectionMultiplier = parent.reflectionMultiplier;
			}
			// else create a new one
			else {
				if (act.restrictAngle) {
					float rand = Random.value;
					// rand 0.25 gives 0 and rand 0.75 gives 180; the two halves cover -45..45 and
					// 135..225 degrees.
					instance.rotation = rand < 0.5f ? -45 + rand * 180 : 135 + (rand - 0.5f) * 180;
				}
				else {
					instance.rotation = Random.value * 360;
				}

				instance.reflectionMultiplier = (Random.value < 0.5f ? -1 : 1);
			}

			if (act.type == Act.Type.Timed) {
				routine = InternalRunTimedAct(instance, delay, delayCallback, finalCallback);
				StartCoroutine(routine);
			}
			else if (act.type == Act.Type.Random) {
				routine = InternalRunRandomAct(instance, delay, delayCallback, finalCallback);
				StartCoroutine(routine);
			}
			instance.routine = routine;
		}

		return instance;
	}

	IEnumerator InternalRunTimedAct(ActRunInstance instance, float delay, System.Action<ScriptObject> delayCallback = null, System.Action<ScriptObject> finalCallback = null) {
		if (delay > 0) {
			yield return new WaitForSeconds(delay);
		}

		if (delayCallback != null) {
			delayCallback(instance.act);
		}

		while (instance.currentScriptIndex < instance.act.script.Count) {
			// Time advances before the check, so children at time 0 spawn on the first frame after
			// the delay; with speedMultiplier 1.25, act 0's second row at 1.5 s spawns at 1.2 s.
			instance.currentTime += Time.deltaTime;
			
			ScriptObject s = instance.act.script[instance.currentScriptIndex];

			// keep accessing new ones until they are for future times
			while (s.time / speedMultiplier <= instance.currentTime) {
				RunScriptObject(s, instance);
				instance.currentScriptIndex++;

				if (instance.currentScriptIndex >= instance.act.script.Count) {
					break;
				}

				s = instance.act.script[instance.currentScriptIndex];
			}

			// then wait until next objects is up
			yield return null;
		}
		
		foreach (ScriptObject s in instance.act.script) {
			s.runCount = 0;
		}

		if (finalCallback != null) {
			finalCallback(instance.act);
		}
		
		FreeActRunInstance(instance);
	}

	IEnumerator InternalRunRandomAct(ActRunInstance instance, float delay, System.Action<ScriptObject> delayCallback = null, System.Action<ScriptObject> finalCallback = null) {
		if (delay > 0) {
			yield return new WaitForSeconds(delay);
		}

		if (delayCallback != null) {
			delayCallback(instance.act);
		}

		var timeMultiplier = actTimeMultiplier/speedMultiplier;

		// Act 1 with actTimeMultiplier 0.9 and speedMultiplier 1 runs for 4.5 s.
		instance.duration *= timeMultiplier;

		if (instance.act.spawnDuration <= 0) {
			// Written into the Act itself, so the fallback holds for every later run of that
			// object.
			instance.act.spawnDuration = instance.act.baseDuration;
		}

		ScriptObject current = instance.act.GetRandomScriptObject();
		float objectTimer = current.time * timeMultiplier;

		if (current is Act) {
			current.WasRun();
			RunScriptObject(current, instance);
		}
		else {
			RunScriptObject(current, instance);
		}

		// Object spawnDuration is over but not yet the whole act
		while (instance.currentTime < instance.act.spawnDuration) {
			instance.currentTime += Time.deltaTime;
			objectTimer -= Time.deltaTime;
				
			if (objectTimer <= 0) {
				current = instance.act.GetRandomScriptObject();
				objectTimer = current.time * timeMultiplier;

				if (current is Act) {
					current.WasRun();
					RunScriptObject(current, instance);
				}
				else {
					RunScriptObject(current, instance);
				}
			}

			yield return null;
		}

		// Spawntime is now over, just wait until duration is over
		while (instance.currentTime < instance.duration) {
			instance.currentTime += Time.deltaTime;
			yield return null;
		}
		
		foreach (ScriptObject s in instance.act.script) {
			s.runCount = 0;
		}

		if (finalCallback != null) {
			finalCallback(instance.act);
		}

		FreeActRunInstance(instance);
	}
	
	public void SetSpeedMutipliers(float speed, float duration) {
		startSpeedMultiplier = speed;
		startDurationMultiplier = duration;

		speedMultiplier = startSpeedMultiplier;
		durationMultiplier = startDurationMultiplier;
	}

	public override void SetDifficulty(int d) {
		// Rebuilds acts, resets counters and multipliers, then replays d difficulty steps so act
		// joins, drops and wraps happen as in play.
		BuildActs();

		currentDifficulty = 0;
		currentAbsDifficulty = 0;
		actTimeMultiplier = startTimeMultiplier;
		loop = 0;

		speedMultiplier = startSpeedMultiplier;
		durationMultiplier = startDurationMultiplier;

		for (int i = 0; i < d; i++) {
			DifficultyUp();
		}
	}

	public override void DifficultyUp() {
		currentAbsDifficulty++;
		currentDifficulty++;
		// With 5 ring colours, steps 1 to 4 give 1 to 4 and step 5 wraps to 0.
		currentDifficulty = currentDifficulty % GameManager.singleton.ringManager.colorNames.Length;

		// Each step trims 0.125 s: from the start values the minimum wait reaches its 0.1 floor
		// after 16 steps and the spread its floor of 1 after 32.
		minQuickCueTime = Mathf.Max(0.1f, minQuickCueTime - 0.125f);
		quickCueTimeSpread = Mathf.Max(1, quickCueTimeSpread - 0.125f);

		actTimeMultiplier = Mathf.Max(actTimeMultiplier - 0.1f, 0.8f);
		
		if (currentDifficulty == 0) {
			BuildActs();
			loop++;

			if (loop == 1) { quickCueMass = Mass.Light; }
			else if (loop == 2) { quickCueMass = Mass.Normal; }
			else if (loop == 3) { quickCueMass = Mass.Heavy; }
			else if (loop == 4) { quickCueMass = Mass.Immovable; }

			GameManager.singleton.ringManager.ReduceCircleScaleBy(0.1f);
		}

		toRemove.Clear();
		// add new ones
		foreach (Act s in unusedActs) {
			if (s.firstRound == currentDifficulty) {
				activeActs.Add(s);
				toRemove.Add(s);
			}
		}
		foreach (Act s in toRemove) {
			unusedActs.Remove(s);
		}

		toRemove.Clear();
		// remove the ones from the last round
		foreach (Act s in activeActs) {
			if (s.lastRound > -1 && s.lastRound < currentDifficulty) {
				toRemove.Add(s);
			}
		}
		foreach (Act s in toRemove) {
			activeActs.Remove(s);
		}

		if (!IsInBossMode()) {
			// Slots still waiting are refilled so newly active acts can be drawn.
			ReplaceWaitingActs();
		}

		Debug.Log("Difficulty up: " + currentAbsDifficulty + ", " + currentDifficulty + ", active acts: " + activeActs.Count + ", actTimeMultiplier: " + actTimeMultiplier);
	}

	private void ReplaceWaitingActs() {
		if (mainSpawnRunning == null) {
			return;
		}
		
		Debug.Log("ReplaceWaitingActs: time: " + timeTillEndOfSchedule);

		// All waiting slots are freed and their lengths taken off the queue before any is
		// refilled, so the new acts queue behind the acts already running.
		for (int i = 0; i < spawnRoutineQueueLength; i++) {
			if (!mainSpawnRunning[i]) {
				FreeActRunInstance(mainSpawnActs[i]);
				StopCoroutine(mainSpawnRoutines[i]);
				timeTillEndOfSchedule -= mainSpawnDuration[i];
			}
		}

		for (int i = 0; i < spawnRoutineQueueLength; i++) {
			if (!mainSpawnRunning[i]) {
				StartRandomSpawnRoutine(i);
			}
		}
	}

	void RunCue(Cue cue, ActRunInstance currentActInstance) {
		bool isBombMode = GameManager.gameMode == GameManager.GameMode.Bomb || GameManager.gameMode == GameManager.GameMode.HardBomb;
		
		// In the two bomb modes a bombRatio share of cues, 0.4 by default, spawn as bombs.
		Obstacle obj = isBombMode && Random.value < bombRatio ?
			ObtainBomb(cue.mass) : ObtainObstacle(cue.mass);

		float rot = 0;
		float reflectionMultiplier = 1;
		// Cues outside an act, or in one that randomizes children, get their own random angle and
		// mirror sign.
		if (currentActInstance != null && !currentActInstance.act.randomizeChildRotation) {
			rot = currentActInstance.rotation;
			reflectionMultiplier = currentActInstance.reflectionMultiplier;
		}
		else {
			rot = Random.value * 360;
			reflectionMultiplier = (Random.value < 0.5f ? -1 : 1);
		}

		// With spawnRect height 14, positionMagnitude 1, angle 90, sign 1 and act rotation 0 the
		// cue lands at (-7, 0), the left edge; sign -1 gives (7, 0).
		Vector2 pos = new Vector2(0, spawnRect.height/2 * cue.positionMagnitude).Rotate(cue.positionAngle * reflectionMultiplier + rot);
		float spawnCenter = spawnRect.yMin + spawnRect.height/2;
		pos.x += spawnCenter;
		pos.y += spawnCenter;
		obj.obstacleTransform.position = pos;

		// Mass cancels in the impulse, so the cue gains moveSpeed times speedMultiplier whatever
		// its mass: speed 2 and mass 3 give impulse 6 and velocity 2.
		Vector2 force = cue.moveDirection.normalized * cue.moveSpeed * obj.body.mass * speedMultiplier;
		// Mirroring x before rotating matches the mirrored position angle, so a mirrored cue keeps
		// the same heading relative to its spawn point.
		force.x *= reflectionMultiplier;
		force = force.Rotate(rot);

		obj.SetMoveForce(force);
		obj.body.AddForce(force, ForceMode2D.Impulse);

		obj.obstacleTransform.localScale = cue.scale;
		obj.body.angularVelocity = cue.angularVelocity * reflectionMultiplier;
		Quaternion newRot = new Quaternion();
		float rotation = cue.randomiseRotation ? Random.value * 360 : cue.rotation;
		newRot.eulerAngles = new Vector3(0, 0, rotation * reflectionMultiplier + rot);
		obj.obstacleTransform.rotation = newRot;

		obj.DidSpawn();
	}

	public override void HurtBoss() {
		boss.WasHurt();
	}

	public void SpawnBoss(bool startReadyToMove) {
		StartCoroutine(SpawnBossRoutine(startReadyToMove));
	}

	private IEnumerator SpawnBossRoutine(bool startReadyToMove) {
		if (!startReadyToMove) {
			// wanit for the screen to clear
			yield return new WaitForSeconds(2);	
		}
		
		GameObject obj = Instantiate(bossPrefab);
		boss = obj.GetComponent<Boss>();

		// spawn boss centerish
		Vector3 pos = new Vector3(0, spawnRect.height/2, boss.bossTransform.position.z);

		float spawnCenter = spawnRect.yMin + spawnRect.height/2;
		pos.x += spawnCenter;
		pos.y += spawnCenter;

		// move him up if he should start ready
		if (startReadyToMove) {
			pos.y -= 4.5f;
			boss.SkipToStart();
		}

		boss.bossTransform.position = pos;
	}

	public override bool IsInBossMode() {
		return isInBossMode;
	}

	public override void EnterBossMode(bool startReadyToMove) {
		if (IsInBossMode()) { return; }
		Debug.Log("EnterBossMode");

		isInBossMode = true;
		// Stops every coroutine on this component, slot acts, quick cues and pickups included;
		// SpawnBoss comes after so its own coroutine survives.
		StopAllCoroutines();
		SpawnBoss(startReadyToMove);

		// free the running acts
		if (mainSpawnActs != null) {
			for (int i = 0; i < spawnRoutineQueueLength; i++) {
				FreeActRunInstance(mainSpawnActs[i]);
			}
		}
		// With the arrays null, Enable and ReplaceWaitingActs leave the slots alone until
		// StartSpawning rebuilds them.
		mainSpawnRunning = null;
		mainSpawnRoutines = null;
		mainSpawnDuration = null;
		mainSpawnActs = null;

		quickActRoutine = null;

		// start pickup routine anyway
		if (GameManager.IsInVampireMode()) {
			pickupRoutine = PickupRoutine();
			StartCoroutine(pickupRoutine);
		}
	}

	public override void LeaveBossMode() {
		if (!IsInBossMode()) { return; }
		Debug.Log("LeaveBossMode");

		isInBossMode = false;
		StartSpawning();
	}

	private IEnumerator PickupRoutine() {
        while (true) {
			// About 80 percent of rounds spawn one type-0 pickup, the rest a burst of four type-1
			// pickups.
			if (Random.value > smallPickupChance) {
				SpawnPickup(0);
			}
			else {
				StartCoroutine(SmallPickupoRoutine());
			}

			yield return new WaitForSeconds(pickupSpawnTime);
		}
    }

	private void SpawnPickup(int type) {
		Pickup p = ObtainPickup(type);

		float rot = Random.value * 360;

		// The spawn point sits up to 8 degrees off the line of travel, so the path passes beside
		// the centre rather than always through it.
		float rnd = Random.value * 16f - 8f;
		Vector2 pos = new Vector2(0, spawnRect.height/2).Rotate(rnd + rot);

		float spawnCenter = spawnRect.yMin + spawnRect.height/2;
		pos.x += spawnCenter;
		pos.y += spawnCenter;

		p.pickupTransform.position = pos;

		// Mass cancels in the impulse, giving a speed from 1.5 to 2.5.
		float baseMult = Random.value + 1.5f;
		Vector2 force = new Vector2(0, -1) * baseMult * p.body.mass;
		force = force.Rotate(rot);
		p.body.AddForce(force, ForceMode2D.Impulse);

		p.DidSpawn();
	}

	private IEnumerator SmallPickupoRoutine() {
		for (int i = 0; i < 4; i++) {
			SpawnPickup(1);
			yield return new WaitForSeconds(0.5f);
		}
	}

	private IEnumerator QuickActRoutine() {
		while (true) {
			// From the start values this waits 2 to 7 s; each difficulty step shortens both parts.
			timeUntilNextQuickCue = minQuickCueTime + Random.value * quickCueTimeSpread;
			yield return new WaitForSeconds(timeUntilNextQuickCue);

			RunRandomQuickCue();
		}
	}

	void RunRandomQuickCue() {
		RunCue(BuildRandomQuickCue(), null);
	}

	Cue BuildRandomQuickCue() {
		Vector2 size;
		float angularVelocity = 0;
		float rand = Random.value;

		// spin
		if (rand > 0.5f) {
			// Applies to the upper half of rand: it maps 0.5..1 to -300..300 degrees per second.
			// Otherwise the cue does not spin.
			angularVelocity = -300 + (rand - 0.5f) * 2 * 600;
		}
		
		// size
		rand = Random.value;
		if (rand < 0.25f) {
			size = new Vector2(2, 2);
		}
		else if (rand < 0.5f) {
			size = new Vector2(1, 1);
		}
		else if (rand < 0.75f) {
			size = new Vector2(1, 3);
		}
		else {
			size = new Vector2(0.5f, 5);
		}

		// Angle -10 to 10 degrees, which RunCue turns by a random rotation, spin as above, speed 1
		// to 3 and the current quickCueMass.
		return new Cue(0f, 0, 
			-10 + Random.value * 20,
			1, Random.value * 360, 
			new Vector2(0, -1), 1 + Random.value * 2, 
			size, quickCueMass, angularVelocity);
	}

	void BuildActs() {
		activeActs.Clear();
		// Each call replaces both lists with new act objects; acts with firstRound 0 go straight
		// to activeActs.
		unusedActs = Script.BuildActs();

		// add first acts
		foreach (Act a in unusedActs) {
			if (a.firstRound == 0) {
				activeActs.Add(a);
			}
		}

		// remove those
		foreach (Act a in activeActs) {
			unusedActs.Remove(a);
		}

		Debug.Log("Build Acts: " + currentAbsDifficulty + ", " + currentDifficulty + ", active acts: " + activeActs.Count + ", actTimeMultiplier: " + actTimeMultiplier);
	}

	private Act RandomAct(int level) {
		return activeActs[Random.Range(0, activeActs.Count)];
	}

	/// <summary>
    /// Obtains an <see cref="ActRunInstance"/> from the pool and builds it with the given
    /// <see cref="Act"/>. The object needs to <see cref="FreeActRunInstance(ActRunInstance)"/> once
    /// it's done running the Act.
    /// </summary>
    /// <returns>An <see cref="ActRunInstance"/> ready to go.</returns>
    /// <param name="act">The <see cref="Act"/> the instance should be built with.</param>
	public static ActRunInstance ObtainActRunInstance(Act act) {
		ActRunInstance instance = singleton.actRunInstancePool.Obtain();
		instance.Build(act);
		return instance;
	}

	/// <summary>
    /// Takes an <see cref="ActRunInstance"/> back into the pool. This object must not be referenced anywhere anymore from this point.
    /// </summary>
    /// <param name="instance">The instance to free again.</param>
	public static void FreeActRunInstance(ActRunInstance instance) {
		singleton.actRunInstancePool.Free(instance);
	}
}
