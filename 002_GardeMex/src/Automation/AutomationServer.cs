using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using AutomationInterface;

namespace Automation
{
    /// <summary>
    /// The automation endpoint, published with .NET remoting over TCP. It keeps the attached
    /// clients and the exclusive lock itself and hands commands and queries on to its target.
    /// </summary>
    public class AutomationServer : MarshalByRefObject, IAutomationServer
    {
        private static AutomationServer instance;

        private IAutomationServer target;
        private object sync = new object();
        private Dictionary<string, IAutomationClient> clients = new Dictionary<string, IAutomationClient>();
        private string lockOwner;

        private AutomationServer(IAutomationServer target)
        {
            this.target = target;
        }

        /// <summary>
        /// Null until Setup has published the server.
        /// </summary>
        public static AutomationServer Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Listens on the TCP port and publishes the server under the object URI, e.g.
        /// tcp://host:7998/ifcserver.rem.
        /// </summary>
        public static void Setup(string uri, int port, IAutomationServer target)
        {
            Hashtable properties = new Hashtable();
            properties["name"] = "AutomationServer";
            properties["port"] = port;
            // Clients hand their callback objects in, which needs the full filter level.
            BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
            serverProvider.TypeFilterLevel = TypeFilterLevel.Full;
            ChannelServices.RegisterChannel(new TcpChannel(properties, new BinaryClientFormatterSinkProvider(), serverProvider), false);

            instance = new AutomationServer(target);
            RemotingServices.Marshal(instance, uri, typeof(IAutomationServer));
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        private static string Key(string address, string guid)
        {
            return address + "/" + guid;
        }

        public void AttachClient(string name, string guid, IAutomationClient client)
        {
            lock (sync)
            {
                clients[Key(name, guid)] = client;
            }
        }

        public void AttachClient(string address, string guid)
        {
            AttachClient(address, guid, null);
        }

        /// <summary>
        /// A detached client also gives up the lock if it held it.
        /// </summary>
        public void DetachClient(string address, string guid)
        {
            Detach(Key(address, guid));
        }

        private void Detach(string key)
        {
            lock (sync)
            {
                clients.Remove(key);
                if (lockOwner == key)
                {
                    lockOwner = null;
                }
            }
        }

        public bool HasLock
        {
            get { return lockOwner != null; }
        }

        /// <summary>
        /// Takes the lock, or keeps it for the client that holds it; false while another client
        /// holds it.
        /// </summary>
        public bool Lock(string address, string guid)
        {
            lock (sync)
            {
                if (lockOwner != null && lockOwner != Key(address, guid))
                {
                    return false;
                }
                lockOwner = Key(address, guid);
                return true;
            }
        }

        public void Release(string address, string guid)
        {
            lock (sync)
            {
                if (lockOwner == Key(address, guid))
                {
                    lockOwner = null;
                }
            }
        }

        private bool IsLockedByOther(string address, string guid)
        {
            string owner = lockOwner;
            return owner != null && owner != Key(address, guid);
        }

        public ExecuteResult Execute(string address, string guid, String command, Object[] arguments)
        {
            if (IsLockedByOther(address, guid))
            {
                return ExecuteResult.Failed;
            }
            return target.Execute(address, guid, command, arguments);
        }

        public void Set(string address, string guid, string parameter, Object value)
        {
            if (!IsLockedByOther(address, guid))
            {
                target.Set(address, guid, parameter, value);
            }
        }

        public Object Get(string parameter)
        {
            return target.Get(parameter);
        }

        public Object Get(string parameter, Object[] arguments)
        {
            return target.Get(parameter, arguments);
        }

        public void DispatchEvent(string name)
        {
            DispatchEvent(null, name, null);
        }

        /// <summary>
        /// Sends the event to the clients attached under the address target, or to every client
        /// when target is null. A client that cannot be reached is detached.
        /// </summary>
        public void DispatchEvent(string target, string name, Object parameter)
        {
            List<KeyValuePair<string, IAutomationClient>> receivers;
            lock (sync)
            {
                receivers = new List<KeyValuePair<string, IAutomationClient>>(clients);
            }
            foreach (KeyValuePair<string, IAutomationClient> client in receivers)
            {
                if (client.Value == null || (target != null && !client.Key.StartsWith(target + "/")))
                {
                    continue;
                }
                try
                {
                    client.Value.OnEvent(name, parameter);
                }
                catch (Exception)
                {
                    Detach(client.Key);
                }
            }
        }
    }
}
