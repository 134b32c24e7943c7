/*
 * Stamps each instance with a shared counter's next value, recording run order.
 */
using UnityEngine;

public class ScriptObject
{
    public float time;
    public long runCount;
    public static long currentRunCount = 0;

    public void WasRun()
    {
        runCount = currentRunCount++;
    }
}
