namespace StateMachine
{
    /// <summary>
    /// The work of a DelegateCommand.
    /// </summary>
    public delegate void DelegateCommandHandler();
}
