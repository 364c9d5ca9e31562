using System;

namespace AutomationInterface
{
    public enum ExecuteResult
    {
        Ok,
        Failed,
        UnknownCommand
    }

    /// <summary>
    /// The instrument as an automation client sees it through .NET remoting. A client names itself
    /// by address and guid; while one client holds the lock, the others' commands fail.
    /// </summary>
    public interface IAutomationServer
    {
        void AttachClient(string name, string guid, IAutomationClient client);
        void AttachClient(string address, string guid);
        void DetachClient(string address, string guid);
        bool HasLock { get; }
        bool Lock(string address, string guid);
        void Release(string address, string guid);
        ExecuteResult Execute(string address, string guid, String command, Object[] arguments);
        void Set(string address, string guid, string parameter, Object value);
        Object Get(string parameter);
        Object Get(string parameter, Object[] arguments);
    }

    /// <summary>
    /// A client's callback, handed to AttachClient, that receives the events the instrument
    /// dispatches.
    /// </summary>
    public interface IAutomationClient
    {
        void OnEvent(string name, Object parameter);
    }
}
