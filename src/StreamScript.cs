/*
 * Builds the fixed catalogue of spawn acts: five Random acts whose cues share one time value per
 * act, which the random runner uses as the wait after each cue, with the same value as the act's
 * endPause. No act sets firstRound, so each keeps 0 and counts as active from the first round.
 */
using UnityEngine;
using System.Collections.Generic;

public class StreamScript
{
	/// <summary>
	/// Each call makes a new list with new acts and cues, so nothing from an earlier run is shared
	/// with the returned set.
	/// </summary>
	public static  List<StreamAct> BuildActs()
	{

		List<StreamAct> acts = new List<StreamAct>();
		

		float small = 0;
		Vector2 scale;
		SpawnManager.Mass mass;
		float rotationSpeed;
		StreamAct act;
		

		//##################################################################
		//Individual Cue Acts
		

		//Act: Very quick tiny particles from all spawn points
		act = new StreamAct ();
		small = 0.1f;
		// Positions 0 to 10 cover all 11 spawn points, from left to right.
		act.Add(new StreamCue (small, 0, 0, 0, new Vector2 (1, 1), SpawnManager.Mass.SuperLight));
		act.Add(new StreamCue (small, 0, 1, 0, new Vector2 (1, 1), SpawnManager.Mass.SuperLight));
		act.Add(new StreamCue (small, 0, 2, 0, new Vector2 (1, 1), SpawnManager.Mass.SuperLight));
		act.Add(new StreamCue (small, 0, 3, 0, new Vector2 (1, 1), SpawnManager.Mass.SuperLight));
		act.Add(new StreamCue (small, 0, 4, 0, new Vector2 (1, 1), SpawnManager.Mass.SuperLight));
		act.Add(new StreamCue (small, 0, 5, 0, new Vector2 (1, 1), SpawnManager.Mass.SuperLight));
		act.Add(new StreamCue (small, 0, 6, 0, new Vector2 (1, 1), SpawnManager.Mass.SuperLight));
		act.Add(new StreamCue (small, 0, 7, 0, new Vector2 (1, 1), SpawnManager.Mass.SuperLight));
		act.Add(new StreamCue (small, 0, 8, 0, new Vector2 (1, 1), SpawnManager.Mass.SuperLight));
		act.Add(new StreamCue (small, 0, 9, 0, new Vector2 (1, 1), SpawnManager.Mass.SuperLight));
		act.Add(new StreamCue (small, 0, 10, 0, new Vector2 (1, 1), SpawnManager.Mass.SuperLight));
		act.type = StreamAct.Type.Random;
		act.evenSpreadFactor = 3;
		// With 11 cues and memory 6, indices 5 to 10 of the run-count order set the weights: run
		// counts there of 0,0,0,1,1,2 hold two steps, so the first eight cues get 7 copies each in
		// the draw, the next two get 4 and the most-run cue gets 1.
		act.evenSpreadMemory = 6;
		act.endPause = small;
		acts.Add(act);

		//Act: Small squares from every other spawn point
		act = new StreamAct ();
		small = 0.5f;
		scale = new Vector2 (2,2);
		mass = SpawnManager.Mass.Normal;

		act.Add(new StreamCue (small, 0, 1, 0, scale, mass));
		act.Add(new StreamCue (small, 0, 3, 0, scale, mass));
		act.Add(new StreamCue (small, 0, 5, 0, scale, mass));
		act.Add(new StreamCue (small, 0, 7, 0, scale, mass));
		act.Add(new StreamCue (small, 0, 9, 0, scale, mass));
		act.type = StreamAct.Type.Random;
		act.evenSpreadFactor = 1;
		// Five cues with memory 3 give topCount 2, so the three least-run cues always share the
		// top weight.
		act.evenSpreadMemory = 3;
		act.endPause = small;
		acts.Add(act);

		//Act: Boxes from every other spawn point
		act = new StreamAct ();
		small = 1f;
		scale = new Vector2 (5,1);
		mass = SpawnManager.Mass.Immovable;

		act.Add(new StreamCue (small, 0, 1, 0, scale, mass));
		act.Add(new StreamCue (small, 0, 3, 0, scale, mass));
		act.Add(new StreamCue (small, 0, 5, 0, scale, mass));
		act.Add(new StreamCue (small, 0, 7, 0, scale, mass));
		act.Add(new StreamCue (small, 0, 9, 0, scale, mass));
		act.type = StreamAct.Type.Random;
		act.evenSpreadFactor = 3;
		act.evenSpreadMemory = 3;
		act.endPause = small;
		acts.Add(act);


		act = new StreamAct ();
		small = 0.2f;
		scale = new Vector2 (3,0.5f);
		mass = SpawnManager.Mass.Heavy;
		// Neighbouring cues spin in opposite directions, and randomiseRotation makes the start
		// angle random, so the rotation argument 0 is ignored.
		rotationSpeed = 120;
		
		act.Add(new StreamCue (small, 0, 1, 0, scale, mass, rotationSpeed, true));
		act.Add(new StreamCue (small, 0, 3, 0, scale, mass, -rotationSpeed, true));
		act.Add(new StreamCue (small, 0, 5, 0, scale, mass, rotationSpeed, true));
		act.Add(new StreamCue (small, 0, 7, 0, scale, mass, -rotationSpeed, true));
		act.Add(new StreamCue (small, 0, 9, 0, scale, mass, rotationSpeed, true));
		act.type = StreamAct.Type.Random;
		act.evenSpreadFactor = 3;
		act.evenSpreadMemory = 3;
		act.endPause = small;
		acts.Add(act);


		act = new StreamAct ();
		small = 0.8f;
		scale = new Vector2 (3,1);
		mass = SpawnManager.Mass.Normal;
		// Seven cues on the middle points 2 to 8, with a much faster spin.
		rotationSpeed = 700;
		
		act.Add(new StreamCue (small, 0, 2, 0, scale, mass, rotationSpeed, true));
		act.Add(new StreamCue (small, 0, 3, 0, scale, mass, -rotationSpeed, true));
		act.Add(new StreamCue (small, 0, 4, 0, scale, mass, rotationSpeed, true));
		act.Add(new StreamCue (small, 0, 5, 0, scale, mass, -rotationSpeed, true));
		act.Add(new StreamCue (small, 0, 6, 0, scale, mass, rotationSpeed, true));
		act.Add(new StreamCue (small, 0, 7, 0, scale, mass, -rotationSpeed, true));
		act.Add(new StreamCue (small, 0, 8, 0, scale, mass, rotationSpeed, true));
		act.type = StreamAct.Type.Random;
		act.evenSpreadFactor = 3;
		act.evenSpreadMemory = 5;
		act.endPause = small;
		acts.Add(act);

		return acts;
	}

}
