/*
 * Sends the feedback and email as form fields to url with WWW, in a coroutine that the static
 * SendFeedback starts on the instance that most recently ran Awake. It then calls the callback
 * with Ok, or with Error after logging the error.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Posts feedback to the feedback server at url.
/// </summary>
public class WebServer : MonoBehaviour {

	static WebServer singleton;

	public string url;

	public enum Result { Ok, Error }

	void Awake() {
		singleton = this;
	}

	public static void SendFeedback(string feedback, string email, System.Action<Result> callback) {
		singleton.StartCoroutine(singleton.PostFeedback(feedback, email, callback));
	}

	IEnumerator PostFeedback(string feedback, string email, System.Action<Result> callback) {
		WWWForm form = new WWWForm();
		form.AddField("feedback", feedback);
		form.AddField("email", email);

		WWW www = new WWW(url, form);
		yield return www;

		if (www.error == null) {
			callback(Result.Ok);
		}
		else {
			Debug.Log("Feedback error: " + www.error);
			callback(Result.Error);
		}
	}
}
