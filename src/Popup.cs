/*
 * Drives one shared popup with a message, optional OK and Cancel buttons and an optional callback.
 * ShowPopup ignores calls while a popup is showing, so a second message sent meanwhile is dropped,
 * not queued. Either button hides the popup and reports its Result to the stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Popup : MonoBehaviour {

	public static Popup singleton = null;

	public static bool isShowing = false;

	public enum Result {Ok, Cancel}

	public Text messageText;
	private Animator animator;

	private Action<Result> callback;

	public Button cancelButton;
	public Button okButton;

	public Text cancelButtonText;
	public Text okButtonText;

	void Awake() {
		singleton = this;
		animator = GetComponent<Animator>();
	}

	public void OkPressed() {
		SoundEffectManager.PlayMenuIconPressedSound();
		// The flag and callback are cleared before the call, so a callback may open a new popup,
		// and that popup keeps its own callback.
		isShowing = false;
		animator.SetBool("Show", false);

		Action<Result> pressed = callback;
		callback = null;
		if (pressed != null)
			pressed(Result.Ok);
	}

	public void CancelPressed() {
		SoundEffectManager.PlayMenuIconPressedSound();
		isShowing = false;
		animator.SetBool("Show", false);

		Action<Result> pressed = callback;
		callback = null;
		if (pressed != null)
			pressed(Result.Cancel);
	}

	public static void ShowPopup(string message, string okButtonText, string cancelButtonText = null, Action<Result> callback = null) {
		// While a popup is open, new requests return at once without storing their callback, so
		// that callback never runs.
		if (isShowing) {
			return;
		}

		isShowing = true;

		// A null label hides its button, which lets a caller show only OK, only Cancel, or
		// neither.
		singleton.cancelButton.gameObject.SetActive(cancelButtonText != null);
		singleton.cancelButtonText.text = cancelButtonText;
		singleton.okButton.gameObject.SetActive(okButtonText != null);
		singleton.okButtonText.text = okButtonText;

		singleton.messageText.text = message;
		singleton.callback = callback;
		singleton.animator.SetBool("Show", true);
	}
}
