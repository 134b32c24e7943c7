/*
 * Base class for spawners that hand out pooled obstacles, bombs and pickups and take them back;
 * subclasses supply mode-specific behaviour through the abstract members. Awake resets
 * ScriptObject's shared run counter, then calls Init and Prepare in that order. Each Obtain method
 * takes an object from a pool, resets it, activates it and configures it. Each Free method returns
 * it to its pool, chosen by runtime type or pickup type.
 */
using UnityEngine;

public abstract class SpawnManager : MonoBehaviour {
    
	public GameObjectPool obstaclePool;
    public GameObjectPool bombPool;
    public GameObjectPool pickupPool, smallPickupPool;

    void Awake()
    {
        // Restarts the shared run order at 0 whenever a spawner wakes.
        ScriptObject.currentRunCount = 0;
        Init();
        Prepare();
    }

    void Start()
    {
    }

    public abstract void Enable(bool enable = true);

    public abstract void SetDifficulty(int d);

    public abstract void DifficultyUp();

    public abstract void HurtBoss();

    public abstract void EnterBossMode(bool startReadyToMove);

    public abstract void LeaveBossMode();

    public abstract bool IsInBossMode();

	#region Obstacle

	protected abstract void Init();

	public abstract void Prepare();

	/// <summary>
	/// Heavier classes get more mass and a more opaque dark color, from alpha 0.2 at mass 0.7 up to
	/// opaque at mass 50.
	/// </summary>
	public Obstacle ObtainObstacle(Mass mass)
    {
		GameObject go = obstaclePool.Obtain();
		Obstacle o = go.GetComponent<Obstacle>();
		o.Reset();
		go.SetActive(true);

        switch (mass) {
            case Mass.SuperLight:
                o.SetColor(new Color(0.1f, 0.1f, 0.1f, 0.2f));
                o.body.mass = 0.7f;
                break;
            case Mass.Light:
                o.SetColor(new Color(0.1f, 0.1f, 0.1f, 0.4f));
                o.body.mass = 2f;
                break;
            case Mass.Normal:
                o.SetColor(new Color(0.1f, 0.1f, 0.1f, 0.6f));
                o.body.mass = 5f;
                break;
            case Mass.Heavy:
                o.SetColor(new Color(0.1f, 0.1f, 0.1f, 0.8f));
                o.body.mass = 10f;
                break;
            case Mass.Immovable:
                o.SetColor(new Color(0.1f, 0.1f, 0.1f, 1.0f));
                o.body.mass = 50f;
                break;
        }

        o.mass = mass;

		return o;
	}

	/// <summary>
	/// A Bomb passed in as an Obstacle goes back to bombPool, where ObtainBomb takes bombs from.
	/// </summary>
	public void FreeObstacle(Obstacle obstacle)
    {
        if (obstacle is Bomb) {
            FreeBomb((Bomb)obstacle);
        }
        else {
            obstaclePool.Free(obstacle.gameObject);
        }
	}

    #endregion

    #region Bomb

    public Bomb ObtainBomb()
    {
        GameObject go = bombPool.Obtain();
        Bomb b = go.GetComponent<Bomb>();
        b.Reset();
        go.SetActive(true);
        return b;
    }

    /// <summary>
    /// Bombs get much lighter masses than obstacles of the same class, e.g. Normal is 1 here versus
    /// 5 for an obstacle.
    /// </summary>
    public Bomb ObtainBomb(Mass mass)
    {
        Bomb b = ObtainBomb();

        switch (mass) {
            case Mass.SuperLight:
                b.body.mass = 0.25f;
                break;
            case Mass.Light:
                b.body.mass = 0.5f;
                break;
            case Mass.Normal:
                b.body.mass = 1f;
                break;
            case Mass.Heavy:
                b.body.mass = 2f;
                break;
            case Mass.Immovable:
                b.body.mass = 10f;
                break;
        }
        
        b.mass = mass;

        return b;
    }

    public void FreeBomb(Bomb bomb)
    {
        bombPool.Free(bomb.gameObject);
    }

    #endregion

    #region Pickup

    /// <summary>
    /// Type 0 comes from pickupPool; any other value gets a small pickup with type forced to 1,
    /// which FreePickup reads to route it back.
    /// </summary>
    public Pickup ObtainPickup(int type)
    {
        if (type == 0) {
            GameObject go = pickupPool.Obtain();
            Pickup p = go.GetComponent<Pickup>();
            p.Reset();
            p.type = 0;
            go.SetActive(true);
            return p;
        }
        else {
            GameObject go = smallPickupPool.Obtain();
            Pickup p = go.GetComponent<Pickup>();
            p.Reset();
            p.type = 1;
            go.SetActive(true);
            return p;
        }
    }

    /// <summary>
    /// Routes by the type set when the pickup was obtained.
    /// </summary>
    public void FreePickup(Pickup pickup)
    {
        if (pickup.type == 0) {
            pickupPool.Free(pickup.gameObject);
        }
        else {
            smallPickupPool.Free(pickup.gameObject);
        }
    }

    #endregion

    #region Other

    public enum Mass
    {
        SuperLight,
        Light,
        Normal,
        Heavy,
        Immovable
    }

    #endregion
}
