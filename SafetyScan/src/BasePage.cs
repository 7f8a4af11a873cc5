namespace SafetyScan
{
    /// <summary>
    /// Shared page members; MainPage imports it with `using static`, and nothing in it is used
    /// today.
    /// </summary>
    public static class BasePage
    {
    }
}
