namespace GardeMex
{
    /// <summary>
    /// What the running screen shows about the current run (TCExecutor.CurrentProtocolRunStatus).
    /// </summary>
    public enum ProtocolRunStatus
    {
        Idle,
        Running,
        LoadingProtocol,
        Pausing,
        Aborting,
        Finishing,
        Paused,
        Resuming,
        Loading,
        ResumingLoadError,
        UnloadingError,
        Unloaded,
        Error
    }
}
