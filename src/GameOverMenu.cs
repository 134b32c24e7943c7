/*
 * Highlights one selected color swatch on the game-over screen. The chosen colorImages entry is
 * shown at full scale and opaque, and the others at 0.4 scale and half alpha, all tinted from the
 * ring manager's colors. An index past the last swatch highlights finalImage instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverMenu : MonoBehaviour {
    public Text scoreText;
    public Text bestScoreText;
    public Text scoreColorText;
    public Text bestScoreColorText;
    public Text scoreDescriptionText;
    public Image[] colorImages;
    public Image finalImage;

    void Awake()
    {
        
    }

    void Start()
    {
    }

    public void SetColorIndex (int index)
    {
        for(int i=0;i< colorImages.Length; i++)
        {
            colorImages[i].rectTransform.localScale = (i == index) ? new Vector3(1,1,1) : new Vector3(0.4f,0.4f,1f);
            Color c = GameManager.singleton.ringManager.ColorForIndex(i);
            c.a = (i == index) ? 1f : 0.5f;
            colorImages[i].color = c;
        }

        // Any index at or beyond colorImages.Length selects finalImage, and in that case no swatch
        // is at full scale.
        finalImage.rectTransform.localScale = (index >= colorImages.Length) ? new Vector3(1, 1, 1) : new Vector3(0.9f, 0.9f, 9);
        finalImage.color = (index >= colorImages.Length) ? new Color(0.9f, 0.9f, 0.9f, 1f) : new Color(0.9f, 0.9f, 0.9f, 0.3f); 
    }
}
