using UnityEngine;

/// <summary>
/// A persistent overlay that plays fade animations and reports when they finish through a one-shot
/// callback.
/// </summary>
public class FadeOverlay : MonoBehaviour
{
    private Animator animator;       // Overlay animator
    public GameObject overlayPanel;
    private static FadeOverlay singleton = null;

    // Use this for initialization
    void Awake()
    {
        // Singleton pattern    - only allow one object per scene
        if (singleton == null)
        {
            singleton = this;
        }
        else
        {
            // A second copy destroys itself and returns early, so it never registers or touches
            // the panel.
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);

        // Get animator
        animator = GetComponent<Animator>();

        if (!overlayPanel.activeSelf)
        {
            overlayPanel.SetActive(true);
        }
    }

    private static System.Action<int> fadeCallback = null;

    // What runs to start the Fading process. Stores the callack to use once fading is over
    public static void Fade(bool fade , System.Action<int> callback = null)
    {
        // Throws if no FadeOverlay has gone through Awake yet.
        singleton.animator.SetBool("Fade", fade);

        // A new Fade replaces any callback still pending, so only the last caller gets called
        // back.
        fadeCallback = callback;
    }

    // Runs once fade out animation is finished - runs the callback
    private void FadeOutFinished()
    {
        // The callback is cleared before it is called, so it runs once even if the callback starts
        // another Fade; out passes 0 and in passes 1.
        System.Action<int> call = fadeCallback;
        fadeCallback = null;
        if (call != null)
        {
            call(0);
        }
    }

    // Runs once fade in animation is finished - runs the callback
    private void FadeInFinished()
    {
        System.Action<int> call = fadeCallback;
        fadeCallback = null;
        if (call != null)
        {
            call(1);
        }
    }
}
