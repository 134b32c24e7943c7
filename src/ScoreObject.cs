/*
 * A grid cell that eases its sprite toward a target color, with its alpha fixed at 0.5 while faded
 * and 1 otherwise.
 */
using UnityEngine;

public class ScoreObject : MonoBehaviour {

	Color targetColor;

	SpriteRenderer spriteRenderer;

	public float colorSpeed = 10;

	float fadeAlpha = 0.5f;

	bool isFaded = false;

	void Awake () {
		spriteRenderer = GetComponent<SpriteRenderer>();
		targetColor = spriteRenderer.color;
		isFaded = false;
	}

	public void SetTargetColor (Color col) {
		targetColor = col;
		targetColor.a = isFaded ? fadeAlpha : 1;
	}

	public void Fade(bool fade) {
		isFaded = fade;
		targetColor.a = fade ? fadeAlpha : 1;
	}

	void Update () {
		// Lerping by deltaTime * colorSpeed closes a fixed fraction of the gap each frame.
		spriteRenderer.color = Color.Lerp(spriteRenderer.color, targetColor, Time.deltaTime * colorSpeed);
	}


}
