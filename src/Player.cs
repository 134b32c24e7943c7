/*
 * Turns first-finger touch input into forces on the player's Rigidbody2D. Update tracks the
 * finger's positions and fills rolling lists of recent world velocities and screen speeds;
 * FixedUpdate reads the shared prevTouchPos to push the player along the drag. On release, Update
 * can queue one boost through touchWaiting: a quick flick that travels past a dpi-scaled distance,
 * or a sharp change in recent screen speed. FixedUpdate turns a queued boost into a single
 * impulse. The sprite colour eases toward targetColor every frame, even outside play.
 */
using UnityEngine;
using System.Collections;

public class Player : MonoBehaviour {

	Vector2 touchDirection = new Vector2();
	Vector2 touchVelocity = new Vector2();
	Vector2 screenTouchVelocity = new Vector2();
	Vector2 startPos = new Vector2();
	Vector2 touchDiff = new Vector2();
	Vector2 prevTouchPos;
	Vector2 prevScreenTouchPos;
	float tapTimer = 0;
	
	Vector2 prevFixedUpdateTouchPos;
	bool touchDiffHasBeenUsed;
	bool touchWaiting = false;

	float continuousMoveForce = 5;
	float boostMoveForce = 1.2f;

	float linearDrag = 8;

	Rigidbody2D body;
	[HideInInspector]
	public Transform playerTransform;

	[HideInInspector]
	public Color targetColor;
	SpriteRenderer spriteRenderer;
	public float colorChangeSpeed = 5;

	public ParticleSystem pootParticleEmitter;

	RollingNumberList speedList;
	RollingVector2List velocityList;
	
	static float dpiScale;

	[HideInInspector]
	public float radius;

	void Awake() {
		body = GetComponent<Rigidbody2D>();
		playerTransform = transform;
		spriteRenderer = GetComponent<SpriteRenderer>();
		targetColor = spriteRenderer.color;

		body.drag = linearDrag;

		int speedListSize = 6;
		speedList = new RollingNumberList(speedListSize);
		velocityList = new RollingVector2List(speedListSize);

		Input.multiTouchEnabled = false;

		// Scales pixel thresholds to the screen's density relative to 326 dpi; 489 dpi gives 1.5,
		// and an unknown dpi of 0 gives 1.
		dpiScale = Screen.dpi == 0 ? 1 : Screen.dpi / 326.0f;

		CircleCollider2D col = GetComponent<CircleCollider2D>();
		radius = col.radius;

		Debug.Log("Screen.dpi: " + Screen.dpi + ", dpiScale: " + dpiScale);
	}


