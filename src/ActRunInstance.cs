/*
 * Per-run state of one Act: duration, elapsed time, next child index, rotation, mirror sign and
 * coroutine; Build binds the act and Reset restores the defaults.
 */
using UnityEngine;

public class ActRunInstance : Poolable {

    public Act act;
    public float duration;

    public float currentTime;
    public int currentScriptIndex;
    public float rotation;
    public float reflectionMultiplier = 1;

    public System.Collections.IEnumerator routine;

    public void Build(Act act) {
        this.act = act;
        duration = act.baseDuration;
    }

    public void Reset() {
        act = null;
        duration = 0;
        currentTime = 0;
        currentScriptIndex = 0;
        rotation = 0;
        reflectionMultiplier = 1;
        routine = null;
    }
}
