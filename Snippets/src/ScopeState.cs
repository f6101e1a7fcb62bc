using System.Diagnostics;

/// <summary>
/// Times a stretch of work: Begin (or Enter) returns a token, End (or Exit) logs how long the
/// stretch took under the given label.
/// </summary>
static class ScopeState
{
    public static long Begin()
    {
        return Stopwatch.GetTimestamp();
    }

    public static void End(long token, string label)
    {
        long elapsedMilliseconds = (Stopwatch.GetTimestamp() - token) * 1000 / Stopwatch.Frequency;
        Logger.DebugText("{0} took {1} ms", label, elapsedMilliseconds);
    }

    public static long Enter()
    {
        return Begin();
    }

    public static void Exit(long token, string label)
    {
        End(token, label);
    }
}
