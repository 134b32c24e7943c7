/*
 * Eases the camera background toward targetColor every frame; callers can snapshot and restore
 * that target, or jump straight to a color with SetColor.
 */
using UnityEngine;

public class BackgroundColorTweener : MonoBehaviour {

    public float colorChangeSpeed = 5f;

    [HideInInspector]
    public Color targetColor;

    private Camera cam;
    private Color rememberedColor;

    private void Awake() {
        cam = GetComponent<Camera>();
        targetColor = cam.backgroundColor;
    }

    private void LateUpdate() {
        // At speed 5 and 60 fps each frame closes about 8% of the remaining gap.
        Color c = Color.Lerp(cam.backgroundColor, targetColor, Time.deltaTime * colorChangeSpeed);

        cam.backgroundColor = c;
    }

    public void RemeberState() {
        rememberedColor = targetColor;
    }

    public void RevertToRememberedState() {
        targetColor = rememberedColor;
    }

    public void SetColor(Color c) {
        cam.backgroundColor = c;
        targetColor = c;
    }
}
