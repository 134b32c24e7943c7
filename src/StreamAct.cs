using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A group of cues or nested acts run either in order (Timed) or by weighted random pick (Random).
/// </summary>
public class StreamAct : ScriptObject
{
	public enum Type {
		Timed,
		Random
	}

	public int firstRound;
	/// <summary>
	/// -1 means no last round.
	/// </summary>
	public int lastRound = -1;

	//random
	public int evenSpreadFactor = 0;
	/// <summary>
	/// Only the run-count steps among this many of the most-run entries lower their weight; the
	/// rest share the top weight. 0 or less counts the steps among all entries.
	/// </summary>
	public int evenSpreadMemory = 4;

	public Type type;
	public List<ScriptObject> script;
	

	List<ScriptObject> randomScriptObjectHelperList = new List<ScriptObject>();


	public float endPause;
	public float currentTime;
	
	
	public StreamAct (){
		script = new List<ScriptObject>();
	}

	public StreamAct (int firstRound){
		script = new List<ScriptObject>();
		this.firstRound = firstRound;
	}

	public StreamAct (int firstRound, int lastRound){
		script = new List<ScriptObject>();
		this.firstRound = firstRound;
		this.lastRound = lastRound;
	}
	
	/// <summary>
	/// Nested acts are deep-copied so their timers stay separate; cues are shared, so run counts on
	/// cues carry across copies.
	/// </summary>
	public StreamAct (StreamAct copy)
	{
		this.firstRound = copy.firstRound;
		this.lastRound = copy.lastRound;
		this.type = copy.type;
		this.time = copy.time;
		this.endPause = copy.endPause;
		this.evenSpreadFactor = copy.evenSpreadFactor;
		this.evenSpreadMemory = copy.evenSpreadMemory;

		this.script = new List<ScriptObject>(copy.script.Count);
		for (int i = 0; i < copy.script.Count; i++) {
			ScriptObject current = copy.script[i];
			//if it's an act let's clone it
			if(current is StreamAct){
				script.Add(new StreamAct((StreamAct)current));
				continue;
			}

			script.Add(current);
		}
	}
	
	public void Add(ScriptObject s)
	{
		script.Add (s);
	}
	
	
	public void Add(float time, ScriptObject s)
	{
		s.time = time;
		script.Add (s);
	}
	
	
	public ScriptObject GetRandomScriptObject()
	{
		// A factor of 0 gives a plain uniform pick.
		if (evenSpreadFactor == 0) 
			return script[UnityEngine.Random.Range(0,script.Count)];

		//Order so the cues that haven't run as often are located at the top
		script = script.OrderBy(x => x.runCount).ToList();
		
		//how many of these elements should be considered for random?
		int topCount = evenSpreadMemory > 0 ? Mathf.Max(script.Count - evenSpreadMemory, 0) : 0;
		
		
		int indexOfLowestRun = topCount;
		int indexOfHighestRun = topCount;
		for (int i = topCount+1; i < script.Count; i++) 
		{
			if(script[i].runCount > script[i-1].runCount)
				indexOfHighestRun++;
		}

		int runSpread = indexOfHighestRun - indexOfLowestRun;
		
		//add top ones for even spread
		for (int i = 0; i <= topCount; i++) {
			ScriptObject o = script[i];
			// Each of the first topCount + 1 entries gets 1 + runSpread * factor copies, for
			// example a spread of 2 with factor 3 gives 7 copies against 1 for the most-run entry.
			long nAdd = 1 + runSpread * evenSpreadFactor;
			
			for (int j = 0; j < nAdd; j++) 
			{
				randomScriptObjectHelperList.Add(o);
			}
		}
		//add rest			
		indexOfHighestRun = topCount;
		
		for (int i = topCount+1; i < script.Count; i++) 
		{
			ScriptObject current = script[i];
			if(current.runCount > script[i-1].runCount)
				indexOfHighestRun++;
			
			// Each rise in run count past topCount removes factor copies, so more-run entries are
			// picked less often.
			int nAdd = 1 + (runSpread - (indexOfHighestRun - indexOfLowestRun)) * evenSpreadFactor;
			
			for (int j = 0; j < nAdd; j++) 
			{
				randomScriptObjectHelperList.Add(current);
			}
		}

		//Choose random index
		int rndIndex = UnityEngine.Random.Range (0, randomScriptObjectHelperList.Count);
		
		ScriptObject result = randomScriptObjectHelperList [rndIndex];
		// The helper list is reused between calls and must be cleared before the next pick.
		randomScriptObjectHelperList.Clear();
		return result;
	}
}
