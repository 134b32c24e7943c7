/*
 * Steps through a fixed sequence of tutorial screens, showing only the one at the current index
 * and firing Animator triggers for each change. Next and Back move the index, start a "Fade" and
 * relabel the buttons, while the visible screen only swaps when AnimationDidHideScreen is called.
 * Stepping past either end closes the tutorial and raises OnTutorialOver.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialAnimationManager : MonoBehaviour {

	public delegate void TutorialOver();
	public static event TutorialOver OnTutorialOver;

	public GameObject[] screens;
	private int currentSceenIndex;

	private Animator animator;

	public Text nextButtonText, prevButtonText;
	public CanvasGroup prevButtonGroup;

	public ShowTutorialManager baseAnimator;

	/// <summary>
	/// Set when a fade starts and cleared only in AnimationDidHideScreen, so both button handlers
	/// ignore clicks until the screen swap happens.
	/// </summary>
	private bool isWaitingForFade;

	void Awake(){
		animator = GetComponent<Animator> ();
	}

	// Use this for initialization
	void Start () {
	}

	void OnEnable(){
		currentSceenIndex = 0;
		UpdateScreen ();
		UpdateButtons ();
	}

	public void PreviousScreen(){
		if (isWaitingForFade)
			return;

		SoundEffectManager.PlayMenuIconPressedSound ();

		if (currentSceenIndex > 0) {
			currentSceenIndex--;
			Debug.Log ("PreviousScreen: " + currentSceenIndex);

			isWaitingForFade = true;
			animator.SetTrigger ("Fade");

			UpdateButtons ();
		} else {
			Close ();
		}
	}

	public void NextScreen(){
		if (isWaitingForFade)
			return;

		SoundEffectManager.PlayMenuIconPressedSound ();

		// With three screens, index 2 fails this test, so Next on the last screen closes instead.
		if (currentSceenIndex < screens.Length - 1) {
			currentSceenIndex++;
			Debug.Log ("NextScreen: " + currentSceenIndex);

			isWaitingForFade = true;
			animator.SetTrigger ("Fade");

			UpdateButtons ();
		} else {
			Close ();
		}
	}

	void Close(){
		animator.SetTrigger ("Finished");

		screens [currentSceenIndex].SetActive (false);

		baseAnimator.Show (false);

		if (OnTutorialOver != null) {
			OnTutorialOver ();
		}
	}

	public void AnimationDidHideScreen(){

		UpdateScreen ();

		isWaitingForFade = false;
	}

	void UpdateScreen(){
		for (int i = 0; i < screens.Length; i++) {
			screens [i].SetActive (i == currentSceenIndex);
		}

		// Trigger names are one-based: index 0 fires "Screen1".
		animator.SetTrigger ("Screen" + (currentSceenIndex + 1));
	}

	void UpdateButtons(){
		prevButtonText.text = (currentSceenIndex == 0) ? "Skip" : "Back";

		nextButtonText.text = (currentSceenIndex == screens.Length - 1) ? "Done" : "Next";
	}
}
