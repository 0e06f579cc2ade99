// Stand-in for Unity Test Tools' IntegrationTest: records the outcome a test script reports, for the project's tests to read.
public static class IntegrationTest
{
    /// <summary>Null until a test script reports; then true for Pass and false for Fail (the last report wins).</summary>
    public static bool? Passed { get; private set; }

    /// <summary>The message of the last Fail, or null.</summary>
    public static string FailureMessage { get; private set; }

    public static void Pass()
    {
        Passed = true;
        FailureMessage = null;
    }

    public static void Fail(string reason)
    {
        Passed = false;
        FailureMessage = reason;
    }

    /// <summary>For tests: forgets the last outcome before the next case.</summary>
    public static void ClearResult()
    {
        Passed = null;
        FailureMessage = null;
    }
}
