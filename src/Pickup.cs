/*
 * When an object tagged Player touches this collectible, it plays a sound, reports itself to
 * GameManager, and is pulled toward that object each physics step until PickedUpAnimationFinished
 * frees it. It is also freed once it leaves destroyRect.
 */
using UnityEngine;

public class Pickup : MonoBehaviour {
    [HideInInspector]
    public Transform pickupTransform;

    public int type;
    public float value = 0.5f;

    private Transform targetTransform;
    [HideInInspector]
    public Rigidbody2D body;
    private bool hasBeenPickedUp = false;
    private Animator animator;

    private void Awake() {
        animator = GetComponent<Animator>();
        pickupTransform = transform;
        body = GetComponent<Rigidbody2D>();
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if(other.tag == "Player") {
            targetTransform = other.transform;
            WasPickedUp();
        }
    }

    private void WasPickedUp() {
        // The flag stops repeated triggers from counting the pickup twice; only Reset clears it.
        if(!hasBeenPickedUp) {
            hasBeenPickedUp = true;
            SoundEffectManager.PlayPickupSound();
            GameManager.PickupWasPickedUp(this);

            animator.SetTrigger("Picked Up");
        }
    }

    public void PickedUpAnimationFinished() {
        GameManager.spawnManager.FreePickup(this);
    }

    private void FixedUpdate() {
        if(hasBeenPickedUp) {
            // The pull grows with distance; at 0.5 units it is a force of 50.
            body.AddForce((targetTransform.position - pickupTransform.position) * 100);
        }
    }

    private void Update() {
        if(!StandardSpawnManager.destroyRect.Contains(pickupTransform.position)) {
            GameManager.spawnManager.FreePickup(this);
        }
    }

    public void DidSpawn() {

    }

    public void Reset() {
        hasBeenPickedUp = false;
    }
}
