/*
 * Runs a bomb from idle to explosion: its first collision arms it, a one-second timer tints it
 * toward overloadColor, and then it explodes. Once hasExploded is set, collisions stop arming it
 * and instead push each touching body once. ExplosionFinished hands the bomb back to the spawn
 * manager, and Reset restores the flags, layer and ignored collisions so a reused bomb starts
 * fresh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Bomb : Obstacle {
    [HideInInspector]
    public Animator animator;

    private Collider2D bombCollider;
    private bool hasTimerStarted = false;
    private float lifetime = 1f;
    private bool hasExploded;

    private AudioSource audioSource;

    private Color startColor;
    public Color overloadColor;

    private float startVolume;

    [HideInInspector]
    public float scaleMultiplier = 1f;

    /// <summary>
    /// Kept so that a restart or Reset can stop the running timer coroutine.
    /// </summary>
    private IEnumerator timerRoutine;

    /// <summary>
    /// Both lists grow during one explosion and are emptied only by Reset.
    /// </summary>
    private List<Rigidbody2D> hitByExplosion = new List<Rigidbody2D>();
    private List<Collider2D> ignoredColliders = new List<Collider2D>();

    private void Awake() {
        animator = GetComponent<Animator>();
        bombCollider = GetComponent<Collider2D>();

        body = GetComponent<Rigidbody2D>();
        obstacleTransform = transform;
        spriteRenderer = obstacleTransform.Find("Sprite").GetComponent<SpriteRenderer>();

        audioSource = GetComponent<AudioSource>();

        startColor = spriteRenderer.color;
    }

    private void Start() {
        startVolume = audioSource.volume;
        audioSource.clip = SoundEffectManager.singleton.bombArmedSound;
    }

    private void OnEnable() {
        // A random start point keeps bombs spawned together from flashing in step.
        animator.Play("Flash", 0, Random.value);
    }

    private void Update() {
        if(!StandardSpawnManager.destroyRect.Contains(obstacleTransform.position)) {
            GameManager.spawnManager.FreeBomb(this);
        }

        // startVolume is captured in Start, so muting here never loses the configured level.
        audioSource.volume = spriteRenderer.isVisible && GameManager.singleton.isPlayerInCircle ? startVolume : 0f;
    }

    private void LateUpdate() {
        if(hasExploded) {
            // LateUpdate runs after the animator, so this scale overrides any animated scale for
            // the rest of the explosion.
            obstacleTransform.localScale = startingScale * scaleMultiplier;
        }
    }

    public void Explode() {
        if(GameManager.singleton.isPlayerInCircle) {
            SoundEffectManager.PlayBombExplosionSound();
        }
        
        // A bomb can explode straight from its timer, so it is detached and made dynamic here as
        // well as on arming.
        obstacleTransform.parent = null;
        body.isKinematic = false;
        animator.enabled = true;
        hasExploded = true;

        // Reset puts the bomb back on layer 12.
        gameObject.layer = 14;

        animator.SetTrigger("Explode");
    }

    private void OnCollisionEnter2D(Collision2D coll) {
        // Collisions after arming and before exploding do nothing.
        if(!hasTimerStarted) {
            obstacleTransform.parent = null;
            body.isKinematic = false;
            animator.enabled = true;
            StartTimer();
        } else if(hasExploded) {
            Rigidbody2D attachedBody = coll.collider.attachedRigidbody;

            // Every collider on a body shares the one list entry, so each body gets a single
            // impulse per explosion; a collider with no body, such as a wall, is not pushed.
            if(attachedBody != null && !hitByExplosion.Contains(attachedBody)) {
                hitByExplosion.Add(attachedBody);

                // Later contacts with this collider are dropped; Reset turns them back on.
                Physics2D.IgnoreCollision(coll.collider, bombCollider);
                ignoredColliders.Add(coll.collider);
                Vector2 forceDir = coll.contacts[0].normal;
                float forceScale = 0f;
                int layer = attachedBody.gameObject.layer;

                // The impulse depends on the body's layer; for example, layer 9 gets 3 and the
                // bomb layers 12 and 13 get 0.8. Other layers get zero force but are still
                // recorded.
                if(layer == 8) {
                    forceScale = 10f;
                } else if(layer == 9) {
                    forceScale = 3f;
                } else if(layer == 11) {
                    forceScale = 10f;

                    GameManager.HitBossWithBomb();
                } else if(layer == 12 || layer == 13) {
                    forceScale = 0.8f;
                }

                attachedBody.AddForce(-forceDir * forceScale, ForceMode2D.Impulse);
            }
        }
    }

    public void StartTimer() {
        if(hasTimerStarted)
            return;

        hasTimerStarted = true;
        animator.SetTrigger("Fast");
        // Layer 13 marks an armed bomb, as opposed to 12 set by Reset.
        gameObject.layer = 13;

        if(timerRoutine != null) {
            StopCoroutine(timerRoutine);
        }

        timerRoutine = TimerRoutine();
        StartCoroutine(timerRoutine);
    }

    private IEnumerator TimerRoutine() {
        float timer = 0f;
        while(timer < lifetime) {
            yield return null;

            timer += Time.deltaTime;

            // With a lifetime of 1, at timer 0.5 the tint is halfway; the final step can
            // overshoot, and Lerp clamps it.
            spriteRenderer.color = Color.Lerp(startColor, overloadColor, timer/ lifetime);
        }

        Explode();
    }

    public void ExplosionFinished() {
        GameManager.spawnManager.FreeBomb(this);
    }

    public void OnAnimationFlash() {
        audioSource.Play();
    }

    public override void Reset() {
        base.Reset();
        if(timerRoutine != null)
            StopCoroutine(timerRoutine);

        timerRoutine = null;
        scaleMultiplier = 1f;
        gameObject.layer = 12;
        hasExploded = false;
        hasTimerStarted = false;
        spriteRenderer.color = startColor;
        body.drag = 1f;
        obstacleTransform.parent = null;
        body.isKinematic = false;
        animator.enabled = true;

        // Undoes every IgnoreCollision made during the last explosion, so a reused bomb collides
        // normally again.
        foreach(Collider2D c in ignoredColliders) {
            Physics2D.IgnoreCollision(c, bombCollider, false);
        }
        ignoredColliders.Clear();
        hitByExplosion.Clear();
    }
}
