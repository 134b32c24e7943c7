using UnityEngine;

/// <summary>
/// The safe circle: it tracks whether the player is inside, drives the alert sound, and eases its
/// scale toward targetScale.
/// </summary>
public class Circle : MonoBehaviour {

    private Transform circleTranform;       // Circle Transform
    [HideInInspector] public Vector2 targetScale;           // Circle's  target scale - for smooth scaling
    [HideInInspector] public Color goodColor;
    public Color badColor;                  // Warning colour for the circle
    private float scaleSpeed = 10;          // Speed at which the circle scales

    private float radius;                   // Circle's Radius  
    /// <summary>
    /// Starts true, so the first trigger event that counts is an exit; this guard stops enter and
    /// exit from doubling.
    /// </summary>
    [HideInInspector] public bool containsPlayer = true;       // Whether the player is in the circle or not

    private void Awake()
    {
        circleTranform = transform;
        targetScale = circleTranform.localScale;        // Sets targetScale to current scale

        containsPlayer = true;

        CircleCollider2D circleCol = GetComponent<CircleCollider2D>();     // Reads the circle collider for the circle's radius
        radius = circleCol.radius;
    }

    // Use this for initialization
    void Start () {
    }

    // While the player is not in the circle, wait for player to enter, and change back to good colour
    void OnTriggerEnter2D(Collider2D other)
    {
        if (containsPlayer)
            return;


        // Compares the tag with ==; only the "Player" tag counts.
        if (other.tag == "Player")
        {
            StopAlert();
            if (GameManager.isGamePlaying)
            {
                SoundEffectManager.PlayReturnToCircleSound();
            }            
            containsPlayer = true;

            GameManager.PlayerEnteredCircle();
        }
    }

    // While the player is no longer in the circle, wait for player to exit, then change to bad colour and start cyclce scaling
    void OnTriggerExit2D(Collider2D other)
    {
        if (!containsPlayer)
            return;


        if (other.tag == "Player")
        {
            StartAlert();
            containsPlayer = false;

            GameManager.PlayerLeftCircle();
        }
    }

    // Starts the alert sound - if game is playing
    public void StartAlert()
    {
        if (!GameManager.isGamePlaying)
            return;

        SoundEffectManager.StartAlertSound();
    }

    // Stops the alert playing
    public void StopAlert()
    {
        SoundEffectManager.StopAlertSound();
    }

    // Update is called once per frame
    void Update () {

        // Always smoothly move scale towards targetSale
        circleTranform.localScale = Vector2.Lerp(circleTranform.localScale, targetScale, Time.deltaTime * scaleSpeed);
    }

    // Gets the radius that this circle currently bounces objects at
    public float GetRadius()
    {
        // Uses the target scale rather than the current one, so the bounce radius changes at once
        // while the sprite catches up.
        return radius * targetScale.x;
    }
}
