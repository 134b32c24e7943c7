/*
 * Moves a physics obstacle and hands it back when it leaves the play area. Awake caches its
 * components. Each FixedUpdate pushes the stored move force at every force point, and each Update
 * passes the obstacle to the spawn manager once it is outside StandardSpawnManager.destroyRect.
 * Reset clears the force, detaches the obstacle and makes its body dynamic again for reuse, and
 * DidSpawn records the scale it was given.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour {
	[HideInInspector]
	public Rigidbody2D body;
	[HideInInspector]
	public Transform obstacleTransform;
	[HideInInspector]
	public SpriteRenderer spriteRenderer;

	[HideInInspector]
	public BoxCollider2D boxCollider;

	[HideInInspector]
	public SpawnManager.Mass mass;

	public Transform[] forcePoints;

	private Vector2 moveForce = Vector2.zero;
	protected Vector3 startingScale = new Vector3(2,2,1);

	public void SetMoveForce(Vector2 moveForce) {
		// The stored force is a quarter of the argument, applied once per force point, so n points
		// push with n times that quarter; 8 with four points gives 8 in total.
		this.moveForce = moveForce / 4;
	}

	void Awake() {
		body = GetComponent<Rigidbody2D>();
		obstacleTransform = transform;
		spriteRenderer = GetComponent<SpriteRenderer>();
		boxCollider = GetComponent<BoxCollider2D>();
	}

	void FixedUpdate() {
		for (int i = 0; i < forcePoints.Length; i++) {
			// Pushing at positions away from the centre of mass also turns the body, depending on
			// where the force points sit.
			body.AddForceAtPosition(moveForce, forcePoints[i].position);
		}
	}

	void Update() {
		if (!StandardSpawnManager.destroyRect.Contains(obstacleTransform.position)) {
			GameManager.spawnManager.FreeObstacle(this);
		}
	}

	public void SetColor(Color c) {
		spriteRenderer.color = c;
	}

	void OnCollisionEnter2D(Collision2D coll) {
		if (GameManager.isGamePlaying) {
			// Collision sounds play only during a game; their input is the relative impact speed
			// and the obstacle's mass class.
			SoundEffectManager.PlayCollisionSound(coll.relativeVelocity.magnitude, mass);
		}
	}

	public virtual void Reset() {
		moveForce.Set(0,0);
		startingScale = new Vector3(1,1,1);
		obstacleTransform.parent = null;
		body.isKinematic = false;
	}

	public void DidSpawn() {
		startingScale = obstacleTransform.localScale;
	}

	public Vector2 GetSize() {
		// Each unit of local scale counts as 0.32 world units, so a scale of (2, 2) gives a size
		// of (0.64, 0.64).
		return 0.32f * obstacleTransform.localScale;
	}
}
