using System;

namespace StateMachine
{
    /// <summary>
    /// Tells that an ObservableCollection changed.
    /// </summary>
    public class CollectionChangedEventArgs<T> : EventArgs
    {
    }
}
