/*
 * Holds one obstacle spawn: spawn-point index, mass class, rotation, scale and spin, plus the
 * inherited time that the act runners multiply by actTimeMultiplier as a delay.
 */
using UnityEngine;


public class StreamCue : ScriptObject
{
	public int shape;
	public SpawnManager.Mass mass;
	public int spawnPosition;
	public float rotation;
	public Vector2 scale;
	public float angularVelocity;
	public bool randomiseRotation;

	public StreamCue (float time, int shape, int spawnPosition, float rotation, Vector2 scale, SpawnManager.Mass mass, float angularVelocity = 0, bool randomiseRotation = false)
	{
		this.shape = shape;
		this.mass = mass;
		this.spawnPosition = spawnPosition;
		this.rotation = rotation;
		this.scale = scale;
		this.angularVelocity = angularVelocity;
		this.time = time;
		this.randomiseRotation = randomiseRotation;
	}
}
