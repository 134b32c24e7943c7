using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// This is the boss's Gun
public class BossGun : MonoBehaviour
{
    /// <summary>
    /// Each gun needs an Animator with a "Fire" trigger; Fire throws without one.
    /// </summary>
    private Animator animator;                      // Animator - to play the explosion animation
    private Transform gunTransform;                 // Gun's tranform
    public Transform bulletSpawnTransform;          // Spawning point for bullets
    public Transform parentTransform;               // Gun's parent transform
    public Transform bossTransform;                 // Boss's parent transform

    [HideInInspector]
    public BoxCollider2D boxCollider;               // Gun's boxCollider
    /// <summary>
    /// Normal guns fire along -up; reversed guns fire along +up.
    /// </summary>
    public bool reverseFireDirection;               // If the back guns (which are already rotated to near the front) need to fire the in the reverse direction as normal

    private Obstacle bullet;                        // The bullet that is spawned and bounces out of the gun
    private float bulletForce;                      // The Force that is applied to the bullet while firing along gun's direction
    
    // Use this for initialization
    void Awake()
    {
        gunTransform = transform;
        parentTransform = gunTransform.parent;
        animator = GetComponent<Animator>();        // Read Animator
        boxCollider = GetComponent<BoxCollider2D>();
    }

    // Fire the given bullet out of the gun at the given force
    public void Fire(Obstacle obstacle,float force, float impulse,Vector2 scale, float angularVel)
    {
        // Each bullet's routine gets its own force, so a second Fire doesn't change it.
        bullet = obstacle;
        bulletForce = force;

        animator.SetTrigger("Fire");                  // Play firing animation

        // Set the bullets initial position and value, then allow it

        // if the gun is reversed, fire down, not up
        float directionMult;
        if (reverseFireDirection)
        {
            directionMult = 1f;
        }
        else
        {
            directionMult = -1f;
        }

        // Calculates the correct direction the object with move in
        Vector2 dir = gunTransform.up * directionMult;

        bullet.obstacleTransform.position = (Vector2)bulletSpawnTransform.position;          // Set bullets position
        // The bullet is turned so its up axis is the firing direction, which the exit routine and
        // launch both use.
        bullet.obstacleTransform.up = dir;                                         // Initially, object only moves along this direction

        // Set position and size
        bullet.obstacleTransform.localScale = scale;                                                                            // Set scale
        // Bomb animators are switched off while the bomb leaves the gun and turned back on once it
        // is released.
        bullet.DidSpawn();
        if(obstacle is Bomb)
        {
            Bomb b = (Bomb)obstacle;
            b.animator.enabled = false;
        }

        // Move Bomb from the Gun
        bullet.obstacleTransform.parent = bossTransform;            // Bullet moves with the boss - so keeps up with boss still being offscreen
        bullet.body.isKinematic = true;                             // Temporarily comes out of phisics standpoint, as it moves out of the gun

        StartCoroutine(FireBulletRoutine(bullet, force, impulse));
    }

    // For MultiGun - This function is called when each bullet is in the final position
    public void TimeToFire()
    {
        // NOTHING HERE - INSTEAD DONE IN FIRE()
    }

    // Moves the bullet out of the gun at the correct speed, then allows back into physics
    private IEnumerator FireBulletRoutine(Obstacle obstacle, float force, float impulse)
    {
        Transform trans = obstacle.obstacleTransform;                                  // The transform of the bullet
        // The slide-out speed is 1.8 times the launch impulse.
        float speed = impulse*1.8f;                                                                    // The speed to move the bullet out 
        float dist = 0;                                                                       // Dist travelled so far
        // The bullet slides four times its GetSize().y before it is released.
        float targetDist = obstacle.GetSize().y *8f* 0.5f;                                       // The dist it must travel (in this case, so it will be 3/4 out of gun)
        float d = 0;                                                                            // Amount to move the object this frame
        while(dist < targetDist)
        {
            // Adjust position
            d = speed * Time.deltaTime;
            Vector3 pos = trans.position;
            pos += d * obstacle.obstacleTransform.up;
            dist += d;

            trans.position = pos;
            yield return null;
        }

        // Now the object is out of the gun, so we can let it run as normal

        // Separate from boss, back into normal world, and give all standard forces
        obstacle.obstacleTransform.parent = null;
        obstacle.body.isKinematic = false;
        // Once released, it moves at speed impulse along its up axis, plus a steady force scaled
        // by mass so the acceleration is the same for any mass.
        obstacle.body.velocity = obstacle.obstacleTransform.up*impulse;
        obstacle.SetMoveForce(force * obstacle.obstacleTransform.up * obstacle.body.mass);

        if (obstacle is Bomb)
        {
            Bomb b = (Bomb)obstacle;
            b.animator.enabled = true;
        }
    }
}
