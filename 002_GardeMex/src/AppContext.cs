/*
 * Acts as the application's shared context: it holds the current user, UI roots, managers,
 * validators and a keyed scratch store, and serves as the automation server that remote clients
 * reach through Execute and Get. It also runs group networking on UDP port 9050. A receive thread
 * parses broadcast datagrams and updates lock state and slave records. A second thread either
 * broadcasts this unit's presence each second as a slave or refreshes slave presence and lock
 * timeouts every three seconds as a master. Both threads share groupMembership, the lock-requester
 * fields and tempValues entries; syncUDPObj serializes sends.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZaltaDex;
using System.Windows.Forms;
using Logger;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using AutomationInterface;
using Automation;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using StateMachine;

namespace GardeMex
{
    /// <summary>
    /// Implements IAutomationServer so the automation server registered in the constructor can
    /// route client attach, lock, Execute, Get and Set calls to this context.
    /// </summary>
    public class AppContext : TCContext, IAutomationServer
    {
        #region Member Variables

        /// <summary>
        /// Created lazily by the MailSender property and then reused.
        /// </summary>
        private MailSender sender;


        /// <summary>
        /// Null means nobody is logged in; CurrentUser then returns the shared defaultUser instead.
        /// </summary>
        private User currentUser;
        private RootForm rootForm;
        private Panel rootPanel;
        private ProtocolManager protocolManager;
        private UserManager userManager;
        private SoundManager soundManager;
        private ScreenStates screenState;
        private ScreenStates masterScreenState;
        private ScreenStates transitScreenState;
        /// <summary>
        /// Scratch store shared by screens and both network threads; this class reads the keys
        /// "SlaveList", "GroupMode" and "MasterMember" from it.
        /// </summary>
        private Dictionary<string, Object> tempValues = new Dictionary<string, Object>();

        private LoginPasswordValidator loginValidator;
        private PasswordValidator passwordValidator;
        private NewUserNameValidator newUserValidator;
        private UserNameValidator userValidator;
        private ProtocolNameValidator protocolNameValidator;
        private IPAddressValidator ipAddressValidator;
        private IPPortValidator ipPortValidator;
        /// <summary>
        /// Built at field initialization, unlike the other validators, which the constructor builds
        /// with a reference to this context.
        /// </summary>
        private BarcodeValidator barcodeValidator = new BarcodeValidator();
        private TemperatureValidator temperatureValidator = new TemperatureValidator();
        
        private NetworkSetting currentNetworkSetting;
        private string currentIPAddress;
       
        private EditProtocolContext editProtocolContext = new EditProtocolContext();

        /// <summary>
        /// Backing delegates for the custom events below; they are invoked on the UDP receive
        /// thread or the presence thread, so handlers run there rather than on the UI thread.
        /// </summary>
        private EventHandler<UDPDiscoveryResponseMessageArgs> discoveryResponseMessageReceived;
        private EventHandler slavePresenceMessageReceived;
        private EventHandler slavePresenceChanged;

        /// <summary>
        /// Both threads are started in the constructor and loop forever; they end only through
        /// ThreadAbortException.
        /// </summary>
        private Thread udpThread;
        private Thread slavePresenceThread;
        /// <summary>
        /// One socket bound to port 9050 serves both for blocking receives on udpThread and for
        /// broadcast sends from any thread.
        /// </summary>
        private UdpClient udp;
        private object syncUDPObj = new object();
        /// <summary>
        /// Filled by discovery responses from units in slave mode; the handler adds to it while
        /// holding a lock on this collection object.
        /// </summary>
        private StateMachine.ObservableCollection<SlaveTC> currentDiscoveredSlaves = new StateMachine.ObservableCollection<SlaveTC>();


        /// <summary>
        /// Null means single mode, a SlaveTC means slave mode, and any other GroupMember means
        /// master mode (see groupMode).
        /// </summary>
        private GroupMember groupMembership;
        /// <summary>
        /// Set from outside and kept separately from groupMode; the lock-request handler checks
        /// this field, not the membership type, to decide whether this unit acts as a slave.
        /// </summary>
        private GroupMode currentGroupMode;

        /// <summary>
        /// Serial number of the master currently holding this unit's lock; null means unlocked.
        /// Group messages use serial numbers as addresses.
        /// </summary>
        private string currentLockRequesterAddress;
        private string currentLockRequesterName;
        /// <summary>
        /// Refreshed on each granted lock request; the presence thread clears the lock once more
        /// than 20 seconds pass without a refresh.
        /// </summary>
        private DateTime lastCurrentLockRequestDateTime;

        #endregion

        #region Public Properties

        public EditProtocolContext EditProtocolContext
        {
            get { return editProtocolContext; }
        }

        /// <summary>
        /// Scratch-store accessor. Reading a missing key returns null, so a missing key and a
        /// stored null look the same. Assigning null to an existing key removes it. Assigning null
        /// to a missing key adds an entry holding null.
        /// </summary>
        public Object this[string keyName]
        {
            get
            {
                if (tempValues.ContainsKey(keyName))
                {
                    return tempValues[keyName];
                }
                return null;
            }
            set
            {
                if (tempValues.ContainsKey(keyName))
                {
                    if (value != null)
                    {
                        tempValues[keyName] = value;
                    }
                    else
                    {
                        tempValues.Remove(keyName);
                    }
                }
                else
                {
                    tempValues.Add(keyName, value);
                }
            }
        }

        /// <summary>
        /// Returns the same sender on every call; SendNotificationMail copies the server settings
        /// onto it before each send.
        /// </summary>
        public MailSender MailSender
        {
            get
            {
                if (sender == null)
                {
                    sender = new MailSender(this);
                }
                return sender;
            }
        }

        /// <summary>
        /// Static, so every AppContext shares one default user and one slave user; the constructor
        /// overwrites the default user's Type and Name.
        /// </summary>
        private static User defaultUser = new User(UserType.Normal);
        private static SlaveUser slaveUser = new SlaveUser();

        public User DefaultUser
        {
            get { return defaultUser; }
        }

        public SlaveUser SlaveUser
        {
            get { return slaveUser; }
        }

        /// <summary>
        /// Never returns null: with nobody logged in it returns defaultUser. Assigning null logs
        /// out.
        /// </summary>
        public User CurrentUser
        {
            get { return currentUser == null ? defaultUser : currentUser; }
            set { currentUser = value; }
        }

        /// <summary>
        /// Uses reference equality, so only an actual login (not the shared default object) counts.
        /// </summary>
        public bool IsLoggedIn
        {
            get { return currentUser != null && currentUser != defaultUser; }
        }
        
        public RootForm RootForm
        {
            get { return rootForm; }
        }

        public Panel RootPanel
        {
            get { return rootPanel; }
        }

        public ProtocolManager ProtocolManager
        {
            get { return protocolManager; }
        }

        public UserManager UserManager
        {
            get { return userManager; }
        }

        public SoundManager SoundManager
        {
            get { return soundManager; }
        }


        public ScreenStates ScreenState
        {
            get { return screenState; }
            set { screenState = value; }
        }

        public ScreenStates MasterScreenState
        {
            get { return masterScreenState; }
            set { masterScreenState = value; }
        }

        public ScreenStates TransitScreenState
        {
            get { return transitScreenState; }
            set { transitScreenState = value; }
        }

        public BarcodeValidator BarcodeValidator
        {
            get { return barcodeValidator; }
        }

        public TemperatureValidator TempValidator
        {
            get { return temperatureValidator; }
        }


        public LoginPasswordValidator LoginValidator
        {
            get { return loginValidator; }
        }

        public PasswordValidator PasswordValidator
        {
            get { return passwordValidator; }
        }

        public NewUserNameValidator NewUserValidator
        {
            get { return newUserValidator; }
        }

        public UserNameValidator UserValidator
        {
            get { return userValidator; }
        }

        public ProtocolNameValidator ProtocolNameValidator
        {
            get { return protocolNameValidator; }
            set { protocolNameValidator = value; }
        }

        public IPAddressValidator IPAddressValidator
        {
            get { return ipAddressValidator; }
            set { ipAddressValidator = value; }
        }
        
        public IPPortValidator IPPortValidator
        {
            get { return ipPortValidator; }
            set { ipPortValidator = value; }
        }
        
        public NetworkSetting CurrentNetworkSetting
        {
            get { return currentNetworkSetting; }
            set { currentNetworkSetting = value; }
        }

        public string CurrentIPAddress
        {
            get { return currentIPAddress; }
            set { currentIPAddress = value; }
        }


        public GroupMember GroupMembership
        {
            get { return groupMembership; }
            set { groupMembership = value; }
        }

        /// <summary>
        /// Null unless the membership object is a GroupMaster.
        /// </summary>
        public GroupMaster groupMaster
        {
            get
            {
                return groupMembership as GroupMaster;
            }
        }

        /// <summary>
        /// Derived from the membership type on each read. For example, null gives Single, a SlaveTC
        /// gives Slave, and any other member gives Master. Discovery responses report this value.
        /// </summary>
        public GroupMode groupMode
        {
            get
            {
                if (groupMembership == null) return GroupMode.Single;
                if (groupMembership is SlaveTC) return GroupMode.Slave;
                return GroupMode.Master;
            }
        }

        public GroupMode CurrentGroupMode
        {
            get { return currentGroupMode; }
            set { currentGroupMode = value; }
        }

        /// <summary>
        /// Clearing the address also clears the name; a non-null address leaves the name untouched.
        /// The receive thread writes the backing fields directly instead of using this setter.
        /// </summary>
        public string CurrentLockRequesterAddress
        {
            get { return currentLockRequesterAddress; }
            set 
            { 
                currentLockRequesterAddress = value;
                if (value == null) currentLockRequesterName = null;
            }
        }

        public string CurrentLockRequesterName
        {
            get { return currentLockRequesterName; }
        }


        public DateTime LastCurrentLockRequestDateTime
        {
            get { return lastCurrentLockRequestDateTime; }
        }

        private SlaveEnvironment slaveEnv;

        public SlaveEnvironment SlaveEnv
        {
            get { return slaveEnv; }
            set { slaveEnv = value; }
        }


        /// <summary>
        /// Read by the lock-request handler, which grants a fresh lock only while the executor is
        /// idle.
        /// </summary>
        public bool IsIdle
        {
            get { return Executor.IsIdle; }
        }

        private TCState resumedTcstate;

        public bool ProtocolToResume;
        public TCState ResumedTcstate
        {
            get { return resumedTcstate; }
            set { resumedTcstate = value; }
        }
       

        #endregion
        
        #region Constructor

        //
        // constructor
        //
        public AppContext(RootForm rootForm, Panel rootPanel)
        {
            // The default user is static, so each construction resets its type and display text.
            defaultUser.Type = UserType.Normal;
            defaultUser.Name = "No user logged in";

            // Each validator gets this context so it can look up users, protocols or settings
            // through it.
            loginValidator = new LoginPasswordValidator(this);
            passwordValidator = new PasswordValidator(this);
            newUserValidator = new NewUserNameValidator(this);
            userValidator = new UserNameValidator(this);
            protocolNameValidator = new ProtocolNameValidator(this);
            ipAddressValidator = new IPAddressValidator(this);
            ipPortValidator = new IPPortValidator(this);

            this.rootForm = rootForm;
            this.rootPanel = rootPanel;

            protocolManager = new ProtocolManager(this);

            // Both managers load their stored data at once; an exception from Load leaves the
            // constructor before any networking starts.
            userManager = new UserManager();
            userManager.Load();

            soundManager = new SoundManager();
            soundManager.Load();

            // Registers this object as the automation server under that name and port 7998; the
            // automation methods below forward to AutomationServer.Instance and check it for null
            // first.
            AutomationServer.Setup("ifcserver.rem", 7998, this);


            // Starts in single mode until a membership is assigned.
            groupMembership = null;

            // Binding 9050 fails with a SocketException if the port is in use. Broadcast must be
            // enabled before sending to a broadcast address. The socket has to exist before the
            // receive thread starts, because that thread calls Receive on it right away.
            udp = new UdpClient(9050);            
            udp.EnableBroadcast = true;
            udpThread = new Thread(new ThreadStart(UDPReceiveThread));
            udpThread.Start();

            // With no membership yet, this thread only sleeps three seconds per pass and checks
            // the scratch-store fallback.
            slavePresenceThread = new Thread(new ThreadStart(SlavePresenceThread));
            slavePresenceThread.Start();         
          
            // Subscribed here, before any other handler can be added, so every slave's discovery
            // response reaches CurrentDiscoveredSlaves first.
            DiscoveryResponseMessageReceived += new EventHandler<UDPDiscoveryResponseMessageArgs>(AppContext_DiscoveryResponseMessageReceived);

            // The log hook is attached only if a log is active at construction time; it lets the
            // "BARCODE" configuration tag resolve to the current barcode.
            if (Log.ActiveLog != null)
            {
                Log.ActiveLog.ProcessConfigurationTag += new ProcessConfigurationTagHandler(ActiveLog_ProcessConfigurationTag);
            }

        }

        /// <summary>
        /// Runs on the UDP receive thread. Only responders in slave mode are added. Nothing here
        /// removes duplicates: a slave that answers two discovery requests is added twice unless
        /// the collection is cleared between requests.
        /// </summary>
        void AppContext_DiscoveryResponseMessageReceived(object sender, UDPDiscoveryResponseMessageArgs e)
        {
            lock (currentDiscoveredSlaves)
            {
                if (e.Message.Mode == GroupMode.Slave)
                {
                    SlaveTC slave = new SlaveTC();
                    slave.IPAddress = e.Message.ResponderAddress;
                    slave.SerialNumber = e.Message.SerialNumber;
                    slave.Name = e.Message.NetworkName;
                    currentDiscoveredSlaves.Add(slave);
                }
           }
        }


        #endregion

        #region SlaveComm

        #region Send Methods

        /// <summary>
        /// Where group messages go: the network's broadcast address, unless the registry value
        /// GroupBroadcastAddress names another (127.0.0.1 keeps them on this machine).
        /// </summary>
        private static IPAddress GroupBroadcastAddress
        {
            // Read again on every send, so a registry change takes effect at once; a value that
            // does not parse as an address makes IPAddress.Parse throw inside the send.
            get { return IPAddress.Parse((string)Microsoft.Win32.Registry.GetValue(PathManager.RegistryRoot, "GroupBroadcastAddress", null) ?? "255.255.255.255"); }
        }

        /// <summary>
        /// Content is ASCII-encoded, so any non-ASCII character is sent as '?'. The lock keeps
        /// sends from the presence thread, the receive thread and UI code from interleaving on the
        /// shared socket.
        /// </summary>
        public void SendUDPRequestMessage(UDPRequestMessage msg)
        {
            Byte[] sendBytes = Encoding.ASCII.GetBytes(msg.Content);

            IPEndPoint ep;

            lock (syncUDPObj)
            {
                ep = new IPEndPoint(GroupBroadcastAddress, 9050);
                udp.Send(sendBytes, sendBytes.Length, ep);
            }
        }

        /// <summary>
        /// Responses are broadcast like requests rather than sent back to the requester, so every
        /// unit on port 9050 gets them, this one included; receivers filter them by serial number.
        /// </summary>
        public void SendUDPResponseMessage(UDPResponseMessage msg)
        {
            Byte[] sendBytes = Encoding.ASCII.GetBytes(msg.Content);

            IPEndPoint ep;

            lock (syncUDPObj)
            {
                ep = new IPEndPoint(GroupBroadcastAddress, 9050);
                udp.Send(sendBytes, sendBytes.Length, ep);
            }
        }


        /// <summary>
        /// Sends this unit's serial number as the requester; this unit's own receive thread also
        /// gets the broadcast and skips it because the requester matches its serial.
        /// </summary>
        public void SendDiscoveryRequest()
        {
            UDPDiscoveryRequestMessage msg = new UDPDiscoveryRequestMessage(this.SoftwareConfiguration.SerialNumber);
            SendUDPRequestMessage(msg);
        }

        /// <summary>
        /// The presence thread sends this every three seconds for each slave with RequestLock set.
        /// That renews the slave's 20-second timeout and, through its acknowledgement, the master's
        /// 8-second IsLocked window.
        /// </summary>
        public void SendLockRequest(SlaveTC slave)
        {
            UDPLockRequestMessage msg = new UDPLockRequestMessage(this.SoftwareConfiguration.SerialNumber, slave.SerialNumber, this.NetworkConfiguration.NetworkName);
            SendUDPRequestMessage(msg);
        }

        /// <summary>
        /// Lets the slave drop the lock at once instead of waiting for its 20-second timeout; the
        /// slave accepts it only from the current holder.
        /// </summary>
        public void SendLockRelease(SlaveTC slave)
        {
            UDPLockReleaseMessage msg = new UDPLockReleaseMessage(this.SoftwareConfiguration.SerialNumber, slave.SerialNumber, this.NetworkConfiguration.NetworkName);
            SendUDPRequestMessage(msg);
        }

        /// <summary>
        /// Masters that list a slave with this serial number mark it unlocked when they receive
        /// this message.
        /// </summary>
        public void SendLockReleased()
        {
            UDPLockReleasedMessage msg = new UDPLockReleasedMessage(this.SoftwareConfiguration.SerialNumber);
            SendUDPRequestMessage(msg);
        }

        #endregion

        #region Receive Methods

        /// <summary>
        /// Receive blocks until a datagram arrives and fills ep with the sender. The inner catch
        /// discards any failure while decoding or handling one datagram, so the loop goes on. An
        /// exception from Receive itself, other than a thread abort, leaves the thread.
        /// </summary>
        public void UDPReceiveThread()
        {
            try
            {
                while (true)
                {

                    IPEndPoint ep = new IPEndPoint(IPAddress.Any, 9050);
                    Byte[] receiveBytes = udp.Receive(ref ep);

                    
                    try
                    {


                        string receiveMessage = Encoding.ASCII.GetString(receiveBytes, 0, receiveBytes.Length);
                        
                        // The message class is chosen from the text prefix; a type that matches no
                        // branch below is dropped.
                        var msgType = UDPMessagePrefixes.GetType(receiveMessage);

                        if (msgType == typeof(UDPDiscoveryRequestMessage))
                        {
                            var msg = UDPDiscoveryRequestMessage.Parse(receiveMessage);

                            // Broadcasts reach the sender too, so the unit's own request is
                            // skipped. The reply carries groupMode so the requester can tell
                            // slaves from masters.
                            if (msg.RequesterAddress != this.SoftwareConfiguration.SerialNumber)
                            {
                                UDPDiscoveryResponseMessage resp = new UDPDiscoveryResponseMessage(msg, this.SoftwareConfiguration.SerialNumber, this.SoftwareConfiguration.SerialNumber, this.NetworkConfiguration.NetworkName, groupMode);
                                SendUDPResponseMessage(resp);
                            }

                        }
                        else if (msgType == typeof(UDPDiscoveryResponseMessage))
                        {
                            var msg = UDPDiscoveryResponseMessage.Parse(receiveMessage);
                            // Applies the same own-message filter; subscribers are then called on
                            // this thread.
                            if (msg.ResponderAddress != this.SoftwareConfiguration.SerialNumber)
                            {
                                if (discoveryResponseMessageReceived != null)
                                    discoveryResponseMessageReceived(this, new UDPDiscoveryResponseMessageArgs(msg));
                            }

                        }
                        else if (msgType == typeof(UDPPresenceMessage))
                        {
                            var msg = UDPPresenceMessage.Parse(receiveMessage);

                            // Every unit processes presence messages, but only master-side records
                            // are updated.
                            UpdateSlavePresences(msg);

                        }
                        else if (msgType == typeof(UDPExecuteAckMessage))
                        {
                            var msg = UDPExecuteAckMessage.Parse(receiveMessage);
                        }
                        else if (msgType == typeof(UDPExecuteMessage))
                        {
                            var msg = UDPExecuteMessage.Parse(receiveMessage);

                            // A null or "*" target addresses every unit; otherwise only the unit
                            // whose serial number matches acts.
                            if (msg.Target == null || msg.Target == "*" || msg.Target == this.SoftwareConfiguration.SerialNumber)
                            {
                                // Only the current lock holder may queue events. Arguments[0] is
                                // the event; a missing argument throws, and the inner catch
                                // discards it.
                                if (msg.Command == "QueueEvent" && msg.RequesterAddress == currentLockRequesterAddress)
                                {
                                    Executor.QueueEvent(msg.Arguments[0]);
                                }
                                else
                                {
                                    // The protocol is looked up by exact, case-sensitive name, and
                                    // the first match wins. An unknown name sets CurrentProtocol
                                    // to null, and the command is still executed. RUN_PROTOCOL in
                                    // Execute matches names without regard to case instead.
                                    if (msg.Command == "RunLoadingProtocol" || msg.Command == "RunParsingProtocol")
                                    {
                                        if (msg.RequesterAddress == currentLockRequesterAddress)
                                        {
                                            Protocol prot = null;
                                            foreach (Protocol p in this.ProtocolManager.Protocols)
                                            {
                                                if (p.Name == msg.Arguments[0])
                                                {
                                                    prot = p;
                                                    break;
                                                }
                                            }
                                            if (prot != null)
                                            {
                                                if (CurrentProtocol != prot)
                                                {
                                                    CurrentProtocol = prot;
                                                }
                                            }
                                            else
                                            {
                                                CurrentProtocol = null;
                                            }
                                            Executor.ExecuteSlaveCommand(msg.Command);
                                        }
                                    }
                                    else if (msg.Command == "GotoUnloadedScreen" && msg.RequesterAddress == currentLockRequesterAddress)
                                    {
                                        Executor.ExecuteSlaveCommand(msg.Command);
                                    }
                                    else if (msg.Command == "QuitSlaveMode" && msg.RequesterAddress == currentLockRequesterAddress)
                                    {
                                        // Leaving slave mode is queued as a GUI event rather than
                                        // executed directly.
                                        Executor.QueueEvent(GUIEvents.ExitSlaveMode);
                                    }
                                }


                            }
                            
                        }
                        else if (msgType == typeof(UDPLockRequestMessage))
                        {
                            var msg = UDPLockRequestMessage.Parse(receiveMessage);
                            // A unit configured with a master takes the lock from that master only.
                            SlaveTC self = groupMembership as SlaveTC;
                            // All conditions must hold: the unit is the target, it is in slave
                            // mode, the requester is its configured master (if one is set), and
                            // either nobody holds the lock and the unit is idle, or the requester
                            // already holds it. For example, if master A holds the lock, a request
                            // from master B gets no reply, while A's repeated requests refresh the
                            // timestamp.
                            if (msg.Target == this.SoftwareConfiguration.SerialNumber && currentGroupMode == GroupMode.Slave
                                && (self == null || self.Master == null || self.Master.SerialNumber == msg.RequesterAddress)
                                && ((currentLockRequesterAddress == null && IsIdle)
                                    || currentLockRequesterAddress == msg.RequesterAddress))
                            {
                                // Sets the backing fields directly. The acknowledgement is
                                // broadcast, and only the master whose serial matches
                                // RequesterAddress records it.
                                currentLockRequesterAddress = msg.RequesterAddress;
                                currentLockRequesterName = msg.RequesterName;
                                lastCurrentLockRequestDateTime = DateTime.Now;

                                UDPLockAcquiredMessage resp = new UDPLockAcquiredMessage(msg, this.SoftwareConfiguration.SerialNumber); 
                                SendUDPResponseMessage(resp);
                            }

                        }
                        else if (msgType == typeof(UDPLockReleaseMessage))
                        {
                            var msg = UDPLockReleaseMessage.Parse(receiveMessage);
                            // Only the holder can release; a release from any other master is
                            // ignored.
                            if (msg.RequesterAddress == currentLockRequesterAddress)
                            {
                                currentLockRequesterAddress = null;
                                currentLockRequesterName = null;
                            }

                        }
                        else if (msgType == typeof(UDPLockReleasedMessage))
                        {
                            var msg = UDPLockReleasedMessage.Parse(receiveMessage);

                            // Any master listing that slave marks it unlocked; no requester check
                            // is made.
                            UpdateSlaveLocks(msg);
                        }
                        else if (msgType == typeof(UDPLockAcquiredMessage))
                        {
                            var msg = UDPLockAcquiredMessage.Parse(receiveMessage);
                            // Acknowledgements are broadcast, so only the master that asked
                            // records the lock.
                            if (msg.RequesterAddress == this.SoftwareConfiguration.SerialNumber)
                            {
                                UpdateSlaveLocks(msg);
                            }
                        }

                    }
                    catch
                    {
                    }


                }
            }
            catch (ThreadAbortException)
            { }
        }

        /// <summary>
        /// Each pass takes about one second in slave mode and three seconds otherwise.
        /// </summary>
        public void SlavePresenceThread()
        {

            try
            {
                while (true)
                {
                    bool slaveListFound = false;

                    if (groupMembership != null && groupMembership is SlaveTC)
                    {
                        var status = Executor.CurrentSlaveStatus;

                        UDPPresenceMessage msg;
                        // Protocol start and end times are included only while a protocol is
                        // running.
                        if (status != SlaveStatus.RunningProtocol)
                        {
                            msg = new UDPPresenceMessage(this.SoftwareConfiguration.SerialNumber, this.NetworkConfiguration.NetworkName, IsPlateIn, Executor.CurrentSlaveStatus, CurrentBarcode, LastError);
                        }
                        else
                        {
                            msg = new UDPPresenceMessage(this.SoftwareConfiguration.SerialNumber, this.NetworkConfiguration.NetworkName, IsPlateIn, Executor.CurrentSlaveStatus, CurrentBarcode, LastError, ProtocolStartTime, ProtocolEndTime);                        
                        }
                        SendUDPRequestMessage(msg);

                        DateTime now = DateTime.Now;
                        // The timestamp starts at DateTime.MinValue, so the address is cleared on
                        // every pass until a lock is granted. Masters renew every three seconds,
                        // so a held lock survives about six missed renewals before the 20 seconds
                        // run out.
                        if ((now - lastCurrentLockRequestDateTime).TotalSeconds > 20)
                        {
                            CurrentLockRequesterAddress = null;
                        }
                        
                        Thread.Sleep(1000);
                    }
                    else
                    {
                        if (groupMembership != null && groupMembership is GroupMaster)
                        {
                            GroupMaster master = groupMembership as GroupMaster;

                            bool notif = false;
                            DateTime now = DateTime.Now;
                            foreach (SlaveTC slave in master.Slaves)
                            {                                
                                // LastIsPresent keeps the value seen at the previous check, so the
                                // event fires once per change rather than on every pass.
                                if (slave.LastIsPresent != slave.IsPresent)
                                {
                                    notif = true;
                                    slave.LastIsPresent = slave.IsPresent;
                                }
                                
                                // IsLocked is cleared after 8 seconds without an acknowledgement;
                                // with requests every three seconds, about two lost
                                // acknowledgements are tolerated.
                                if ((now - slave.LastLockedAt).TotalSeconds > 8)
                                {
                                    slave.IsLocked = false;
                                }
                                

                                // The request repeats on every pass while RequestLock stays set,
                                // which both acquires and renews the lock.
                                if (slave.RequestLock)
                                {
                                    SendLockRequest(slave);
                                }
                            }
                            // The scratch-store "SlaveList" entries are checked too, and are cast
                            // to List<SlaveTC>.
                            if (this["SlaveList"] != null)
                            {
                                foreach (SlaveTC slave in (List<SlaveTC>)this["SlaveList"])
                                {
                                    if (slave.LastIsPresent != slave.IsPresent)
                                    {
                                        notif = true;
                                        slave.LastIsPresent = slave.IsPresent;
                                    }
                                }
                                // Set only here, in the master branch, so slave and single units
                                // run the fallback below on every pass.
                                slaveListFound = true;
                            }

                            if (notif)
                            {
                                if (slavePresenceChanged != null)
                                    slavePresenceChanged(this, EventArgs.Empty);
                            }

                            
                        }
                        Thread.Sleep(3000);
                    }

                    // Fallback for when the membership is not a master with a SlaveList: presence
                    // is refreshed only if the scratch store has "GroupMode" set to Master and a
                    // "MasterMember" entry.
                    if (!slaveListFound)
                    {
                        GroupMode? mode;
                        if (this["GroupMode"] != null)
                            mode = (GroupMode)this["GroupMode"];
                        else
                            mode = null;
                        GroupMember mstr;
                        if (mode != null && mode == GroupMode.Master && this["MasterMember"] != null)
                            mstr = (GroupMaster)this["MasterMember"];
                        else
                            mstr = null;
                        if (mstr != null)
                        {
                            if (mstr is GroupMaster)
                            {
                                var notif = false;
                                if (this["SlaveList"] != null)
                                {
                                    foreach (SlaveTC slave in (List<SlaveTC>)this["SlaveList"])
                                    {
                                        if (slave.LastIsPresent != slave.IsPresent)
                                        {
                                            notif = true;
                                            slave.LastIsPresent = slave.IsPresent;
                                        }
                                    }
                                }

                                if (notif)
                                {
                                    if (slavePresenceChanged != null)
                                        slavePresenceChanged(this, EventArgs.Empty);
                                }
                            }
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            { }
        }

        /// <summary>
        /// Matches the slave by ResponderAddress and stamps LastLockedAt, which the presence
        /// thread's 8-second timeout measures from.
        /// </summary>
        public void UpdateSlaveLocks(UDPLockAcquiredMessage msg)
        {
            if (groupMembership is GroupMaster)
            {
                GroupMaster mstr = groupMembership as GroupMaster;
                foreach (SlaveTC slave in mstr.Slaves)
                {
                    if (slave.SerialNumber == msg.ResponderAddress)
                    {
                        slave.IsLocked = true;
                        slave.LastLockedAt = DateTime.Now;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The slave sends the released message itself, so its serial number arrives as
        /// RequesterAddress.
        /// </summary>
        public void UpdateSlaveLocks(UDPLockReleasedMessage msg)
        {
            if (groupMembership is GroupMaster)
            {
                foreach (SlaveTC slave in groupMaster.Slaves)
                {
                    if (slave.SerialNumber == msg.RequesterAddress)
                    {
                        slave.IsLocked = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the presence data onto every configured slave and every "SlaveList" entry with
        /// the sender's serial number; protocol times are copied only onto configured slaves. A
        /// name change or a presence flip raises SlavePresenceChanged once after both lists are
        /// scanned.
        /// </summary>
        public void UpdateSlavePresences(UDPPresenceMessage msg)
        {
            bool slaveFound = false;

            if (groupMembership is GroupMaster)
            {
                GroupMaster mstr = groupMembership as GroupMaster;

                var notif = false;

                // find the slave we know in the configured slaves
                foreach (SlaveTC slave in mstr.Slaves)
                {
                    if (slave.SerialNumber == msg.RequesterAddress)
                    {
                        slave.LastSeenAt = DateTime.Now;

                        if (slave.Name != msg.NetworkName)
                        {
                            notif = true;
                        }

                        slave.Name = msg.NetworkName;
                        slave.IsChipPresent = msg.IsChipPresent;
                        
                        slave.Status = msg.Status;
                        slave.ChipBarcode = msg.ChipBarcode;
                        slave.LastError = msg.LastError;

                        slave.ProtocolStartTime = msg.StartTime;
                        slave.ProtocolEndTime = msg.EndTime;

                        if (slave.LastIsPresent != slave.IsPresent)
                        {
                            notif = true;
                            slave.LastIsPresent = slave.IsPresent;
                        }
                    }
                }
                if (this["SlaveList"] != null)
                {
                    foreach (SlaveTC slave in (List<SlaveTC>)this["SlaveList"])
                    {
                        if (slave.SerialNumber == msg.RequesterAddress)
                        {
                            slave.LastSeenAt = DateTime.Now;
                            if (slave.Name != msg.NetworkName)
                            {
                                notif = true;
                            }

                            slave.Name = msg.NetworkName;
                            slave.IsChipPresent = msg.IsChipPresent;
                            
                            
                            slave.Status = msg.Status;
                            slave.ChipBarcode = msg.ChipBarcode;
                            slave.LastError = msg.LastError;

                            if (slave.LastIsPresent != slave.IsPresent)
                            {
                                notif = true;
                                slave.LastIsPresent = slave.IsPresent;
                            }
                        }
                    }
                    // Set whenever a SlaveList exists, whether or not the serial number matched,
                    // so the fallback runs only when there is no list or this unit is not a
                    // master.
                    slaveFound = true;
                }


                if (notif)
                {
                    if (slavePresenceChanged != null)
                        slavePresenceChanged(this, EventArgs.Empty);
                }
            }

            // Raised for every presence message, in any mode and whether or not a slave matched.
            if (slavePresenceMessageReceived != null)
                slavePresenceMessageReceived(this, EventArgs.Empty);



            // Mirrors the presence thread's fallback, keyed on the scratch-store "GroupMode" and
            // "MasterMember" entries.
            if (!slaveFound)
            {
                GroupMode? mode;
                if (this["GroupMode"] != null)
                    mode = (GroupMode)this["GroupMode"];
                else
                    mode = null;
                GroupMaster mstr;
                if (mode != null && mode == GroupMode.Master && this["MasterMember"] != null)
                    mstr = (GroupMaster)this["MasterMember"];
                else
                    mstr = null;
                if (mstr != null)
                {
                    if (mstr is GroupMaster)
                    {
                        // Not found, search in known slaves.
                        var notif = false;
                        if (this["SlaveList"] != null)
                        {


                            foreach (SlaveTC slave in (List<SlaveTC>)this["SlaveList"])
                            {
                                if (slave.SerialNumber == msg.RequesterAddress)
                                {

                                    slave.LastSeenAt = DateTime.Now;
                                    if (slave.Name != msg.NetworkName)
                                    {
                                        notif = true;
                                    }
                                    slave.Name = msg.NetworkName;
                                    slave.IsChipPresent = msg.IsChipPresent;                                    
                                    slave.Status = msg.Status;
                                    slave.ChipBarcode = msg.ChipBarcode;
                                    slave.LastError = msg.LastError;
                                    if (slave.LastIsPresent != slave.IsPresent)
                                    {
                                        notif = true;
                                        slave.LastIsPresent = slave.IsPresent;
                                    }

                                }
                            }
                        }

                        if (notif)
                        {
                            if (slavePresenceChanged != null)
                                slavePresenceChanged(this, EventArgs.Empty);
                        }
                       
                    }
                }
            }
        }

        #endregion

        #region Events and Commands

        /// <summary>
        /// Raised on the UDP receive thread once per discovery response from another unit; the
        /// constructor's own handler is subscribed first.
        /// </summary>
        public event EventHandler<UDPDiscoveryResponseMessageArgs> DiscoveryResponseMessageReceived
        {
            add { discoveryResponseMessageReceived += value; }
            remove { discoveryResponseMessageReceived -= value; }
        }

        /// <summary>
        /// Raised on the UDP receive thread after each presence message is processed.
        /// </summary>
        public event EventHandler SlavePresenceMessageReceived
        {
            add { slavePresenceMessageReceived += value; }
            remove { slavePresenceMessageReceived -= value; }
        }

        /// <summary>
        /// Raised from the receive thread or the presence thread when a tracked slave's presence or
        /// name changes.
        /// </summary>
        public event EventHandler SlavePresenceChanged
        {
            add { slavePresenceChanged += value; }
            remove { slavePresenceChanged -= value; }
        }


        public StateMachine.ObservableCollection<SlaveTC> CurrentDiscoveredSlaves
        {
            get
            {
                return currentDiscoveredSlaves;
            }
        }


        #endregion
        
        #endregion

        #region Public Methods

        


        /// <summary>
        /// On failed authentication currentUser stays as it was, so a user already logged in
        /// remains logged in.
        /// </summary>
        public bool Login(User user, string password)
        {
            if (userManager.Authenticate(user, password))
            {
                currentUser = user;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// After this, CurrentUser returns the default user and IsLoggedIn is false.
        /// </summary>
        public void Logout()
        {
            currentUser = null;
        }

        /// <summary>
        /// Only the user object is changed; no UserManager call is made here.
        /// </summary>
        public void ChangePassword(User user, string newPassword)
        {
            user.Password = newPassword;
        }
        
       

        #endregion

        #region Automation


        /// <summary>
        /// Case-sensitive match on "BARCODE"; other tags are left as the log supplies them.
        /// </summary>
        private void ActiveLog_ProcessConfigurationTag(object sender, ProcessConfigurationTagArgs args)
        {
            if (string.Compare(args.Tag, "BARCODE") == 0)
            {
                args.TagValue = CurrentBarcode;
            }
        }
        /// <summary>
        /// The automation methods below forward to AutomationServer.Instance when it exists;
        /// otherwise they do nothing, or return false where a result is needed.
        /// </summary>
        public void AttachClient(string name, string guid, IAutomationClient client)
        {
            if (AutomationServer.Instance != null)
            {
                AutomationServer.Instance.AttachClient(name, guid, client);
            }
        }

        public void AttachClient(string address, string guid)
        {
            if (AutomationServer.Instance != null)
            {
                AutomationServer.Instance.AttachClient(address, guid);
            }
        }

        public void DetachClient(string address, string guid)
        {
            if (AutomationServer.Instance != null)
            {
                AutomationServer.Instance.DetachClient(address, guid);
            }
        }

        public bool HasLock
        {
            get
            {
                return AutomationServer.Instance != null ? AutomationServer.Instance.HasLock : false;
            }
        }

        public bool Lock(string address, string guid)
        {
            return AutomationServer.Instance != null ? AutomationServer.Instance.Lock(address, guid) : false;
        }

        public void Release(string address, string guid)
        {
            if (AutomationServer.Instance != null)
            {
                AutomationServer.Instance.Release(address, guid);
            }
        }

        /// <summary>
        /// Dispatches on the exact command string and returns UnknownCommand for anything else;
        /// address and guid are not consulted here.
        /// </summary>
        public ExecuteResult Execute(string address, string guid, String command, Object[] arguments)
        {

            if (command == "HELLO")
            {
                DispatchEvent("YO");
                return ExecuteResult.Ok;
            }
            else if (command == "ADDPROTOCOL")
            {
                try
                {
                    string protocolName = (string)arguments[0];
                    string protocolContent = (string)arguments[1];

                    // Rejects names that contain a directory part. For example, "..\x" gives the
                    // file name "x", which differs from the input, so the result is Failed.
                    if (Path.GetFileName(protocolName) != protocolName)
                    {
                        return ExecuteResult.Failed;
                    }

                    Protocol prot = new Protocol();
                    prot.Name = protocolName;
                    // The content is written to the temp folder with a .pcls extension and then
                    // imported through the protocol manager; the temp file is not deleted here.
                    prot.Filename = Path.Combine(Path.GetTempPath(), protocolName + ".pcls");
                    prot.CreatedDateTime = DateTime.Now;
                    prot.ModifiedDateTime = DateTime.Now;
                    
                    using (StreamWriter sr = File.CreateText(prot.Filename))
                    {
                        sr.Write(protocolContent);
                    }
                    
                    this.ProtocolManager.CopyProtocolFromThumbdrive(prot.Filename);

                    DispatchEvent("ADDPROTOCOL_DONE");
                    return ExecuteResult.Ok;
                }
                catch
                {
                    // A bad argument cast, a missing argument or an I/O error gives Failed, and no
                    // ADDPROTOCOL_DONE event is sent.
                    return ExecuteResult.Failed;
                }
            }
            else if (command == "TAKE_SNAPSHOT")
            {
                try
                {

                    // The screen is returned to clients as BMP bytes in the SNAPSHOT_TAKEN event,
                    // not as the command result.
                    Bitmap b = ScreenCapture.Snapshot();
                    
                    MemoryStream m = new MemoryStream();
                    b.Save(m, ImageFormat.Bmp);

                    byte[] bytes = m.ToArray();
                    m.Dispose();
                    b.Dispose();

                    DispatchEvent("SNAPSHOT_TAKEN", bytes);

                    return ExecuteResult.Ok;
                }
                catch
                {
                    return ExecuteResult.Failed;
                }
            }
            else if (command == "CONFIRM_RUN_PROTOCOL")
            {
                // These commands only queue state-machine events; Ok means the event was queued,
                // not that it finished.
                Executor.QueueEvent(GUIEvents.ParseProtocol);
                return ExecuteResult.Ok;
            }
            else if (command == "LOAD")
            {
                Executor.QueueEvent(TCEvents.Load);
                return ExecuteResult.Ok;
            }
            else if (command == "UNLOAD")
            {
                Executor.QueueEvent(TCEvents.Unload);
                return ExecuteResult.Ok;
            }
            else if (command == "RUN_PROTOCOL")
            {
                // Names are compared without regard to case, and the first match is selected;
                // Failed means no protocol had that name.
                string protocolName = (string)arguments[0];
                foreach (Protocol p in this.ProtocolManager.Protocols)
                {
                    if (String.Compare(protocolName, p.Name, true) == 0)
                    {
                        this.CurrentProtocol = p;
                        Executor.QueueEvent(GUIEvents.ProtocolSelected);

                        return ExecuteResult.Ok;
                    }                    
                }
                return ExecuteResult.Failed;                
            }
            else
            {
                return ExecuteResult.UnknownCommand;
            }
        }
        
        

        /// <summary>
        /// Parameter writes from clients are accepted and ignored.
        /// </summary>
        public void Set(string address, string guid, string parameter, Object value)
        {

        }

        /// <summary>
        /// Unknown parameter names return null.
        /// </summary>
        public Object Get(string parameter)
        {
            if (parameter == "LOGCONFIG")
            {
                return new string[] { "Events" };
            }
            else if (parameter == "PROTOCOL_LIST")
            {
                
                List<string> protocolNames = new List<string>();
                foreach (Protocol p in this.ProtocolManager.Protocols)
                {
                    protocolNames.Add(p.Name);
                }

                return protocolNames.ToArray();
            }
            else if (parameter == "IS_AUTO_RUN_READY")
            {
                // Requires a real login (the default user does not count) and an unloaded
                // executor; the result is a boxed bool.
                if (currentUser != null && Executor.IsUnloaded)
                {
                    return true;                
                }
                else 
                {
                    return false;                
                }
            
            }
            else
            {
                return null;
            }
        }

        public Object Get(string parameter, Object[] arguments)
        {
            return null;
        }


        public void DispatchEvent(string name)
        {
            if (AutomationServer.Instance != null)
            {
                AutomationServer.Instance.DispatchEvent(name);
            }
        }

        /// <summary>
        /// Unlike the name-only overload, this and the array overload pass null as the first
        /// argument to the server's DispatchEvent.
        /// </summary>
        public void DispatchEvent(string name, Object parameter)
        {
            if (AutomationServer.Instance != null)
            {
                AutomationServer.Instance.DispatchEvent(null, name, parameter);
            }
        }

        public void DispatchEvent(string name, Object[] parameters)
        {
            if (AutomationServer.Instance != null)
            {
                AutomationServer.Instance.DispatchEvent(null, name, parameters);
            }
        }

        /// <summary>
        /// A mail is sent only if the logged-in user has a notification address and a mail server
        /// address is configured; all server settings are copied from the network configuration on
        /// each call.
        /// </summary>
        public void SendNotificationMail()
        {
            if (currentUser != null && !string.IsNullOrEmpty(currentUser.EmailNotification) &&
                !string.IsNullOrEmpty(this.NetworkConfiguration.MailServerAddress))
            {
                this.MailSender.Username = this.NetworkConfiguration.MailServerUsername;
                this.MailSender.ServerName = this.NetworkConfiguration.MailServerAddress;
                this.MailSender.ServerPort = this.NetworkConfiguration.MailServerPort;
                this.MailSender.Password = this.NetworkConfiguration.MailServerPassword;
                this.MailSender.From = this.NetworkConfiguration.MailServerFrom;

                this.MailSender.SendMail(currentUser.EmailNotification, 
                    "QUAROTO Notification", 
                    String.Format("Protocol {0} just finished on chip {1}", CurrentProtocol.Name, CurrentBarcode), 
                    true);
            }
        }

        #endregion

    }
}
