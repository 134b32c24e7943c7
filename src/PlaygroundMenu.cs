/*
 * Debug controls for playground testing: one button switches time between normal and ten times
 * speed, and the others start fixed tutorial acts or a boss on the active spawn manager. Every
 * spawn button casts GameManager.spawnManager to StandardSpawnManager, and the cast throws if
 * another kind of manager is active.
 */
using UnityEngine;

public class PlaygroundMenu : MonoBehaviour {
	bool isFast;

	public void FastForwardButtonPressed() {
		Debug.Log("FastForwardButtonPressed");
		isFast = !isFast;
		// Each press flips between a time scale of 10 and 1.
		Time.timeScale = isFast ? 10 : 1;
	}

	public void Spawn1ButtonPressed() {
		StandardSpawnManager s = (StandardSpawnManager)GameManager.spawnManager;
		s.RunTutorialAct(1);
	}

	public void Spawn2ButtonPressed() {
		StandardSpawnManager s = (StandardSpawnManager)GameManager.spawnManager;
		s.RunTutorialAct(3);
	}

	public void Spawn3ButtonPressed() {
		StandardSpawnManager s = (StandardSpawnManager)GameManager.spawnManager;
		s.RunTutorialAct(5);
	}

	public void Spawn4ButtonPressed() {
		StandardSpawnManager s = (StandardSpawnManager)GameManager.spawnManager;
		s.RunTutorialAct(6);
	}

	public void Spawn5ButtonPressed() {
		StandardSpawnManager s = (StandardSpawnManager)GameManager.spawnManager;
		s.RunTutorialAct(9);
	}

	public void SpawnBossButtonPressed() {
		StandardSpawnManager s = (StandardSpawnManager)GameManager.spawnManager;
		s.SpawnBoss(false);
	}

}
