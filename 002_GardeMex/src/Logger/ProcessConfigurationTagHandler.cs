namespace Logger
{
    /// <summary>
    /// Answers a tag of the log's line layout that the log cannot fill itself.
    /// </summary>
    public delegate void ProcessConfigurationTagHandler(object sender, ProcessConfigurationTagArgs args);
}
