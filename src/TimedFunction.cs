/// <summary>
/// A function to call once after a delay, through TimedFunctionManager.
/// </summary>
public class TimedFunction
{
    protected VoidDelegate function;
    protected float delay;

    public TimedFunction(VoidDelegate function, float delay)
    {
        this.function = function;
        this.delay = delay;
    }

    public float Delay
    {
        get { return delay; }
    }

    /// <summary>
    /// Runs the function now.
    /// </summary>
    public void PostRoutine()
    {
        function();
    }
}
