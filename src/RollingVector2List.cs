using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps the last size vectors, dropping the oldest on Add.
/// </summary>
public class RollingVector2List {
	int size;
	Queue<Vector2> vectorQue;

	public RollingVector2List (int size) {
		this.size = size;
		vectorQue = new Queue<Vector2>(size);
	}

	public void Add (Vector2 value) {
		vectorQue.Enqueue(value);
		if (vectorQue.Count > size) {
			vectorQue.Dequeue();
		}
	}

	public void Clear () {
		vectorQue.Clear();
	}

	public Vector2 CalculateAverage (bool ignoreZeros) {
		Vector2 sum = Vector2.zero;
		int solidFrames = 0;
		foreach (Vector2 v in vectorQue) {
			if (ignoreZeros && v.x == 0 && v.y == 0) {
				solidFrames++;
				continue;
			}
			sum += v;
		}
		// Zero vectors are left out of both the sum and the count, e.g. (2,0), (0,0), (4,2)
		// averages to (3,1).
		return sum / (vectorQue.Count - solidFrames);
	}
}
