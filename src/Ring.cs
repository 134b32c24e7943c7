using UnityEngine;
using System.Collections;

/// <summary>
/// Ring colour has two layers: baseColor is the colour the ring should settle on, targetColor is
/// what it is easing toward, and the renderer eases toward targetColor every LateUpdate.
/// </summary>
public class Ring : MonoBehaviour {
	float rotateSpeed = 0;

	[HideInInspector]
	public float targetRotateSpeed = 0;


	Color targetColor;

	//Color tweening
	bool isTweeningAngle = false;
	/// <summary>
	/// Both timers count down from the duration; progress is (time - timer) / time.
	/// </summary>
	float targetAngleTime, targetAngleTimer;
	Quaternion targetStartAngle, targetAngle;
	Color tweenTargetColor;
	bool isTweeningColor = false;
	float targetColorTime, targetColorTimer;
	Color targetStartColor;

	[HideInInspector]
	public SpriteRenderer ringRenderer;

	[HideInInspector]
	public Transform ringTransform;

	//"Base color is the result of changing the color index. Can be changed by Pulse. "
	Color baseColor;

	// if TargetAlternateColor(), draw your current color until you switch back
	bool isTargetingAltColor = false;

	[HideInInspector]
	public bool rememberedShouldRotate = false;

	float rotateChangeSpeed = 2;

	public bool shouldRotate = true;

	public static float colorChangeSpeed = 4;

	IEnumerator pulseRoutine;

	//tween the ring's angle
	public void TweenAngle(float angle, float duration) {
		targetStartAngle = ringTransform.localRotation;
		targetAngle = Quaternion.Euler(0, 0, angle);
		isTweeningAngle = true;
		targetAngleTime = duration;
		targetAngleTimer = duration;
	}

	//tween the base color
	public void TweenColor(Color target, float duration) {
		targetStartColor = baseColor;
		tweenTargetColor = target;
		isTweeningColor = true;
		targetColorTime = duration;
		targetColorTimer = duration;
	}

	public void UpdateTween(float delta) {
		if (isTweeningAngle) {
			targetAngleTimer -= delta;
			if (targetAngleTimer <= 0) {
				isTweeningAngle = false;
				ringTransform.localRotation = targetAngle;
			} else {
				// Squaring the ratio makes an ease-in: with duration 2 and 1 second left, ratio is
				// 0.5 and becomes 0.25.
				float ratio = Mathf.Clamp((targetAngleTime - targetAngleTimer)/targetAngleTime, 0, 1);
				ratio *= ratio;
				Quaternion currentAngle = Quaternion.Lerp(targetStartAngle, targetAngle, ratio);
				ringTransform.localRotation = currentAngle;
			}
		}

		//set the intermediate color (can change by pulse(). Take the next color after the pulse.)
		if (isTweeningColor) {
			targetColorTimer -= delta;
			if (targetColorTimer <= 0) {
				isTweeningColor = false;
				SetBaseColor(tweenTargetColor);
			} else {
				// Same ease-in as the angle tween. Each step goes through SetBaseColor, so while
				// an alternate colour is shown the tween only moves baseColor.
				float ratio = Mathf.Clamp((targetColorTime - targetColorTimer)/targetColorTime, 0, 1);
				ratio *= ratio;
				Color currentColor = Color.Lerp(targetStartColor, tweenTargetColor, ratio);
				SetBaseColor(currentColor);
			}
		}
	}

	void Awake() {
		//cached components
		ringRenderer = GetComponent<SpriteRenderer>();
		ringTransform = transform;

		targetColor = ringRenderer.color;
		baseColor = ringRenderer.color;
	}
		

	void LateUpdate () {
		if (shouldRotate) {
			// The speed moves toward targetRotateSpeed by a fraction of the gap each frame instead
			// of jumping to it.
			rotateSpeed = Mathf.Lerp(rotateSpeed, targetRotateSpeed, Time.deltaTime * rotateChangeSpeed);
			ringTransform.Rotate(0, 0, Time.deltaTime * rotateSpeed);
		}

		//color tween
		ringRenderer.color = Color.Lerp(ringRenderer.color, targetColor, Time.deltaTime * colorChangeSpeed);
	}

	/// <summary>
	/// Runs until stopped. Every `time` seconds, with probability `chance`, picks a new target
	/// speed in the range -20 to 20.
	/// </summary>
	public IEnumerator ChangeSpeedRoutine (float time, float chance) {
		while (true) {
			yield return new WaitForSeconds(time);
			if (Random.value < chance) {
				targetRotateSpeed = Random.value * 40 - 20;
			}
		}
	}

	/// <summary>
	/// While an alternate colour is targeted, the base colour is stored but not shown until
	/// TargetBaseColor is called.
	/// </summary>
	public void SetBaseColor(Color c) {
		baseColor = c;
		if (!isTargetingAltColor) {
			targetColor = baseColor;
		}
	}

	public Color GetBaseColor() {
		return baseColor;
	}

	/// <summary>
	/// Writes the renderer as well, so the change is instant with no easing.
	/// </summary>
	public void SetColor(Color c) {
		ringRenderer.color = c;
		targetColor = c;
		baseColor = c;
	}

	// if TargetAlternateColor(), draw your current color until you switch back
	public void TargetAlternateColor(Color alt) {
		targetColor = alt;
		isTargetingAltColor = true;
	}

	//(Switch back.) If TargetAlternateColor(), draw your current color.
	public void TargetBaseColor() {
		targetColor = baseColor;
		isTargetingAltColor = false;
	}

	/// <summary>
	/// Saves the rotate flag so UnFreeze can restore it.
	/// </summary>
	public void Freeze() {
		rememberedShouldRotate = shouldRotate;
		shouldRotate = false;
	}

	public void UnFreeze() {
		shouldRotate = rememberedShouldRotate;
	}

	/// <summary>
	/// Only finalColor is applied.
	/// </summary>
	public void Pulse(Color pulseColor, Color finalColor) {
		//IGNORE THE PULSE COLOR, it's used for some previous thing
		SetBaseColor(finalColor);
	}

	IEnumerator PulseRoutine (Color pulseColor, Color finalColor) {
		targetColor = pulseColor;
		yield return new WaitForSeconds(0.1f);
		targetColor = finalColor;
	}


}
