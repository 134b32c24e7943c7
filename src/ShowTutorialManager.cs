using UnityEngine;

/// <summary>
/// Shows and hides the tutorial screens. Activating the tutorial object restarts it at the first
/// screen.
/// </summary>
public class ShowTutorialManager : MonoBehaviour {

	public static ShowTutorialManager singleton;

	public GameObject tutorialObject;

	private Animator animator;

	void Awake() {
		singleton = this;
		animator = GetComponent<Animator>();
	}

	public void Show(bool show) {
		animator.SetBool("Show", show);
		tutorialObject.SetActive(show);
	}
}
