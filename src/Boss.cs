using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives the boss through its entry, transform and firing states, keeps it on a circular orbit
/// around orbitCentre, turns it to face the centre with the chosen side, and steps through nine hit
/// stages ending in death.
/// </summary>
public class Boss : MonoBehaviour
{
    /// <summary>
    /// WaitingToTransform and WaitingToUnTransform are only left through the animation event
    /// callbacks TransformAnimationOver and UnTransformAnimationOver, so every form change depends
    /// on those events firing.
    /// </summary>
    public enum State { EnteringScene, WaitingToStart, WaitingToTransform, WaitingToUnTransform, WaitingToFire, WaitingToRotate, Active };
    private State state;           // Boss's current State

    /// <summary>
    /// Forms go in the fixed order Front1..Front3, Side1..Side3, Back1..Back3, one per hit, and
    /// WasHurt sets them by stage number.
    /// </summary>
    public enum Form { Front1, Front2, Front3, Side1, Side2, Side3, Back1, Back2, Back3 };    
    private Form form;             // Boss's current Form

    [HideInInspector] public Transform bossTransform;    // Boss's Transform

    private Animator animator;                          // Boss's animator
    [HideInInspector] public Rigidbody2D bossBody;      // Boss's RigidBody

    //----------------------------------------------
    // Boss Orbit
    //----------------------------------------------    
    public float orbitRadius = 2.8f;        // The radius that the Boss wants to move in, relative to the center
    /// <summary>
    /// Signed value: its sign picks the orbit direction and its size the push along the tangent,
    /// and ChangeSpeed keeps it between the inner and outer range bounds.
    /// </summary>
    private float angularMoveForce;         // The angular move force that the boss uses, relative to the orbit center
    private float startingAngularMoveForce = 1f;    // The boss's initial angular move force
    /// <summary>
    /// With the defaults 1.8 and 4, ChangeSpeed gives a magnitude between 0.9 and 2.1; WasHurt
    /// raises both bounds in the back forms.
    /// </summary>
    private float angularMoveInnerRange = 1.8f;     // The lower average value of the angular move range   
    private float angularMoveOuterRange = 4f;       // The upper average value of the angular move range   

    private float rotateForce = 2f;                 // When the boss is rotating to another side, the force it uses to do so
    private Vector2 orbitCentre = new Vector2(0, 0);// The centre of the boss's orbit
    private float orbitCorrectForce = 2f;           // The force that the boss uses to regain its orbit after being knocked out of it

    //----------------------------------------------
    // Boss Guns
    //----------------------------------------------    

    private AudioSource fireAudioSource;    // This boss's FiresSounds
    /// <summary>
    /// Every gun array must be assigned in the inspector, because Awake iterates each one and a
    /// null array would throw there.
    /// </summary>
    public BossGun[] frontGuns;             // The array of guns on the boss's from
    public BossGun[] halfArmGuns;           // The array of guns on the boss's half arm
    public BossGun[] fullArmGuns;           // The array of guns on the boss's full arm
    public BossGun[] sideGuns;              // The array of guns on the boss's sides
    public BossGun[] sideMainGuns;          // The array of big guns on the boss's sides
    public BossGun[] extraSideGuns;         // The array of guns on the boss's side RocketLaunchers
    public BossGun[] backMainGuns;          // The array of big guns on the boss's side
    public BossGun[] backSecondGuns;        // The array of gun on the boss's side RocketLaunchers
    public BossGun[] backThirdGuns;         // The array of gun on the boss's back RocketLaunchers

    private StandardSpawnManager spawnManager;  // The StandardSpawnManager that is in use

    private float timer;                    // The boss's Timer

    private float fireInterval = 0.7f;      // How often the boss fires its front guns
    private float armFireInterval = 0.6f;   // How often the boss fires its arm guns
    private float sideFireInterval = 0.15f; // How often the boss fires its side guns
    private float extraSideFireInterval = 2f;   // How often the boss fires its side RocketLaunchers
    private float sideMiddleFireInterval = 0.9f; // How often the boss fires its side Middle Gun
    private float backFireInterval = 1f;    // How often the boss fires its back gun
    private float backLauncherFireInterval = 1f;       // How often the boss fires its back RocketLaunchers
    private float firstBombFrequency = 7f;  // How long until the boss fires its first bomb
    private float bombFrequency = 5f;       // How often the boss fires its bombs
    private float bombFrequencyVariation = 1f;      // The variation in frequency of the boss's bombs

