/*
 * Runs an automation server and its clients in two separate application domains that talk over TCP
 * on the loopback, and checks the lock rules and event routing end to end. Target records each
 * command that reaches the instrument side and raises events through the AutomationServer it
 * published. Clients registers a channel that both calls the server and receives the server's
 * calls back. Setup must run before Connect, since the client builds its proxy on the URL that
 * Setup publishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using Automation;
using AutomationInterface;
using Xunit;

namespace Tests
{
    public class AutomationTests
    {
        /// <summary>
        /// The instrument's side of the commands: records what reaches it. It publishes the server
        /// in its own application domain, since a domain has one automation channel and the
        /// AppContext of other tests may hold the test domain's.
        /// </summary>
        public class Target : MarshalByRefObject, IAutomationServer
        {
            /// <summary>
            /// Holds "guid:command" for each Execute the server forwards, so the test can see which
            /// client's commands got through.
            /// </summary>
            public List<string> Commands = new List<string>();

            /// <summary>
            /// Publishes the server under the object URI "ifcserver.rem" on the given port; the
            /// test builds the client's URL from the same URI and port.
            /// </summary>
            public void Setup(int port) { AutomationServer.Setup("ifcserver.rem", port, this); }
            public void Dispatch(string client, string name, object parameter) { AutomationServer.Instance.DispatchEvent(client, name, parameter); }

            public void AttachClient(string name, string guid, IAutomationClient client) { }
            public void AttachClient(string address, string guid) { }
            public void DetachClient(string address, string guid) { }
            public bool HasLock { get { return false; } }
            public bool Lock(string address, string guid) { return false; }
            public void Release(string address, string guid) { }
            public ExecuteResult Execute(string address, string guid, string command, object[] arguments)
            {
                Commands.Add(guid + ":" + command);
                return ExecuteResult.Ok;
            }
            public void Set(string address, string guid, string parameter, object value) { }
            /// <summary>
            /// Only PROTOCOL_LIST has a value, the one-element array the test expects back through
            /// the client; any other name gives null.
            /// </summary>
            public object Get(string parameter) { return parameter == "PROTOCOL_LIST" ? new[] { "PCR" } : null; }
            public object Get(string parameter, object[] arguments) { return null; }
        }

        /// <summary>
        /// Automation clients in another application domain, reaching the server over TCP on
        /// 127.0.0.1 and receiving its events on their own channel.
        /// </summary>
        public class Clients : MarshalByRefObject, IAutomationClient
        {
            private IAutomationServer server;
            public List<string> Events = new List<string>();

            public void Connect(string url)
            {
                Hashtable properties = new Hashtable();
                // Port 0 lets the system pick the client's listening port, and machineName makes
                // the references this domain hands out, such as the one passed in Attach, point at
                // 127.0.0.1.
                properties["port"] = 0;
                properties["bindTo"] = "127.0.0.1";
                properties["machineName"] = "127.0.0.1";
                BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
                // The server-side sink with the full filter level is the part of this channel that
                // receives the server's OnEvent calls.
                provider.TypeFilterLevel = TypeFilterLevel.Full;
                ChannelServices.RegisterChannel(new TcpChannel(properties, new BinaryClientFormatterSinkProvider(), provider), false);
                server = (IAutomationServer)Activator.GetObject(typeof(IAutomationServer), url);
            }

            /// <summary>
            /// Hands this object to the server as its event receiver, then reports the server's
            /// HasLock, which is false before any Lock.
            /// </summary>
            public bool Attach(string guid) { server.AttachClient("127.0.0.1", guid, this); return server.HasLock; }
            public bool Lock(string guid) { return server.Lock("127.0.0.1", guid); }
            public ExecuteResult Execute(string guid, string command) { return server.Execute("127.0.0.1", guid, command, null); }
            public object Get(string parameter) { return server.Get(parameter); }
            public void Detach(string guid) { server.DetachClient("127.0.0.1", guid); }
            /// <summary>
            /// Copies under the same lock OnEvent takes, since events arrive on a remoting thread
            /// while the test reads.
            /// </summary>
            public string[] Received { get { lock (Events) return Events.ToArray(); } }
            public void OnEvent(string name, object parameter) { lock (Events) Events.Add(name + "=" + parameter); }
            /// <summary>
            /// A null lease keeps this remote object alive for the whole test.
            /// </summary>
            public override object InitializeLifetimeService() { return null; }
        }

        [Fact]
        public void LockedServerServesOnlyTheLockHolderAndDispatchesEvents()
        {
            // Binding to port 0 gets a free port from the system, which is then released for the
            // server to take.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            AppDomain serverDomain = AppDomain.CreateDomain("automation-server", null, AppDomain.CurrentDomain.SetupInformation);
            Target target = (Target)serverDomain.CreateInstanceAndUnwrap(typeof(Target).Assembly.FullName, typeof(Target).FullName);
            target.Setup(port);

            AppDomain domain = AppDomain.CreateDomain("automation-client", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                Clients clients = (Clients)domain.CreateInstanceAndUnwrap(typeof(Clients).Assembly.FullName, typeof(Clients).FullName);
                clients.Connect("tcp://127.0.0.1:" + port + "/ifcserver.rem");
                Assert.False(clients.Attach("first"));

                Assert.True(clients.Lock("first"));
                Assert.False(clients.Lock("second"));
                // Only the lock holder's commands reach the Target, so the recorded list holds
                // just first:LOAD.
                Assert.Equal(ExecuteResult.Failed, clients.Execute("second", "LOAD"));
                Assert.Equal(ExecuteResult.Ok, clients.Execute("first", "LOAD"));
                Assert.Equal(new[] { "first:LOAD" }, target.Commands);
                Assert.Equal(new[] { "PCR" }, (string[])clients.Get("PROTOCOL_LIST"));

                // The test expects an event with a null client to reach this client, and one for
                // "other-client" not to, leaving only LOAD_DONE=7.
                target.Dispatch(null, "LOAD_DONE", 7);
                target.Dispatch("other-client", "UNLOAD_DONE", null);
                Assert.Equal(new[] { "LOAD_DONE=7" }, clients.Received);

                // Detaching the lock holder frees the lock, so "second" can take it.
                clients.Detach("first");
                Assert.True(clients.Lock("second"));
            }
            finally
            {
                // Unloading the domains closes their channels and frees their ports.
                AppDomain.Unload(domain);
                AppDomain.Unload(serverDomain);
            }
        }
    }
}
