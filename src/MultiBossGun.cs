/*
 * Fires an already-obtained Obstacle as a bullet from one of several spawn points. Fire places,
 * orients and scales the obstacle. It then gives it a continuous move force plus an initial
 * impulse and spin, each multiplied by the body's mass or inertia, so bullets of different mass
 * accelerate alike. Awake caches the transform, parent and Animator that Fire relies on.
 */
using UnityEngine;

public class MultiBossGun : MonoBehaviour {

	private Animator animator;
	private Transform gunTransform;
	public Transform[] bulletSpawnTransform;
	public Transform parentTransform;

	public bool reverseFireDirection;

	private Obstacle bullet;
	private float bulletForce;

	void Awake() {
		gunTransform = transform;
		parentTransform = gunTransform.parent;
		animator = GetComponent<Animator>();
	}

	public void Fire(int spawnIndex, Obstacle obstacle, float force, float impulse, Vector2 scale, float angularVel) {
		if (spawnIndex < 0) {
			// A negative index picks a random spawn point; the integer Random.Range excludes its
			// maximum, so the result is 0 to Length-1.
			spawnIndex = Random.Range(0, bulletSpawnTransform.Length);
		}

		bullet = obstacle;
		bulletForce = force;
		animator.SetTrigger("Fire");

		// By default the bullet travels opposite the gun's up vector; reverseFireDirection makes
		// it travel along it.
		float reverseScale = reverseFireDirection ? 1 : -1;
		Vector2 fireDirection = gunTransform.up * reverseScale;
		bullet.obstacleTransform.position = (Vector2)bulletSpawnTransform[spawnIndex].position;
		bullet.obstacleTransform.up = fireDirection;
		bullet.obstacleTransform.localScale = scale;

		// Obstacle.SetMoveForce stores a quarter of this value and applies it at each force point
		// on every physics step.
		bullet.SetMoveForce(bulletForce * fireDirection * bullet.body.mass);

		bullet.body.AddForce(fireDirection * impulse * bullet.body.mass, ForceMode2D.Impulse);
		bullet.body.AddTorque(angularVel * bullet.body.inertia);
		bullet.DidSpawn();
	}

	public void TimeToFire() {

	}

}
