/*
 * Drives the color progression shown by the main ring, the outer rings and the camera background.
 * Every timePerRing of GameManager.timeSpentInCircle, one more outer ring stops rotating, tweens
 * to angle 0 and later takes the upcoming color. After the last outer ring, NextColor moves the
 * main ring and background to that color, restarts ring rotation and reports to GameManager. Panic
 * and vampire mode recolor rings through their alternate-color targets, which leaves base colors
 * intact so TargetBaseColor can restore them.
 */
using UnityEngine;
using System.Collections;

public class RingManager : MonoBehaviour {

	public Ring[] outerRings;

	public Ring mainRing;

	public SpriteRenderer animationRing;
	
	[HideInInspector]
	public float timePerRing = 2;

	public BackgroundColorTweener cameraBackground;

	/// <summary>
	/// colors, boldColors, paleColors and hardColors are read with the same palette index, so each
	/// must be at least as long as colors.
	/// </summary>
	public Color[] colors;

	public Color[] boldColors;

	public Color[] paleColors;

	public Color[] hardColors;

	public string[] colorNames;

	public Color finalTextColor;

	public SpriteRenderer centerCircleRenderer;

	Color centerCircleDefaultColor;

	Transform containerTransform;

	bool shouldRotate = true;

	float rotateSpeed = 0;

	float rotateChangeSpeed = 0.5f;

	float ringTimer;

	[HideInInspector]
	public float targetRotateSpeed = 0;

	int nextColorIndex;

	/// <summary>
	/// Index of the outer ring currently being tweened into place, or -1 between colors when none
	/// is.
	/// </summary>
	int nextRingIndex = -1;

	/// <summary>
	/// Counts colors reached without wrapping, while nextColorIndex stays below colors.Length;
	/// ColorIndex reduces it into the palette.
	/// </summary>
	[HideInInspector]
	public int absoluteColorIndex;

	// compare time in circle to this to calc. timeDelta
	float prevTimeInCircle;

	float hardCircleScale = 0.85f;

	//color change animation
	Animator animator;

	public int startingColorIndex = 0;

	public bool startWithIntro;

	[HideInInspector]
	public float colorChangeAnimationValue;

	Color colorChangeAnimationTarget;


	public Color blackColor;
	Color panicColor = new Color(0.2f, 0.2f, 0.2f);

	bool isPanicking = false;
	[HideInInspector]
	public bool isWaitingForPanicToBeOver;
	Color panicBackgroundColor = new Color(.9f, .9f, .9f);

	IEnumerator menuRotateRoutine;

	public Animator heartAnimator;

	public int ColorIndex () {
		return absoluteColorIndex % colors.Length;
	}

	void Awake () {
		containerTransform = transform;
		SetRotateSpeed(5);
		ringTimer = timePerRing;
		animator = GetComponent<Animator>();
	}

	void Start () {
		
		Debug.Log("startingColorIndex: " + startingColorIndex);
		// absoluteColorIndex keeps the raw value while startingColorIndex is reduced, e.g. a start
		// of 7 with 5 colors gives absolute 7 and palette index 2.
		absoluteColorIndex = startingColorIndex;
		startingColorIndex = startingColorIndex % colors.Length;

		if (!startWithIntro) {
			SetColor(startingColorIndex, GameManager.IsInHardMode());
		} else {
			SetColorToBlack ();
		}
		nextColorIndex = (startingColorIndex + 1) % colors.Length;
		centerCircleDefaultColor = centerCircleRenderer.color;
		RefreshCircleMode();
		// Outer rings start turned 120 degrees per mode index, the same angle MenuRotate tweens
		// them to when the mode changes.
		foreach (Ring r in outerRings) {
			r.transform.Rotate(0, 0, GameManager.currentModeIndex * 120);
		}
	}

	public void SetColor (int index, bool hardMode) {
		mainRing.SetColor(boldColors[index]);
		cameraBackground.SetColor(hardMode ? hardColors[index] : paleColors[index]);
		foreach (Ring r in outerRings) {
			r.SetColor(colors[index]);
		}
	}

	public void SetColorToBlack () {
		mainRing.SetColor(blackColor);
		cameraBackground.SetColor(blackColor);
		foreach (Ring r in outerRings) {
			r.SetColor(blackColor);
		}
	}