    private int currentFrontGun;            // The Boss's current front gun
    private float armTimer;                 // The boss's first arm timer
    private float armTimer2;                // The boss's second arm timer
    /// <summary>
    /// Cycles 0, 1, 2 in Side1, meaning the left pair, the right pair, then a main side gun; Side2
    /// and Side3 only flip it between 0 and 1.
    /// </summary>
    private int currentSideGunSide;         // The Boss's current side gun - left, right or middle
    private float extraSideTimer;           // The boss's extraSideTimer
    private float sideMiddleTimer;          // The boss's sideMiddleTimer
    /// <summary>
    /// Flipped before each Back3 volley, so the first volley uses the third guns and later ones
    /// alternate with the second guns.
    /// </summary>
    private int currentBackGunSide;         // The Boss's current back gun - side one (half a rocket launcher), or side two (the rocket launcher)
    private float backLauncherTimer;        // The boss's back rocket timer
    private float bombTimer;                // The boss's bomb timer

    //----------------------------------------------
    // Speed Change
    //----------------------------------------------    

    private int currentStage;                   // Which stage the boss is on

    /// <summary>
    /// Picks which local axis is turned to face the orbit centre; Down is the default and is used
    /// for the front forms.
    /// </summary>
    private enum Direction { Down, Up, Left, Right };       // The boss's move Direction
    private Direction currentDirection;         // The boss's current move Direction
    IEnumerator speedRoutine;                   // Coroutine that changed the boss's speed

