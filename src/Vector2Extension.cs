/*
 * Rotates a vector around the z axis; positive degrees turn counterclockwise.
 */
using UnityEngine;

public static class Vector2Extension {
	
	public static Vector2 Rotate(this Vector2 v, float degrees) {
     	return Quaternion.Euler(0, 0, degrees) * v;
	}
}