	void LateUpdate () {
		// While colorChangeAnimationValue is positive, the center circle is tinted toward the
		// color NextColor last reached, getting halfway there at value 1.
		if (colorChangeAnimationValue > 0) {
			Color centerRingColor = Color.Lerp(centerCircleDefaultColor, colorChangeAnimationTarget, colorChangeAnimationValue * .5f);
			centerCircleRenderer.color = centerRingColor;
		}

		// Ring progression is timed by the change in GameManager.timeSpentInCircle rather than
		// Time.deltaTime, so it stalls whenever that value stops advancing.
		float timeDelta = GameManager.timeSpentInCircle - prevTimeInCircle;
		prevTimeInCircle = GameManager.timeSpentInCircle;

		if (shouldRotate) {
			rotateSpeed = Mathf.Lerp(rotateSpeed, targetRotateSpeed, Time.deltaTime * rotateChangeSpeed);
			containerTransform.Rotate(0, 0, Time.deltaTime * rotateSpeed);
		}


		//Vampire sim, the rings close from the edge.
		if (GameManager.IsInVampireMode()) {
			UpdateVampire();
		} else if (isPanicking) {

			// Panic mode for normal sim: gameOverTimeRatio 1 -> 0
			float p = 1 - GameManager.gameOverTimeRatio;
			// Rings fill with panicColor from index 0 as time runs out, e.g. 4 rings at
			// gameOverTimeRatio 0.5 give f = 0.5 * 7 = 3.5: rings 0 to 2 go fully dark and ring 3
			// is halfway from the light panic background; from p = 4/7 on, every ring is dark.
			float f = p * (outerRings.Length + 3);
			int full = Mathf.FloorToInt(f);
			float partial = f - full;
			if (full >= outerRings.Length) {
				for (int i = 0; i < outerRings.Length; i++) {
					outerRings[i].TargetAlternateColor(panicColor);
				}
			} else {
				for (int i = 0; i < full; i++) {
					outerRings[i].TargetAlternateColor(panicColor);
				}
				outerRings[full].TargetAlternateColor(Color.Lerp(panicBackgroundColor, panicColor, partial));
			}
		}

		// Only the ring being placed has its angle tween advanced, and Ring never calls
		// UpdateTween by itself.
		if (nextRingIndex > -1) {
			outerRings[nextRingIndex].UpdateTween(timeDelta);
		}

		ringTimer -= timeDelta;
		// With N outer rings, one full color takes N + 1 periods: one per ring to place it, plus
		// the period that finishes the last ring.
		if (ringTimer <= 0) {
			//finish previous ring
			if (nextRingIndex > -1) {
				// The ring placed during the period that just ended now takes the upcoming color;
				// setting only its base color keeps any panic alternate color in front.
				outerRings[nextRingIndex].SetBaseColor(colors[nextColorIndex]);
			}
			// The overshoot carries into the next ring's tween, e.g. ringTimer 0.05 minus a delta
			// of 0.1 leaves -0.05, so the new ring advances 0.05 and ringTimer becomes 1.95 for
			// timePerRing 2.
			timeDelta = -ringTimer;
			ringTimer += timePerRing;
			nextRingIndex++;
			// NextColor resets nextRingIndex to -1 and ringTimer to a full period, which drops the
			// carried overshoot and makes the check below skip.
			if (nextRingIndex == outerRings.Length) {
				NextColor();
			} else {
				Ring ring = outerRings[nextRingIndex];
				// Both rotate flags are cleared so that UnFreeze after a panic cannot restart this
				// ring.
				ring.TweenAngle(0, timePerRing);
				ring.shouldRotate = false;
				ring.rememberedShouldRotate = false;
			}
			if (nextRingIndex > -1) {
				outerRings[nextRingIndex].UpdateTween(timeDelta);
			}
		}
	}

	/// <summary>
	/// Darkens rings from the edge with panicColor as the game-over ratio grows, e.g. 4 rings at p
	/// = 0.5 give f = 2.5: rings 0 and 1 go dark, ring 2 is halfway from its own base color, and
	/// ring 3 returns to its base color.
	/// </summary>
	void UpdateVampire () {
		if (GameManager.isGamePlaying || isPanicking) {
			float p = 1 - GameManager.gameOverTimeRatio;
			float f = p * (outerRings.Length + 1);
			int full = Mathf.FloorToInt(f);
			float partial = f - full;
			if (full >= outerRings.Length) {
				for (int i = 0; i < outerRings.Length; i++) {
					outerRings[i].TargetAlternateColor(panicColor);
				}
			} else {
				for (int i = 0; i < full; i++) {
					outerRings[i].TargetAlternateColor(panicColor);
				}
				outerRings[full].TargetAlternateColor(Color.Lerp(outerRings[full].GetBaseColor(), panicColor, partial));
				for (int i = full+1; i < outerRings.Length; i++) {
					outerRings[i].TargetBaseColor();
				}
			}
		}
	}