    // Use this for initialization
    void Awake()
    {
        // The guns take this cached transform in the loops below, so it has to be set before them.
        bossTransform = transform;

        //--------------------------------------------
        // Get Components
        //--------------------------------------------
        bossBody = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
        fireAudioSource = GetComponent<AudioSource>();

        //--------------------------------------------
        // Give all the guns access to boss component
        //--------------------------------------------
        foreach (BossGun gun in frontGuns)
        {
            gun.bossTransform = bossTransform;
        }

        foreach (BossGun gun in halfArmGuns)
        {
            gun.bossTransform = bossTransform;
        }

        foreach (BossGun gun in fullArmGuns)
        {
            gun.bossTransform = bossTransform;
        }

        foreach (BossGun gun in sideGuns)
        {
            gun.bossTransform = bossTransform;
        }
        foreach (BossGun gun in sideMainGuns)
        {
            gun.bossTransform = bossTransform;
        }
        foreach (BossGun gun in extraSideGuns)
        {
            gun.bossTransform = bossTransform;
        }

        foreach (BossGun gun in backMainGuns)
        {
            gun.bossTransform = bossTransform;
        }
        foreach (BossGun gun in backSecondGuns)
        {
            gun.bossTransform = bossTransform;
        }
        foreach (BossGun gun in backThirdGuns)
        {
            gun.bossTransform = bossTransform;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Runs in Start rather than Awake so SoundEffectManager and GameManager have finished
        // their own Awake setup first.
        fireAudioSource.clip = SoundEffectManager.singleton.bossGunSound;       // Gives boss standardGunSounds
        spawnManager = (StandardSpawnManager)GameManager.spawnManager;          // Gets the SpawnManager
        angularMoveForce = startingAngularMoveForce;                            // Starts the correct Angular Velocity
        // Counts down during Active; once it goes below zero the next shot from any gun becomes a
        // bomb, and FireGun then resets it.
        bombTimer = firstBombFrequency;

        // Gives a random speed straight away, so the first orbit may go either way.
        ChangeSpeed();      // Changes the speed initially
    }

    // Update is called once per frame
    void Update()
    {
    }

    // Runs every fixed Time.Timestep
    void FixedUpdate()
    {
        Vector2 pos = bossBody.position;
        Vector2 offset;

        switch (state)
        {
            //--------------------------------------
            case State.EnteringScene:
                // Entering the scene, have to wait until at correct position
                if (pos.y < orbitRadius)
                {
                    timer = 0;
                    state = State.WaitingToStart;
                }
                else
                {
                    // There is no orbit correction or turning force while entering, so only this
                    // push moves the boss down.
                    bossBody.AddForce(new Vector2(0, -1));
                }
                break;

            //--------------------------------------
            case State.WaitingToStart:

                // Wait in position for 3 seconds, then changes to front form
                timer += Time.fixedDeltaTime;
                if (timer > 3)
                {
                    // The front transform animation ends by calling TransformAnimationOver, which
                    // moves the boss on to WaitingToFire.
                    animator.SetBool("Front Form", true);
                    state = State.WaitingToTransform;
                    timer = 0;
                }
                break;

            //--------------------------------------
            case State.WaitingToFire:

                // Wait 2 seconds after this transformation is over, to give time for target downwards
                timer += Time.fixedDeltaTime;
                if (timer > 2)
                {
                    state = State.Active;
                    timer = 0;
                }
                break;

            //--------------------------------------
            case State.Active:

                bombTimer -= Time.fixedDeltaTime;
                // Do the bossFires for the correct forms
                if (form == Form.Front1 || form == Form.Front2 || form == Form.Front3)
                {
                    // Always true, since the outer check is the same test.
                    if (form == Form.Front1 || form == Form.Front2 || form == Form.Front3)
                    {
                        // An interval of zero or less turns this gun group off rather than firing
                        // every step.
                        if (fireInterval > 0)
                        {
                            timer += Time.fixedDeltaTime;
                            if (timer > fireInterval)
                            {
                                // The interval is subtracted instead of resetting to zero, so
                                // leftover time carries over and the fire rate holds even if a
                                // step overshoots.
                                timer -= fireInterval;
                                // Switches between front guns 0 and 1, so frontGuns must have at
                                // least two entries.
                                currentFrontGun = 1 - currentFrontGun;
                                FireFront(currentFrontGun, bombTimer < 0);
                            }
                        }
                    }
                    if (form == Form.Front2 || form == Form.Front3)
                    {
                        if (armFireInterval > 0)
                        {
                            // Time.deltaTime inside FixedUpdate returns the fixed timestep, so it
                            // advances at the same rate as the timers that use fixedDeltaTime.
                            armTimer += Time.deltaTime;
                            if (armTimer > armFireInterval)
                            {
                                armTimer -= armFireInterval;
                                FireHalfArm(Random.Range(0, halfArmGuns.Length), bombTimer < 0);
                            }
                        }

                    }
                    if (form == Form.Front3)
                    {
                        if (armFireInterval > 0)
                        {
                            armTimer2 += Time.deltaTime;
                            if (armTimer2 > armFireInterval)
                            {
                                armTimer2 -= armFireInterval;
                                FireFullArm(Random.Range(0, fullArmGuns.Length), bombTimer < 0);
                            }
                        }
                    }
                }
                else if (form == Form.Side1 || form == Form.Side2 || form == Form.Side3)
                {
                    if (form == Form.Side1)
                    {
                        timer += Time.deltaTime;
                        if (timer > sideFireInterval)
                        {
                            timer -= sideFireInterval;

                            if (currentSideGunSide == 2)
                            {
                                // Only indices 0 and 1 are ever picked, so sideMainGuns needs at
                                // least two entries.
                                FireMainSide(Random.Range(0, 2), bombTimer < 0);
                            }
                            else
                            {
                                // State 0 fires guns 0 or 1 and state 1 fires guns 2 or 3, so
                                // sideGuns needs at least four entries.
                                FireSide(currentSideGunSide == 0 ? Random.Range(0, 2) : Random.Range(2, 4), bombTimer < 0);
                            }
                            currentSideGunSide = (currentSideGunSide + 1) % 3;
                        }
                    }
                    else if (form == Form.Side2 || form == Form.Side3)
                    {
                        timer += Time.deltaTime;
                        if (timer > sideFireInterval)
                        {
                            timer -= sideFireInterval;
                            FireSide(currentSideGunSide == 0 ? Random.Range(0, 2) : Random.Range(2, 4), bombTimer < 0);
                            currentSideGunSide = 1 - currentSideGunSide;
                        }

                        sideMiddleTimer += Time.deltaTime;
                        if (sideMiddleTimer > sideMiddleFireInterval)
                        {
                            sideMiddleTimer -= sideMiddleFireInterval;
                            FireSideMiddle(bombTimer < 0);
                        }
                    }

                    if (form == Form.Side3)
                    {
                        extraSideTimer += Time.deltaTime;
                        if (extraSideTimer > extraSideFireInterval)
                        {
                            extraSideTimer -= extraSideFireInterval;
                            FireExtraSide(Random.Range(0, extraSideGuns.Length), bombTimer < 0);
                        }
                    }


                }
                else if (form == Form.Back1 || form == Form.Back2 || form == Form.Back3)
                {
                    timer += Time.deltaTime;
                    if (timer > backFireInterval)
                    {
                        timer -= backFireInterval;
                        // Only backMainGuns[0] is ever fired.
                        FireBackMain(0, bombTimer < 0);
                    }

                    if (form == Form.Back2)
                    {
                        backLauncherTimer += Time.deltaTime;
                        if (backLauncherTimer > backLauncherFireInterval)
                        {
                            backLauncherTimer -= backLauncherFireInterval;
                            // Both sides fire in the same step and share the bomb flag, so if both
                            // are bombs the second call takes another bomb.
                            FireBackSecond(0, bombTimer < 0);                   // Left
                            FireBackSecond(1, bombTimer < 0);                   // Right                                                      
                        }
                    }
                    if (form == Form.Back3)
                    {
                        backLauncherTimer += Time.deltaTime;
                        if (backLauncherTimer > backLauncherFireInterval)
                        {
                            backLauncherTimer -= backLauncherFireInterval;

                            currentBackGunSide = 1 - currentBackGunSide;
                            if (currentBackGunSide == 0)
                            {
                                FireBackSecond(0, bombTimer < 0);               // Left
                                FireBackSecond(1, bombTimer < 0);               // Right                                 
                            }
                            else
                            {
                                FireBackThird(0, bombTimer < 0);                // Left
                                FireBackThird(1, bombTimer < 0);                // Right
                            }
                        }
                    }
                }

                break;
        }


        // Later positions are measured from orbitCentre, so moving the centre moves the whole
        // orbit.
        offset = pos - orbitCentre;     // Take away the orbit Centre, so allow for moving orbitCentre
        float offsetLen = offset.magnitude;
        // If the boss is exactly on the centre, offsetLen is zero and this division gives NaN.
        offset /= offsetLen;           // Normalise the Offset Vector

        // Rotates the unit offset by -90 degrees to get the clockwise tangent; a negative
        // angularMoveForce reverses it.
        Vector2 moveDir = new Vector2(offset.y,-offset.x);   // Get the Move direction - Perpendicular

        // Always correct orbit position unless entering the scene
        if(state != State.EnteringScene)
        {
            // The 0.1 dead band stops the correction from flipping back and forth around the
            // radius; the force grows with distance from the centre.
            if (offsetLen < orbitRadius - 0.1f)
            {
                bossBody.AddForce(offset * orbitCorrectForce* offsetLen);               // Add force away from origin if it is Inside the boundary
            }
            else if (offsetLen > orbitRadius+0.1f)
            {
                bossBody.AddForce(-offset * orbitCorrectForce*offsetLen);               // Add force toward the origin if it is Outside the orbit
            }
        }

        // Apply our Move Force to do the orbiting - But only while active
        if (state == State.WaitingToFire || state == State.Active)
        {
            // No orbiting force before WaitingToFire, so the boss holds its place while it waits
            // and transforms.
            bossBody.AddForce(moveDir * angularMoveForce);      // Adds the move force to the current position
        }
                

        Vector2 angleVec;

        switch (currentDirection)                   // Works out the angle that the boss points in
        {
            case Direction.Up:      angleVec = bossTransform.up; break;
            case Direction.Down:    angleVec = -bossTransform.up; break;
            case Direction.Left:    angleVec = -bossTransform.right; break;
            case Direction.Right:   angleVec = bossTransform.right; break;
            default: angleVec = -bossTransform.up; break;
        }
        
        // Rotate from the Current Angle to the correct one
        Vector2 rotateToVec = -offset;         // Verctor that represent the rotation to "Currect" alignment from Current

        // The 2D cross product of the facing axis and the centre direction; zero means parallel,
        // and its sign gives which way to turn.
        float cross = angleVec.x * -rotateToVec.y + angleVec.y * rotateToVec.x;      // Works out if the angleVec is aligned to point towards the back of the boss
        float cross_abs = Mathf.Abs(cross);                                        // Works out how far off we are
        // A cross near zero also holds when the axis points straight away from the centre, so that
        // pose counts as aligned too.
        bool aligned = cross_abs < 0.01f;                                          // If the cross is low enough, it is aligned

        // If not aligned to target, apply torques - Clip the torque so won't wobble during alignment
        if (!aligned)                              
        {
            bool right = cross < 0;

            if (right)
            {
                // The torque is scaled by inertia so the angular acceleration is rotateForce
                // whatever the body's mass.
                bossBody.AddTorque(rotateForce*bossBody.inertia);      // Turn CCW to get to the correct Angle
            }
            else
            {
                bossBody.AddTorque(-rotateForce*bossBody.inertia);     // Turn CW to get to the Correct Angle
            }
        }
        else
        {
            // Has finished Rotating. So do effects dependent on mode, such as sliding, transforming etc.
            if (state == State.WaitingToRotate)
            {
                // Only Side1 and Back1 start a new transform here, after UnTransformAnimationOver
                // has set a new facing direction.
                switch (form)
                {
                    case Form.Side1:
                        state = State.WaitingToTransform;
                        animator.SetBool("Side Form", true);
                        break;
                    case Form.Back1:
                        state = State.WaitingToTransform;
                        animator.SetBool("Back Form", true);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Puts the boss straight into the front transform and skips the entry and wait; the entry
    /// state is not checked.
    /// </summary>
    public void SkipToStart()
    {
        animator.SetBool("Front Form", true);
        state = State.WaitingToTransform;
        timer = 0;
    }

    // Handles the end of the front transformation animation - Chanages to waitingToFire and changes the Speed
    public void TransformAnimationOver()
    {
        // Ignores stray animation events that arrive outside WaitingToTransform.
        if (state == State.WaitingToTransform)
        {
            state = State.WaitingToFire;

            // Try to stop the speed routine early
            if (speedRoutine != null)
            {
                // Stopping the old routine first keeps two speed changers from running at once.
                StopCoroutine(speedRoutine);
            }
            // Every 4 seconds there is a 70% chance of a new random speed.
            speedRoutine = ChangeSpeedRoutine(4, 0.7f);
            StartCoroutine(speedRoutine);                                       // Start changing of the Speeds
        }        
    }

    // Handles the end of the non-Front transformation animation - changes to Waiting to Fire and changes the speed
    public void UnTransformAnimationOver()
    {
        // Only Side1 and Back1 are handled; in any other form the state stays
        // WaitingToUnTransform.
        if (state == State.WaitingToUnTransform)
        {
            switch (form)
            {
                case Form.Side1:
                    state = State.WaitingToRotate;
                    currentDirection = Direction.Left;      // Uses the left and right faces
                    break;
                case Form.Back1:
                    state = State.WaitingToRotate;
                    currentDirection = Direction.Up;    
                    break;
            }
        }        
    }

    // Continually changes the Speed at regular intervals - gives a ramping up effect
    public IEnumerator ChangeSpeedRoutine(float time, float chance)
    {
        // Runs until stopped; WasHurt clears speedRoutine on the hits that hand over to a new
        // routine.
        while (true)
        {
            yield return new WaitForSeconds(time);

            if (Random.value < chance)
            {
                ChangeSpeed();                                                          // Random chance of changing the speed
            }
        }
    }

    // Changes the AngularMoveSpeed randomly in each directoin, but uses the Inner and Outer Move Forces to limit the speed to a certain range
    private void ChangeSpeed()
    {
        float width = angularMoveOuterRange - angularMoveInnerRange;                    // How wide the range is (double the amount)
        // For example, with 1.8 and 4: width 2.2, so middle falls in [-1.1, 1.1).
        float middle = Random.value * width - width / 2.0f;                             // Gets value somewhere in that range (from -A to +A
        // Adds ±0.9, so the result falls in [-2.0, -0.9] or [0.9, 2.0]. When middle is exactly
        // zero, Mathf.Sign returns 1, giving +0.9.
        middle += Mathf.Sign(middle)*angularMoveInnerRange / 2.0f;                      // Pushes the value out to somewhere from (-OUTER --> -INNER,   INNER --> OUTER)

        angularMoveForce = middle;
    }

    public void FireFront(int gun, bool bomb)
    {
        FireGun(frontGuns[gun], bomb, 3f, new Vector2(2f, 2f));
    }

    public void FireHalfArm(int gun, bool bomb)
    {
        FireGun(halfArmGuns[gun], bomb, 2f, new Vector2(2f, 1f));
    }

    public void FireFullArm(int gun, bool bomb)
    {
        FireGun(fullArmGuns[gun], bomb, 2f, new Vector2(2f, 1f));
    }

    public void FireSide(int gun, bool bomb)
    {
        // Guns 1 and 3 never fire bombs, so when they get the flag they fire a normal obstacle and
        // bombTimer keeps running.
        FireGun(sideGuns[gun], bomb && gun != 1 && gun != 3, 2f, new Vector2(1f, 1f), SpawnManager.Mass.SuperLight);
    }

    public void FireMainSide(int gun, bool bomb)
    {
        FireGun(sideMainGuns[gun], bomb, 2f, new Vector2(1f, 1f), SpawnManager.Mass.SuperLight);
    }

    public void FireSideMiddle(bool bomb)
    {
        // Always uses side main gun 0, but bigger and with the Light mass.
        FireGun(sideMainGuns[0], bomb, 2f, new Vector2(3f, 1f), SpawnManager.Mass.Light);
    }

    public void FireExtraSide(int gun, bool bomb)
    {
        FireGun(extraSideGuns[gun], bomb, 3f, new Vector2(2f, 1f), SpawnManager.Mass.Light);
    }

    public void FireBackMain(int gun, bool bomb)
    {
        FireGun(backMainGuns[gun], bomb, 4f, new Vector2(3f, 3f));
    }

    public void FireBackSecond(int gun, bool bomb)
    {
        FireGun(backSecondGuns[gun], bomb, 3f, new Vector2(1f, 3f));
    }

    public void FireBackThird(int gun, bool bomb)
    {
        FireGun(backThirdGuns[gun], bomb, 3f, new Vector2(1f, 3f));
    }

    // Obtains a bullet from the correct spawnManager, and tells given gun object to fire it
    public void FireGun(BossGun gun, bool bomb, float force, Vector2 size,SpawnManager.Mass mass = SpawnManager.Mass.Normal,float angularVel = 0f)
    {
        // Plays gunfire if the player is within the circle
        if (GameManager.singleton.isPlayerInCircle)
        {
            fireAudioSource.Play();
        }

        if (bomb)
        {
            Bomb bullet = ObtainBomb();
            // Bombs are given no continuous force and a fixed exit speed of 2, whatever force the
            // caller passed.
            gun.Fire(bullet, 0, 2f, size,angularVel);
            // With the defaults, the next bomb comes after 4.5 to 5.5 seconds.
            bombTimer = bombFrequency + bombFrequencyVariation * (Random.value - 0.5f);
        }
        else
        {
            Obstacle bullet = spawnManager.ObtainObstacle(mass);
            gun.Fire(bullet, force, force, size,angularVel);
        }
    }

    // Obtains a bullet from the correct spawnManager, and tells given gun object to fire it
    public void FireMultiGun(MultiBossGun gun, int spawnIndex, bool bomb, float force, Vector2 size, SpawnManager.Mass mass = SpawnManager.Mass.Normal, float angularVel = 0)
    {
        // Plays gunfire if the player is within the circle
        if (GameManager.singleton.isPlayerInCircle)
        {
            fireAudioSource.Play();
        }

        if (bomb)
        {
            Bomb bullet = ObtainBomb();
            gun.Fire(spawnIndex, bullet, 0, 2f, size, angularVel);
            bombTimer = bombFrequency + bombFrequencyVariation * (Random.value - 0.5f);
        }
        else
        {
            Obstacle bullet = spawnManager.ObtainObstacle(mass);
            gun.Fire(spawnIndex, bullet, force, force, size, angularVel);
        }
    }

    // Gets the next Bomb and sets its drag to zero
    private Bomb ObtainBomb()
    {
        Bomb bomb = spawnManager.ObtainBomb();
        // Bombs lose their drag, so the launch speed keeps them moving.
        bomb.body.drag = 0;
        return bomb;
    }

    //*********************************************************************
    // Game Flow Methods
    //*********************************************************************

    // Runs when this boss has just been hurt
    public void WasHurt()
    {
        if (!GameManager.isGamePlaying)
            return;

        // Allow only while active
        if (state == State.Active)
        {
            // The hurt sound only plays while the player is in the circle, the same rule the
            // gunfire sound follows.
            if (GameManager.singleton.isPlayerInCircle)
            {
                SoundEffectManager.PlayBossHurtSound();
            }                
            // Each hurt moves to the next stage; stage 9 triggers death. Every stage leaves Active,
            // so hits are ignored until the next form is ready, and for good after death.
            currentStage++;
            // After a form change, the first bomb waits the longer starting delay again.
            bombTimer = firstBombFrequency;

            // Change the boss's form to the next one
            switch (currentStage)
            {
                case 1:
                    // From stage 1 on the front guns fire every 3 seconds instead of 0.7.
                    fireInterval = 3;
                    animator.SetBool("Arms Half Out", true);                    
                    form = Form.Front2;

                    state = State.WaitingToTransform;

                    // Try to stop the speed routine early
                    if (speedRoutine != null)
                    {
                        StopCoroutine(speedRoutine);
                    }
                    // speedRoutine is cleared so that the transform callback starts a new one;
                    // stages 2, 4 and 8 leave the old routine running.
                    speedRoutine = null;
                    break;

                case 2:
                    armFireInterval = 1.2f;
                    state = State.WaitingToTransform;
                    animator.SetBool("Arms Full Out", true);
                    form = Form.Front3;
                    break;

                case 3:
                    animator.SetBool("Front Form", false);
                    animator.SetBool("Arms Half Out", false);
                    animator.SetBool("Arms Full Out", false);
                    form = Form.Side1;
                    state = State.WaitingToUnTransform;
                    // Try to stop the speed routine early
                    if (speedRoutine != null)
                    {
                        StopCoroutine(speedRoutine);
                    }
                    speedRoutine = null;
                    break;

                case 4:
                    state = State.WaitingToTransform;
                    currentSideGunSide = 0;
                    form = Form.Side2;
                    animator.SetBool("Side Form Second", true);
                    break;

                case 5:
                    animator.SetBool("Side Form Third", true);
                    form = Form.Side3;
                    state = State.WaitingToTransform;
                    // Try to stop the speed routine early
                    if (speedRoutine != null)
                    {
                        StopCoroutine(speedRoutine);
                    }
                    speedRoutine = null;
                    break;

                case 6:
                    animator.SetBool("Side Form", false);
                    animator.SetBool("Side Form Second", false);
                    animator.SetBool("Side Form Third", false);
                    form = Form.Back1;
                    state = State.WaitingToUnTransform;
                    // Try to stop the speed routine early
                    if (speedRoutine != null)
                    {
                        StopCoroutine(speedRoutine);
                    }
                    speedRoutine = null;
                    
                    // Raising both bounds makes the back forms orbit faster; ChangeSpeed applies
                    // the new range at once.
                    angularMoveInnerRange = 5f;
                    angularMoveOuterRange = 6f;
                    ChangeSpeed();
                    break;

                case 7:
                    backFireInterval = 3f;
                    animator.SetBool("Back Form Second", true);
                    form = Form.Back2;
                    state = State.WaitingToTransform;
                    // Try to stop the speed routine early
                    if (speedRoutine != null)
                    {
                        StopCoroutine(speedRoutine);
                    }
                    speedRoutine = null;
                    angularMoveInnerRange = 7f;
                    angularMoveOuterRange = 8f;
                    ChangeSpeed();
                    break;

                case 8:
                    angularMoveInnerRange = 9f;
                    angularMoveOuterRange = 10f;
                    ChangeSpeed();
                    animator.SetBool("Back Form Third", true);
                    form = Form.Back3;
                    state = State.WaitingToTransform;
                    break;

                case 9:
                    // UnTransformAnimationOver moves only Side1 and Back1 on, so in Back3 the boss
                    // stays here and neither fires nor orbits while it explodes.
                    state = State.WaitingToUnTransform;
                    Death();
                    break;
            }

            // The Hurt trigger fires after the stage's animator flags are set, so it plays before
            // the next form.
            animator.SetTrigger("Hurt");                // Plays the hurt effect for the boss, before the next form

            // True only on the killing hit.
            GameManager.BossWasHurt(currentStage==9);
        }
    }

    private void Death()
    {
        // The explosion animation is expected to call ExplosionFinished, which destroys the boss.
        animator.SetTrigger("Explode");         // Plays the Expolosion animation, then in the animation the boss is destroyed
    }

    public void ExplosionFinished()
    {
        Destroy(gameObject);
    }
}
