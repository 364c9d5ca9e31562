/*
 * Drives the protocol list screen in three modes chosen by context.ScreenState: managing installed
 * protocols, adding protocols found on the USB drive, and copying installed protocols to it.
 * UpdateScreen stores the mode in lastState and reloads the browser and button labels when the
 * mode changes or the screen is switched to. The click handlers then read lastState to decide what
 * to do. Work is handed on through the shared context: the chosen protocol, the USB protocol list
 * or the synchronization steps are stored under string keys before the matching GUI event is
 * queued on context.Executor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MobileUI;

namespace GardeMex
{
    public partial class ProtocolScreen : HalfScreenControl
    {
        /// <summary>
        /// Text format with near alignment on both axes, set up once in the constructor.
        /// </summary>
        StringFormat protocolNameFormat;
        /// <summary>
        /// Mode the browser was last loaded for; compared with context.ScreenState to detect a mode
        /// change, and read by every click handler to pick its behaviour.
        /// </summary>
        ScreenStates lastState;
        /// <summary>
        /// The list last handed to the browser: the installed protocols, or in add mode the USB
        /// list taken from context["ProtocolList"].
        /// </summary>
        List<Protocol> lastProtocols;

        public ProtocolScreen()
        {
            InitializeComponent();
            protocolNameFormat = new StringFormat();
            protocolNameFormat.Alignment = StringAlignment.Near;
            protocolNameFormat.LineAlignment = StringAlignment.Near;

            // Subscribed once here, so a click on any browser item reaches
            // ProtocolList_ItemClicked whatever the current mode.
            protocolBrowser.ItemClicked += ProtocolList_ItemClicked;
        }

        /// <summary>
        /// Publishes the clicked protocol both under the "EditProtocol" key and on
        /// EditProtocolContext, then queues the event for the current mode; in any other mode the
        /// context is still updated but no event is queued.
        /// </summary>
        void ProtocolList_ItemClicked(object sender, ItemClickArgs e)
        {
            // The as cast gives null if the item data is not a Protocol, and that null is stored
            // in the context unchanged.
            Protocol p = e.Data as Protocol;
            context["EditProtocol"] = p;
            context.EditProtocolContext.Protocol = p;
            if (lastState == ScreenStates.ManageProtocols)
                context.Executor.QueueEvent(GUIEvents.ModifyProtocol);
            else if (lastState == ScreenStates.AddProtocols)
                context.Executor.QueueEvent(GUIEvents.AddProtocol);
            else if (lastState == ScreenStates.CopyProtocols)
                context.Executor.QueueEvent(GUIEvents.CopyProtocol);
        }

        /// <summary>
        /// Reloads only when the screen is being switched to or the mode has changed since the last
        /// call, so repeated refreshes within one mode leave the browser list and labels as they
        /// are.
        /// </summary>
        public override void UpdateScreen(bool isSwitching)
        {
            base.UpdateScreen(isSwitching);

            if ((isSwitching) ||
                (lastState != context.ScreenState))
            {
                // Recorded before branching so the click handlers act on the mode the browser was
                // loaded for.
                lastState = context.ScreenState;

                if (lastState == ScreenStates.ManageProtocols)
                {
                    //Loading protocol for edits
                    fluidLabel1.Text = "Protocols installed - select a protocol to edit or delete";
                    this.fluidButtonCopyToUSB.Visible = true;
                    this.fluidButtonCopyToUSB.Text = "Copy to USB drive";
                    this.fluidButtonCopyFromUSB.Visible = true;
                    this.fluidButtonCopyFromUSB.Text = "Copy from USB drive";
                    this.fluidButtonNew.Visible = true;
                    this.fluidButtonNew.Text = "New Protocol";
                    // The browser takes ProtocolInfo items, so each Protocol is copied into a new
                    // list of that type; the second argument passes whether the current user is
                    // technical support.
                    List<ProtocolInfo> l = new List<ProtocolInfo>();
                    lastProtocols = context.ProtocolManager.Protocols;
                    foreach (Protocol p in lastProtocols) l.Add(p);
                    protocolBrowser.LoadProtocols(l, context.CurrentUser.IsTechnicalSupport);
                    return;
                }
                else if (lastState == ScreenStates.AddProtocols)
                {
                    //Loading protocol for add
                    fluidLabel1.Text = "Protocols on USB drive - select one to add it";
                    this.fluidButtonCopyToUSB.Visible = true;
                    // In add mode this button pulls every differing protocol from the drive,
                    // handled by the synchronization branch of fluidButtonCopyToUSB_Click.
                    this.fluidButtonCopyToUSB.Text = "Copy all from USB drive";
                    this.fluidButtonCopyFromUSB.Visible = false;
                    this.fluidButtonNew.Visible = false;
                    List<ProtocolInfo> l = new List<ProtocolInfo>();
                    // Filled by fluidButtonCopyFromUSB_Click before it queues
                    // AddProtocolsFromThumbdrive.
                    lastProtocols = (List<Protocol>)context["ProtocolList"];
                    foreach (Protocol p in lastProtocols) l.Add(p);
                    protocolBrowser.LoadProtocols(l, context.CurrentUser.IsTechnicalSupport);
                    return;
                }
                else if (lastState == ScreenStates.CopyProtocols)
                {
                    //Loading protocol for copy
                    fluidLabel1.Text = "Protocols installed - select one to copy to the USB drive";
                    this.fluidButtonCopyToUSB.Visible = true;
                    this.fluidButtonCopyToUSB.Text = "Copy all to USB Drive";
                    this.fluidButtonCopyFromUSB.Visible = false;
                    this.fluidButtonNew.Visible = false;
                    List<ProtocolInfo> l = new List<ProtocolInfo>();
                    lastProtocols = context.ProtocolManager.Protocols;
                    foreach (Protocol p in lastProtocols) l.Add(p);
                    protocolBrowser.LoadProtocols(l, context.CurrentUser.IsTechnicalSupport);
                }
            }
        }

        /// <summary>
        /// Checks the drive in three stages, each reporting its own title and message through
        /// ProtocolIOError: no drive found, a null list meaning the files could not be read, and an
        /// empty list meaning no protocol files.
        /// </summary>
        private void fluidButtonCopyFromUSB_Click(object sender, EventArgs e)
        {
            if (!context.ProtocolManager.SearchForThumbdrive())
            {
                //Thumbdrive not found
                context.LastErrorTitle = "USB drive not found";
                context.LastError = "USB drive was not found or does not contain a '\\Protocols' directory";
                context.Executor.QueueEvent(GUIEvents.ProtocolIOError);
                return;
            }

            List<Protocol> protocols = context.ProtocolManager.SearchForProtocolsOnThumbdrive();
            if (protocols == null)
            {
                //Error reading thumbdrive 
                context.LastErrorTitle = "System error";
                context.LastError = "Unable to read files from '\\Protocols' directory on thumbdrive";
                context.Executor.QueueEvent(GUIEvents.ProtocolIOError);
                return;
            }
            if (protocols.Count == 0)
            {
                //No protocol file on thumbdrive
                context.LastErrorTitle = "No protocol file found";
                context.LastError = "The '\\Protocols' directory on USB drive does not contain any protocol files";
                context.Executor.QueueEvent(GUIEvents.ProtocolIOError);
                return;
            }

            // Stored before the event is queued so UpdateScreen finds the list when add mode is
            // entered.
            context["ProtocolList"] = protocols;
            context.Executor.QueueEvent(GUIEvents.AddProtocolsFromThumbdrive);
        }

        /// <summary>
        /// In manage mode the button only checks that a drive is present and that there are
        /// installed protocols, then queues CopyProtocolsToThumbdrive. In add and copy modes it
        /// compares installed protocols with those on the drive, builds one ScriptSyncStep per
        /// protocol to transfer and queues SynchronizeProtocol, or AllProtocolSynchronized with an
        /// info message when nothing differs.
        /// </summary>
        private void fluidButtonCopyToUSB_Click(object sender, EventArgs e)
        {
            if (this.lastState == ScreenStates.ManageProtocols)
            {
                if (!context.ProtocolManager.SearchOnlyForThumbdrive())
                {
                    //Thumbdrive not found
                    context.LastErrorTitle = "USB drive not found";
                    context.LastError = "USB drive was not found\n" +
                        "Verify the USB drive is properly formatted and inserted";
                    context.Executor.QueueEvent(GUIEvents.ProtocolIOError);
                    return;
                }

                if (context.ProtocolManager.Protocols.Count == 0)
                {
                    //No protocol file on local machine
                    context.LastErrorTitle = "No protocol found";
                    context.LastError = "The local machine does not contain any protocol files";
                    context.Executor.QueueEvent(GUIEvents.ProtocolIOError);
                    return;
                }
                context.Executor.QueueEvent(GUIEvents.CopyProtocolsToThumbdrive);
                return;
            }
            else if ((this.lastState == ScreenStates.CopyProtocols) ||
                (this.lastState == ScreenStates.AddProtocols))
            {
                if (!context.ProtocolManager.SearchOnlyForThumbdrive())
                {
                    //Thumbdrive not found
                    context.LastErrorTitle = "USB drive not found";
                    context.LastError = "USB drive was not found\n" +
                        "Verify the USB drive is properly formatted and inserted";
                    context.Executor.QueueEvent(GUIEvents.ProtocolIOError);
                    return;
                }

                List<ScriptSyncStep> steps = new List<ScriptSyncStep>();
                // Read in both add and copy modes because each compares one side against the
                // other; null means the drive could not be read.
                List<Protocol> externalProtocols = context.ProtocolManager.SearchForProtocolsOnThumbdrive();
                if (externalProtocols == null)
                {
                    //Thumbdrive Error
                    context.LastErrorTitle = "USB drive Error";
                    context.LastError = "There was an error while accessing the USB drive\n" +
                        " Verify the thumbdrive is properly formatted and inserted";
                    context.Executor.QueueEvent(GUIEvents.ProtocolIOError);
                    return;
                }

                if (this.lastState == ScreenStates.AddProtocols)
                {
                    context["SynchronizationDirection"] = SynchronizationDirection.FromThumbDrive;
                    foreach (Protocol external in externalProtocols)
                    {
                        // Protocols match by name with surrounding whitespace trimmed, and Find
                        // takes the first match. A step is made when there is no match or the
                        // modified times differ in either direction, so an older copy on the drive
                        // still replaces a newer local one, e.g. external "Run A" against local
                        // "Run A " with different times gives a step with Ask and WillOverwrite
                        // true.
                        Protocol local = context.ProtocolManager.Protocols.Find(s => s.Name.Trim() == external.Name.Trim());
                        if ((local == null) ||
                            ((local != null) && (local.ModifiedDateTime != external.ModifiedDateTime)))
                        {
                            // Users who are not technical support get no steps for protocols
                            // flagged TechSupportOnly.
                            if (!context.CurrentUser.IsTechnicalSupport)
                            {
                                if (external.TechSupportOnly) continue;
                            }

                            ScriptSyncStep step = new ScriptSyncStep();
                            step.Direction = SynchronizationDirection.FromThumbDrive;
                            step.ExternalProtocol = external;
                            step.LocalProtocol = local;
                            // Both flags are true only when the target side already holds a
                            // protocol of that name, and false for a protocol with no counterpart.
                            step.Ask = local != null;
                            step.WillOverwrite = local != null;
                            step.ExternalProtocolDateTime = external.ModifiedDateTime;
                            if (local != null)
                                step.LocalProtocolDateTime = local.ModifiedDateTime;

                            steps.Add(step);
                        }
                    }
                }

                if (this.lastState == ScreenStates.CopyProtocols)
                {
                    context["SynchronizationDirection"] = SynchronizationDirection.ToThumbDrive;
                    foreach (Protocol local in context.ProtocolManager.Protocols)
                    {
                        // Mirrors the add loop with the roles swapped: the installed list is
                        // walked and the drive list searched, so the drive is the target.
                        Protocol external = externalProtocols.Find(s => s.Name.Trim() == local.Name.Trim());
                        if ((external == null) ||
                            ((external != null) && (external.ModifiedDateTime != local.ModifiedDateTime)))
                        {
                            if (!context.CurrentUser.IsTechnicalSupport)
                            {
                                if (local.TechSupportOnly) continue;
                            }

                            ScriptSyncStep step = new ScriptSyncStep();
                            step.Direction = SynchronizationDirection.ToThumbDrive;
                            step.ExternalProtocol = external;
                            step.LocalProtocol = local;
                            step.Ask = external != null;
                            step.WillOverwrite = external != null;
                            step.LocalProtocolDateTime = local.ModifiedDateTime;
                            if (external != null)
                                step.ExternalProtocolDateTime = external.ModifiedDateTime;

                            steps.Add(step);
                        }
                    }
                }

                // Steps are stored even when empty, and DoNotAskOverwrite is reset to false for
                // each new run.
                context["SynchronizationSteps"] = steps;
                context["DoNotAskOverwrite"] = false;
                // An empty list means every protocol already matches by name and time or was
                // skipped for lacking technical support rights.
                if (steps.Count == 0)
                {
                    //No files to synchronize
                    if (this.lastState == ScreenStates.CopyProtocols)
                        context["InfoMessage"] = "There is no new protocol file to copy to the USB drive";
                    else
                        context["InfoMessage"] = "There is no new protocol file to add from the USB drive";
                    context.Executor.QueueEvent(GUIEvents.AllProtocolSynchronized);
                    return;
                }

                context.Executor.QueueEvent(GUIEvents.SynchronizeProtocol);
            }
        }

        private void fluidButtonNew_Click(object sender, EventArgs e)
        {
            context.Executor.QueueEvent(GUIEvents.NewProtocol);
        }

        private void fluidButtonBack_Click(object sender, EventArgs e)
        {
            // Back queues Cancel in every mode.
            context.Executor.QueueEvent(GUIEvents.Cancel);
        }
    }
}
