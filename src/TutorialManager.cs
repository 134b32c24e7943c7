/*
 * Drives the tutorial as a state machine: Update reads taps and step timers and moves on through
 * ChangeStateAfterDelay, which parks the state, stores the target in waitingState and fires Hide.
 * TextIsHidden then applies the target, clears the step counters and shows its text. Leaving the
 * circle suspends the step and re-entering restores it; after a game over, a tap resets the game
 * and resumes the remembered step.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; the static methods use it, so they need Awake to have run.
	/// </summary>
	static TutorialManager singleton;

	enum State
	{
		WaitingToChangeState,
		WaitingToReturnToCircle,
		WaitingToStart,
		WaitingToMove,
		WarningAboutLeavingCircle,
		WaitingToMoveFast,
		NormalWave,
		LightWave,
		HeavyWave,
		GameOver,
		Finished,
		LeaveTutorial
	}

	State state = State.WaitingToStart;
	bool isPlayerInCircle = true;
	

	Animator animator;

	public Text text;
	public Canvas canvas;
	
	StandardSpawnManager spawnManager;


	void Awake(){

		singleton = this;
		animator = GetComponent<Animator>();
	}

	public static void StartTutorial ()
	{
		// The game's spawn manager must be a StandardSpawnManager, or the cast throws.
		singleton.spawnManager = (StandardSpawnManager)GameManager.spawnManager;
		singleton.canvas.gameObject.SetActive (true);
		singleton.animator.SetTrigger ("Start");
		singleton.state = State.WaitingToMove;
	}
	
	State waitingState;
	public void TextIsHidden()
	{
		// Cleared on each step change, so every step's timer, tap count and one-off wave start
		// from zero.
		timer = 0;
		tapCount = 0;
		hasRunWave = false;

		state = waitingState;

		switch (state) {
		case State.WarningAboutLeavingCircle:
			text.text = "You lose the game if you are seperated from your circle for too long.";
			break;
		case State.WaitingToMoveFast:
			text.text = "The faster you tap the faster you move.";
			break;
		case State.NormalWave:
			text.text = "The evil quads will try to seperate you from your circle.";
			break;
		case State.LightWave:
			text.text = "Some quads are light and can be bashed out of the way.";
			break;
		case State.HeavyWave:
			text.text = "Some quads are heavy and should be avoided.";
			break;
		case State.Finished:
			text.text = "Well done! Now it's time for the real thing!";
			break;
		case State.GameOver:
			text.text = "You were seperated from your circle and so lost the game.\n\nTap anywhere to return to the tutorial.";
			break;
		// LeaveTutorial shows no text: it leaves tutorial mode and deactivates this object, which
		// stops Update.
		case State.LeaveTutorial:
			GameManager.LeaveTutorialMode();
			gameObject.SetActive(false);
			break;
		}
	}

	float timer;
	int tapCount;

	bool hasRunWave;

	void Update()
	{
		// GameOver still runs while the game is stopped so a tap can restart; the parked states
		// have no case below and just wait.
		if ((!GameManager.isGamePlaying && state != State.GameOver) || state == State.WaitingToStart)
			return;

		bool tapped = false;

		if (Input.touchCount > 0) {
			foreach (Touch touch in Input.touches) {
				if (touch.phase == TouchPhase.Began) {
					tapped = true;
				}
			}
		}

		if (!tapped)
			if (Input.GetMouseButtonDown (0))
			tapped = true;

		switch (state) {
		case State.WaitingToMove:
			
			if (tapped)
				StartCoroutine(ChangeStateAfterDelay (0f, State.WarningAboutLeavingCircle));

			break;
		case State.WarningAboutLeavingCircle:
			timer += Time.deltaTime;
			if (timer > 6.0f)
				StartCoroutine(ChangeStateAfterDelay (0f, State.WaitingToMoveFast));
			break;
		case State.WaitingToMoveFast:
			if (tapped)
				tapCount++;
			// Moves on at the eleventh tap.
			if (tapCount > 10)
				StartCoroutine(ChangeStateAfterDelay (0f, State.NormalWave));

			break;
		case State.NormalWave:
			timer += Time.deltaTime;
			// The wave starts once after 2 seconds, and the next step follows once 10 seconds have
			// passed.
			if (!hasRunWave && timer > 2f) {
				spawnManager.RunTutorialAct (0);
				hasRunWave = true;
			} else if (timer > 10) {
				StartCoroutine(ChangeStateAfterDelay (0f, State.LightWave));
			}
			
			
			break;
		case State.LightWave:
			timer += Time.deltaTime;
			if (!hasRunWave && timer > 2f) {
				spawnManager.RunTutorialAct (1);
				hasRunWave = true;
			} else if (timer > 10) {
				StartCoroutine(ChangeStateAfterDelay (0f, State.HeavyWave));
			}
			break;
		case State.HeavyWave:
			timer += Time.deltaTime;
			if (!hasRunWave && timer > 2f) {
				spawnManager.RunTutorialAct (2);
				hasRunWave = true;
			} else if (timer > 10) {
				StartCoroutine(ChangeStateAfterDelay (0f, State.Finished));
			}
			break;
		case State.Finished:
			timer += Time.deltaTime;
			if(timer > 6.0f)
				StartCoroutine(ChangeStateAfterDelay(0, State.LeaveTutorial));
			break;
		case State.GameOver:
			timer += Time.deltaTime;
			// Taps in the first half second of the game-over step are ignored.
			if (timer > 0.5f && tapped)
				ResetTutorial();
			break;
		}
	}

	IEnumerator ChangeStateAfterDelay (float delay, State newState)
	{
		// Parking the state at once means no case in Update matches, so the same change is not
		// started again on later frames while Hide plays.
		state = State.WaitingToChangeState;
		if(delay > 0)
			yield return new WaitForSeconds(delay);
		waitingState = newState;
		animator.SetTrigger("Hide");
	}

	public static void PlayerEnteredCircle()
	{
		if (singleton.isPlayerInCircle == false) {
			singleton.isPlayerInCircle = true;
			singleton.state = singleton.rememberedState;
			singleton.animator.SetBool ("Warning", false);
		}
	}
	
	public static void PlayerLeftCircle()
	{
		if (singleton.isPlayerInCircle) {


			singleton.isPlayerInCircle = false;
			singleton.rememberedState = singleton.state;
			// Leaving mid-change remembers the pending target rather than the parked state, so
			// re-entering resumes the step being moved to.
			if(singleton.rememberedState == State.WaitingToChangeState)
				singleton.rememberedState = singleton.waitingState;
			singleton.state = State.WaitingToReturnToCircle;
			singleton.animator.SetBool ("Warning", true);
		}
	}
	
	State rememberedState;
	public static void GameOver()
	{
		singleton.animator.SetBool ("Warning", false);
		singleton.StartCoroutine (singleton.ChangeStateAfterDelay (0, State.GameOver));
	}

	public void ResetTutorial ()
	{
		isPlayerInCircle = true;
		GameManager.ResetForTutorial ();
		// Resumes the step that was active when the player last left the circle.
		StartCoroutine (ChangeStateAfterDelay (0, rememberedState));
	}

	public static void DidReset ()
	{
	}
}
