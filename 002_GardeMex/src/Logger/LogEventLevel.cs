namespace Logger
{
    /// <summary>
    /// How much a log line matters, from the most detailed to errors.
    /// </summary>
    public enum LogEventLevel
    {
        Verbose,
        Debug,
        Detail,
        Informational,
        Error
    }
}
