using System;
using System.Collections.Generic;
using System.Windows.Forms;
using StateMachine;
using MobileUI;

namespace GardeMex
{
    public partial class GenericErrorSlavesPage : MasterModePage
    {
        public GenericErrorSlavesPage()
        {
            InitializeComponent();
        }

        public override void ShowScreen()
        {
            base.ShowScreen();
            if (context["SlavesErrorTitle"] != null)
                labelError.Text = (string)context["SlavesErrorTitle"];
            else
                labelError.Text = "There was an error";

            if (context["SlavesErrorDescription"] != null)
                labelDescription.Text = (string)context["SlavesErrorDescription"];
            else
                labelDescription.Text = "";

            // Any non-null value shows RETRY; the click handler checks the same key to choose
            // between retrying and acknowledging.
            if (context["SlavesLoadUnloadErrorShowRetry"] != null)
                okButton.Text = "RETRY";
            else
                okButton.Text = "OK";
        }

        /// <summary>
        /// The retry path resends the failed operation only to the listed slaves. The plain path
        /// broadcasts to "*" and then appends GUIEvents.Acknowledge, GUIEvents.GotoExperimentScreen
        /// and MasterGUIEvents.Acknowledge to the local GUI, in that order.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            // The list <SlaveTC> contains all the slaves that had an error occur
            // The boolean whether the master is included is also provided
            // The reason for the error being displayed is stored in context["SlavesLoadUnloadErrorShowRetry"]
            // Depending on this value the slaves then either unload or reload

            if (context["SlavesLoadUnloadErrorShowRetry"] != null)
            {
                // Both entries must be set whenever the retry key is set: a missing list fails in
                // the foreach, and a missing flag fails on unboxing.
                List<SlaveTC> slaves = (List<SlaveTC>)context["SlavesErrorList"];
                bool includingMaster = (bool)context["SlavesErrorListIncludesMaster"];

                // Switch depending on the string in slavesLoadUnloadErrorShowRetry
                switch ((string)context["SlavesLoadUnloadErrorShowRetry"])
                {
                    // Slaves are addressed by serial number over UDP. The local executor gets the
                    // unload only when the master was among the failed units.
                    case "RetryUnload":
                        // Loop and send a Unload event to all the slaves.
                        foreach (SlaveTC sTC in slaves)
                            context.SendUDPRequestMessage(new
                                UDPExecuteMessage(context.SoftwareConfiguration.SerialNumber,
                                sTC.SerialNumber,
                                "QueueEvent",
                                TCEvents.Unload));
                        // If Master should be unloading then send it
                        // a request to unload as well
                        if (includingMaster)
                            context.Executor.QueueEvent(TCEvents.Unload);

                        // Now wait for the slaves to indicate they are unloaded (MasterGUIEvents.SlavesUnload)
                        context.GUI.AppendEvent(MasterGUIEvents.SlavesUnload);
                        break;

                    // Mirrors RetryUnload with Load and SlavesLoad; keep the two cases in step.
                    case "RetryLoad":
                    // Loop and send a Load event to all the slaves.
                    foreach (SlaveTC sTC in slaves)
                        context.SendUDPRequestMessage(new
                            UDPExecuteMessage(context.SoftwareConfiguration.SerialNumber,
                            sTC.SerialNumber,
                            "QueueEvent",
                            TCEvents.Load));
                    // If Master is in this list then send it
                    // a request to load as well
                    if (includingMaster)
                        context.Executor.QueueEvent(TCEvents.Load);

                    // Now wait for the slaves to indicate they are loaded (MasterGUIEvents.SlavesLoad)
                    context.GUI.AppendEvent(MasterGUIEvents.SlavesLoad);
                        break;

                    // Any other value sends and queues nothing.
                    default:
                        break;
                }
            }
            else
            {
                // The single screen error was being displayed
                // This is a general flow so generic events are being triggered here (OK)

                // Send one via UDP and queue one locally.
                UDPExecuteMessage message = new UDPExecuteMessage(context.SoftwareConfiguration.SerialNumber,
                                                                  "*",
                                                                   "QueueEvent",
                                                                    GUIEvents.Acknowledge);
                // This actually should go to all others slaves/master in the mode
                context.SendUDPRequestMessage(message);
                // We have to queue it to this one (GUI)
                context.GUI.AppendEvent(GUIEvents.Acknowledge);

                // Send one via UDP and queue one locally.
                message = new UDPExecuteMessage(context.SoftwareConfiguration.SerialNumber,
                                                "*",
                                                "QueueEvent",
                                                 GUIEvents.GotoExperimentScreen);
                // This actually should go to all others slaves/master in the mode
                context.SendUDPRequestMessage(message);
                // We have to queue it to this one (GUI)
                context.GUI.AppendEvent(GUIEvents.GotoExperimentScreen);

                // And queue an ACk to the master when this error page is dismissed
                context.GUI.AppendEvent(MasterGUIEvents.Acknowledge);
            }
        }
    }
 }