	// Update is called once per frame
	void Update () {
		// Rebuilding the rotation from z alone drops any tilt about x or y.
		playerTransform.rotation = Quaternion.Euler(0, 0, playerTransform.rotation.eulerAngles.z);
		spriteRenderer.color = Color.Lerp(spriteRenderer.color, targetColor, Time.deltaTime * colorChangeSpeed);

		if (!GameManager.isGamePlaying) {
			return;
		}

		if (Input.touchCount > 0) {

			// The tap window counts down only while a finger is down, so the 0.2 seconds are
			// measured in touch time.
			if (tapTimer > 0) {
				tapTimer -= Time.deltaTime;
			}

			if (touchDiffHasBeenUsed) {
				touchDiff.Set(0,0);
			}

			touchDiffHasBeenUsed = false;

			foreach(Touch touch in Input.touches) {
				// Only the finger with id 0 steers; other touches are skipped.
				if (touch.fingerId != 0) {
					continue;
				}

				Vector2 touchPos = Camera.main.ScreenToWorldPoint(touch.position);
				Vector2 screenTouchPos = touch.position;

				switch (touch.phase) {
				case TouchPhase.Began:
					startPos = screenTouchPos;
					prevScreenTouchPos = screenTouchPos;
					prevTouchPos = touchPos;
					prevFixedUpdateTouchPos = touchPos;
					tapTimer = 0.2f;
					break;

				case TouchPhase.Moved:
				case TouchPhase.Stationary:
					// Frames without movement add zeros to both lists, so an old fast swipe fades
					// out of the average and the speed difference.
					if (screenTouchPos != prevScreenTouchPos) {
						touchVelocity = touchPos - prevTouchPos;
						velocityList.Add(touchVelocity);
						prevTouchPos = touchPos;

						// The speed is in pixels per second; the vector points from the new
						// position back to the old one, but only its length is used.
						screenTouchVelocity = (prevScreenTouchPos - screenTouchPos) / Time.deltaTime;
						float screenSpeed = screenTouchVelocity.magnitude;
						speedList.Add(screenSpeed);
						prevScreenTouchPos = screenTouchPos;

						touchDiff += touchVelocity;
					} else {
						velocityList.Add(Vector2.zero);
						speedList.Add(0);
					}
					break;

				case TouchPhase.Ended:
					if (!touchWaiting) {
						// A release within 0.2 seconds is a flick; with dpiScale 1 a 10-pixel
						// travel becomes a unit boost direction, while a 2-pixel travel queues
						// nothing.
						if (tapTimer > 0) {
							touchDirection = screenTouchPos - startPos;
							float m = touchDirection.magnitude;

							if (m > 3 * dpiScale) {
								touchDirection /= m;
								touchWaiting = true;
							}
						} else {
							touchVelocity = touchPos - prevTouchPos;
							velocityList.Add(touchVelocity);

							if (screenTouchPos != prevScreenTouchPos) {
								screenTouchVelocity = (prevScreenTouchPos - screenTouchPos) / Time.deltaTime;
								float screenSpeed = screenTouchVelocity.magnitude;
								speedList.Add(screenSpeed);
							}

							// Compares the recent screen speeds; a spread above 1000 pixels per
							// second times dpiScale queues a boost along the averaged recent
							// velocity.
							float screenSpeedDiff = speedList.CalculateMaxDifference(true);

							if (screenSpeedDiff > 1000 * dpiScale) {
								touchDirection = velocityList.CalculateAverage(true).normalized;
								touchWaiting = true;
							}
						}
					}

					// After a release the velocity state and speed history are cleared, so the
					// next touch starts from nothing; velocityList is not cleared.
					touchVelocity.Set(0,0);
					touchDiff.Set(0,0);
					screenTouchVelocity.Set(0,0);
					speedList.Clear();
					
					break;

				case TouchPhase.Canceled:
					touchVelocity.Set(0,0);
					touchDiff.Set(0,0);
					screenTouchVelocity.Set(0,0);
					speedList.Clear();
					break;
				}
			}
		}
	}
	
	void FixedUpdate() {
		if (GameManager.isGamePlaying) {
			
			// Finger displacement in world units since the previous physics step, taken from the
			// position Update last recorded.
			Vector2 velocity = prevTouchPos - prevFixedUpdateTouchPos;
			prevFixedUpdateTouchPos = prevTouchPos;
			
			float speed = velocity.magnitude;

			if (speed > 0) {
				velocity /= speed;
				float sensitivity = GameManager.controlSensitivity * 0.8f + 1;
				// With sensitivity 1 the factor is 1.8; a 0.1-unit move gives 0.1 * 1.8 * 10.752 =
				// 1.94, under the cap of 4, times 5 = 9.7 along the drag.
				velocity *= Mathf.Min(speed * sensitivity * 10.752f, 4.0f) * continuousMoveForce;
				body.AddForce(velocity);
			}

			// The flag is cleared before Move, so each queued gesture gives exactly one impulse.
			if (touchWaiting) {
				touchWaiting = false;
				Move(touchDirection, boostMoveForce);
			}
		}
	}

	void Move(Vector2 force, float magnitude) {
		SoundEffectManager.PlayPlayerBoostSound();
		playerTransform.up = force;
		force *= magnitude;
		// The impulse is the unit direction times 1.2 * 0.02 * 40, that is a length of 0.96, and
		// the sprite is turned to face it.
		body.AddForce(force * 0.02f * 40, ForceMode2D.Impulse);
		pootParticleEmitter.Emit(1);
	}

	[HideInInspector]
	public bool isBoosting;
	/// <summary>
	/// Shows green for 0.2 seconds, then blue, with isBoosting true in between.
	/// </summary>
	IEnumerator BoostRoutine() {
		isBoosting = true;

		targetColor = Color.green;
		spriteRenderer.color = Color.green;

		yield return new WaitForSeconds (0.2f);

		targetColor = Color.blue;
		spriteRenderer.color = Color.blue;

		isBoosting = false;
	}
}
