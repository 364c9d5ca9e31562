namespace StateMachine
{
    /// <summary>
    /// A branch point: once entered, its way out is chosen at once, by the same rules as any
    /// transition, and a way out with a trigger matches the event that led into it. It is only
    /// rested in when no way out is open; then each later step looks at it again.
    /// </summary>
    public class TransitionJunction : State
    {
    }
}
