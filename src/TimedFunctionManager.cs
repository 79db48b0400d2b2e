using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls each added function once after its delay. Time is counted unscaled, so functions also run while the game is paused.
/// Functions due in the same frame run in the order they were added.
/// </summary>
public class TimedFunctionManager : CGSingleton<TimedFunctionManager>
{
    protected class Entry
    {
        public TimedFunction function;
        public float dueTime;
    }

    protected List<Entry> entries = new List<Entry>();

    /// <summary>
    /// Drops every pending function, such as those left from the previous scene.
    /// </summary>
    public void Init()
    {
        entries.Clear();
    }

    public void AddFunction(TimedFunction function)
    {
        entries.Add(new Entry { function = function, dueTime = Time.unscaledTime + function.Delay });
    }

    /// <summary>
    /// Cancels every pending call of the function; null or a function not added does nothing.
    /// </summary>
    public void RemoveFunction(TimedFunction function)
    {
        entries.RemoveAll(entry => entry.function == function);
    }

    protected void Update()
    {
        // A function may add or remove others while it runs; one removed before its turn is skipped.
        foreach (Entry entry in entries.FindAll(e => e.dueTime <= Time.unscaledTime))
        {
            if (entries.Remove(entry))
            {
                entry.function.PostRoutine();
            }
        }
    }
}