	void SetMainRingColor (Color c) {
		
	}

	/// <summary>
	/// nextColorIndex is read before it advances, so the main ring, background and animation ring
	/// take the color the outer rings just finished with; NewColorReached gets true when the index
	/// wraps to 0.
	/// </summary>
	public void NextColor () {
		colorChangeAnimationTarget = colors[nextColorIndex];
		Color boldColor = boldColors[nextColorIndex];
		mainRing.SetBaseColor(boldColor);
		cameraBackground.targetColor = paleColors[nextColorIndex];
		
		absoluteColorIndex++;
		nextColorIndex++;
		nextColorIndex = nextColorIndex % colors.Length;

		nextRingIndex = -1;
		ringTimer = timePerRing;

		// Each outer ring resumes turning at a random speed in [-10, 10).
		foreach (Ring r in outerRings) {
			r.shouldRotate = true;
			r.targetRotateSpeed = Random.value * 20 - 10;
		}

		animationRing.color = boldColor;
		animator.SetTrigger("ColorChanged");
		GameManager.NewColorReached(nextColorIndex == 0);
	}

	void SetRotateSpeed (float speed) {
		rotateSpeed = speed;
		targetRotateSpeed = speed;
	}

	/// <summary>
	/// Each outer ring and the container get a random speed and an endless coroutine that sometimes
	/// picks a new speed in [-20, 20); each ring gets its own interval of 1 to 4 seconds and a
	/// chance of 10% to 20% per tick.
	/// </summary>
	public void Prepare () {
		foreach (Ring r in outerRings) {
			r.targetRotateSpeed = Random.value * 20 - 10;
			StartCoroutine(r.ChangeSpeedRoutine(Random.value * 3 + 1, Random.value * 0.1f + 0.1f));
		}
		targetRotateSpeed = Random.value * 20 - 10;
		StartCoroutine(ChangeSpeedRoutine(3, 0.2f));
	}

	IEnumerator ChangeSpeedRoutine (float time, float chance) {
		while (true) {
			yield return new WaitForSeconds(time);
			if (Random.value < chance) {
				targetRotateSpeed = Random.value * 40 - 20;
			}
		}
	}

	public void Panic (bool panic) {
		// Repeated calls with the same value do nothing, so the background state is remembered
		// only once per panic.
		if (isPanicking == panic) {
			return;
		}
		isPanicking = panic;
		if (panic) {
			shouldRotate = false;
			cameraBackground.RemeberState();
			cameraBackground.targetColor = panicColor;
			mainRing.TargetAlternateColor(panicColor);
			foreach (Ring r in outerRings) {
				r.Freeze();
				// In vampire mode UpdateVampire recolors outer rings every frame, so they are
				// neither set to the panic background here nor reset on exit.
				if (!GameManager.IsInVampireMode()) {
					r.TargetAlternateColor(panicBackgroundColor);
				}
			}
			isWaitingForPanicToBeOver = false;
		} else {
			shouldRotate = true;
			cameraBackground.RevertToRememberedState();
			mainRing.TargetBaseColor();
			foreach (Ring r in outerRings) {
				if (!GameManager.IsInVampireMode()) {
					r.TargetBaseColor();
				}
				r.UnFreeze();
			}
			isWaitingForPanicToBeOver = false;
		}
	}

	/// <summary>
	/// e.g. with 5 colors, index 7 gives colorNames[2] plus one '+', one '+' for each full pass
	/// through the palette.
	/// </summary>
	public string ColorNameForIndex(int index) {
		string baseName = colorNames[index%colors.Length];
		int count = Mathf.FloorToInt((float)index/colors.Length);
		for (int i = 0; i < count; i++) {
			baseName += "+";
		}
		return baseName;
	}

	public Color ColorForIndex(int index) {
		return boldColors[index%boldColors.Length];
	}

	public Color TextColorForIndex(int index) {
		int colorIndex = index % (boldColors.Length);
		// The last palette entry shows its text in finalTextColor instead of its bold color.
		return colorIndex == (boldColors.Length - 1) ? finalTextColor : boldColors[colorIndex];
	}

	public void ModeChanged(bool leftDirection, GameManager.GameMode mode, int index) {
		// The running MenuRotate is stopped first so that only one coroutine advances the ring
		// tweens at a time.
		if (menuRotateRoutine != null) {
			StopCoroutine(menuRotateRoutine);
		}
		menuRotateRoutine = MenuRotate(leftDirection, mode, index);
		StartCoroutine(menuRotateRoutine);
		RefreshCircleMode();
	}

