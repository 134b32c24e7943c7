/*
 * Keeps a sliding window of the last size floats, dropping the oldest on Add, and computes
 * statistics over the window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RollingNumberList {
	int size;
	Queue<float> numberQue;

	public RollingNumberList (int size) {
		this.size = size;
		numberQue = new Queue<float>(size);
	}

	public void Add (float value) {
		numberQue.Enqueue(value);
		if (numberQue.Count > size) {
			numberQue.Dequeue();
		}
	}

	public void Clear () {
		numberQue.Clear();
	}

	public float CalculateAverage () {
		float sum = 0;
		foreach (float f in numberQue) {
			sum += f;
		}
		return sum / numberQue.Count;
	}

	public float CalculateMax () {
		float max = float.MinValue;
		foreach (float f in numberQue) {
			max = Mathf.Max(max, f);
		}
		return max;
	}

	/// <summary>
	/// Largest step between consecutive kept values, e.g. [1, 0, 4, 5] gives 3 with zeros ignored
	/// and 4 without; fewer than two values leave float.MinValue.
	/// </summary>
	public float CalculateMaxDifference (bool ignoreZeros) {
		float max = float.MinValue;
		float prevValue = 0;
		bool first = true;
		foreach (float f in numberQue) {
			if (ignoreZeros && f == 0) {
				continue;
			}
			if (!first) {
				max = Mathf.Max(max, f - prevValue);
			}
			prevValue = f;
			first = false;
		}
		return max;
	}

	public float CalculateAverageDifference () {
		float sum = 0;
		float prevValue = 0;
		bool first = true;
		foreach (float f in numberQue) {
			if (!first) {
				sum += f - prevValue;
			}
			prevValue = f;
			first = false;
		}
		// The sum telescopes to last minus first, e.g. [2, 5, 11] gives 9 / 2 = 4.5.
		return sum / (numberQue.Count - 1);
	}
}
