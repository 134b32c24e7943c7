/*
 * Renders a 560 by 560 frame with a score overlay through a dedicated camera into a render
 * texture. It can later read that frame back into a Texture2D. It can also pause the game by
 * setting the time scale. The static entry points go through the instance set in Awake.
 * RememberFrame must have rendered before BuildScreenshotTexture reads the pixels.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;


public class ScreenshotManager : MonoBehaviour {

	static ScreenshotManager singleton;

	public Camera screenshotCamera;

	RenderTexture renderTexture;

	static int screenshotWidth = 560;
	static int screenshotHeight = 560;

	public static Texture2D screenshotTexture;

	public GameObject scoreObject;
	public Text scoreText;

	public Text scoreColorText;

	static bool isInScreenshotMode;

	void Awake () {
		singleton = this;
		renderTexture = new RenderTexture(screenshotWidth, screenshotHeight, 24);
	}

	/// <summary>
	/// This routine runs on the singleton, so it relies on an instance whose Awake has run.
	/// </summary>
	public static void RememberFrame(float delay = 0) {
		singleton.StartCoroutine(singleton.RememberFrameRoutine(delay));
	}

	IEnumerator RememberFrameRoutine (float delay = 0) {
		// WaitForSeconds counts scaled time, so the delay does not elapse while
		// EnterScreenshotMode(true) holds the time scale at 0.
		if (delay > 0) {
			yield return new WaitForSeconds(delay);
		}
		// Zoom and overlay are changed only around the single Render call and then restored, so
		// the live view keeps its settings.
		float oldOrtho = screenshotCamera.orthographicSize;
		screenshotCamera.orthographicSize = 3.5f;
		scoreObject.SetActive(true);
		scoreText.text = GameManager.FormatTime(GameManager.CurrentScore());
		scoreColorText.text = GameManager.CurrentScoreColorName();
		scoreText.color = GameManager.CurrentScoreTextColor();
		scoreColorText.color = scoreText.color;
		screenshotCamera.targetTexture = singleton.renderTexture;
		screenshotCamera.Render();
		screenshotCamera.targetTexture = null;
		screenshotCamera.orthographicSize = oldOrtho;
		scoreObject.SetActive(false);
	}


	public static Texture2D BuildScreenshotTexture() {
		// ReadPixels copies from the active render texture, so the captured frame is made active
		// for the read and then cleared.
		RenderTexture.active = singleton.renderTexture;

		Texture2D texture = new Texture2D(screenshotWidth, screenshotHeight, TextureFormat.RGB24, false);
		texture.ReadPixels(new Rect(0, 0, screenshotWidth, screenshotHeight), 0, 0);
		RenderTexture.active = null;

		texture.Apply();
		texture.anisoLevel = (int)AnisotropicFiltering.Disable;
		screenshotTexture = texture;
		return texture;
	}

	//disable the game for taking a screenshot
	public static void EnterScreenshotMode (bool enter) {
		if (enter == isInScreenshotMode) {
			return;
		}
		isInScreenshotMode = enter;
		// A time scale of 0 halts time-based movement until screenshot mode is left.
		Time.timeScale = enter ? 0 : 1;
	}

	void TakeHighResScreenshot () {
		Debug.Log("Capturing Screenshot");
		string filename = "ILMC_Screenshot_" + DateTime.Now.GetHashCode() + ".png";
		Debug.Log("  Path: " + filename);
		Application.CaptureScreenshot(filename, 8); //the "super size" value is 4 but screenshots looked blurry. higher values, clearer
		Debug.Log("  Done");
	}

}