	void RefreshCircleMode () {
		ShowSpikes(GameManager.gameMode == GameManager.GameMode.Bomb || GameManager.gameMode == GameManager.GameMode.HardBomb);
		SetCircleScale(GameManager.gameMode == GameManager.GameMode.Hard || GameManager.gameMode == GameManager.GameMode.HardVampire || GameManager.gameMode == GameManager.GameMode.HardBomb || GameManager.gameMode == GameManager.GameMode.HardStream ? hardCircleScale : 1);
		ShowTeeth(GameManager.IsInVampireMode());
	}

	IEnumerator MenuRotate (bool leftDirection, GameManager.GameMode mode, int index) {
		float duration = 0.2f;
		float timer = duration;
		foreach (Ring r in outerRings) {
			r.TweenAngle(index*120, duration);
		}

		// The ring tweens and this timer are reduced by the same deltas, so the step that ends the
		// loop also snaps each ring to index * 120 degrees.
		while (timer > 0) {
			foreach (Ring r in outerRings) {
				r.UpdateTween(Time.deltaTime);
			}
			timer -= Time.deltaTime;
			yield return null;
		}

		menuRotateRoutine = null;
	}

	public void ShowSpikes(bool spikes) {
		animator.SetBool("Spikes", spikes);
	}

	public void ShowTeeth(bool teeth) {
		animator.SetBool("Teeth", teeth);
	}

	public void SetCircleScale(float scale) {
		mainRing.GetComponent<Circle>().targetScale = new Vector2(scale, scale);
	}

	public void ReduceCircleScaleBy (float amount) {
		Circle circle = mainRing.GetComponent<Circle>();
		// The scale shrinks uniformly but never below 0.5, e.g. 0.6 reduced by 0.3 gives 0.5.
		float s = Mathf.Max(.5f, circle.targetScale.x - amount);
		circle.targetScale = new Vector2(s, s);
	}

	//this is the sequence starting a game
	public void StartIntroAnimation (System.Action<int> callback = null) {
		StartCoroutine(IntroAnimation(callback));
	}
			
	/// <summary>
	/// Ring.colorChangeSpeed is static, so the slower speed of 2 applies to every ring until it is
	/// restored after about 1.8 seconds plus the sweep.
	/// </summary>
	IEnumerator IntroAnimation (System.Action<int> callback = null) {
		float oldRingColorSpeed = Ring.colorChangeSpeed;
		float oldBackgroundColorSpeed = cameraBackground.colorChangeSpeed;

		Ring.colorChangeSpeed = 2;
		cameraBackground.colorChangeSpeed = 2;

		yield return new WaitForSeconds(0.8f);

		// Sweeps the rings through colors 0 to Length-2, one every 0.25 seconds, leaving the
		// background alone, before settling on the starting color.
		for (int i = 0; i < colors.Length-1; i++) {
			yield return new WaitForSeconds(0.25f);
			StartCoroutine(TransitionAnimation(i, 0.08f, false));
		}

		yield return new WaitForSeconds(0.25f);
		StartCoroutine(TransitionAnimation(startingColorIndex, 0.08f, false));
		yield return new WaitForSeconds(0.08f);
		cameraBackground.targetColor = paleColors[startingColorIndex];
		yield return new WaitForSeconds(0.5f);

		yield return new WaitForSeconds(0.5f);

		Ring.colorChangeSpeed = oldRingColorSpeed;
		cameraBackground.colorChangeSpeed = oldBackgroundColorSpeed;

		if (callback != null) {
			callback(0);
		}
	}

	public void TransitionColor(int index, bool hardMode) {
		// absoluteColorIndex keeps the unreduced index, while index itself is reduced so it can
		// address the palette arrays.
		absoluteColorIndex = index;
		nextColorIndex = (index + 1) % colors.Length;
		index = index % colors.Length;
		StartCoroutine(TransitionAnimation(index, 0.02f, true, hardMode));
	}

	/// <summary>
	/// Recolors outer rings from the last to the first, one every time seconds, e.g. 4 rings at
	/// 0.08 finish in 0.32 seconds; the main ring and background change at once.
	/// </summary>
	IEnumerator TransitionAnimation (int colorIndex, float time, bool transitionBackground=true, bool hardMode=false, System.Action<int> callback = null) {
		mainRing.SetBaseColor(boldColors[colorIndex]);
		if (transitionBackground) {
			cameraBackground.targetColor = hardMode ? hardColors[colorIndex] : paleColors[colorIndex];
		}
		Color c = colors[colorIndex];
		for (int i = 0; i < outerRings.Length; i++) {
			yield return new WaitForSeconds(time);
			outerRings[outerRings.Length - 1 - i].SetBaseColor(c);
		}
	}

}
