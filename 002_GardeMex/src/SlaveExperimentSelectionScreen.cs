/*
 * Lists the protocols known to the protocol manager so a worker unit can pick one, and passes that
 * pick to the state machine. Showing the screen, or switching to it, reloads the list from
 * context. The load passes whether the current user is technical support, and records the barcode
 * and user seen at that time. A click on a protocol is ignored while context is busy; otherwise it
 * sets the current protocol and queues a protocol-selected event, then the worker-specific one.
 * The back button sends an unload request over UDP with target "*" and queues the matching local
 * events.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;


using MobileUI;
using StateMachine;

namespace GardeMex
{
    public class SlaveExperimentSelectionScreen : MasterModePage
    {
        private StringFormat protocolNameFormat;

        string lastBarcode;
        User lastUser;

        private System.ComponentModel.IContainer components;
        private FluidButton Unload;
        private FluidLabel stsLabel;
        private FluidProtocolBrowser protocolBrowser;

        public SlaveExperimentSelectionScreen()
        {
            InitializeComponent();

            protocolNameFormat = new StringFormat();
            protocolNameFormat.Alignment = StringAlignment.Near;
            protocolNameFormat.LineAlignment = StringAlignment.Near;

            protocolBrowser.ItemClicked += new ItemClickEventHandler(protocolList_ItemClicked);
        }

        /// <summary>
        /// e.Data is cast with as, so an item that is not a Protocol sets CurrentProtocol to null
        /// before the events are queued.
        /// </summary>
        private void protocolList_ItemClicked(object sender, ItemClickArgs e)
        {
            if (context.IsBusy)
                return;

            Protocol protocol = e.Data as Protocol;

            // CurrentProtocol is set before queuing, so it is already in place when the queued
            // events are processed.
            context.CurrentProtocol = protocol;
            context.Executor.QueueEvent(GUIEvents.ProtocolSelected);

            context.Executor.QueueEvent(MasterGUIEvents.SlavesProtocolSelected);
        }

        /// <summary>
        /// Each Protocol is added to a List&lt;ProtocolInfo&gt;, so a Protocol must be assignable
        /// to ProtocolInfo. Any failure, including a null CurrentUser, is rethrown as a plain
        /// Exception that carries only the message.
        /// </summary>
        private void UpdateProtocolList()
        {
            try
            {
                List<ProtocolInfo> protocols = new List<ProtocolInfo>();
                foreach (Protocol protocol in context.ProtocolManager.Protocols)
                    protocols.Add(protocol);

                protocolBrowser.LoadProtocols(protocols, context.CurrentUser.IsTechnicalSupport);
                // lastBarcode and lastUser change only after LoadProtocols returns without
                // throwing.
                lastBarcode = context.CurrentBarcode;
                lastUser = context.CurrentUser;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        public override void ShowScreen()
        {
            base.ShowScreen();
            UpdateProtocolList();
            stsLabel.Visible = false;
        }

        /// <summary>
        /// Plain refreshes, where isSwitching is false, leave the list and the label as they are.
        /// </summary>
        public override void UpdateScreen(bool isSwitching)
        {
            if (isSwitching)
            {
                stsLabel.Visible = false;
                UpdateProtocolList();
            }
        }

        private void Unload_Click(object sender, EventArgs e)
        {
            UDPExecuteMessage msg = new UDPExecuteMessage(context.SoftwareConfiguration.SerialNumber, "*", "QueueEvent", TCEvents.Unload);
            context.SendUDPRequestMessage(msg);
            context.SendUDPRequestMessage(msg);

            context.Executor.QueueEvent(TCEvents.Unload);
            context.Executor.QueueEvent(MasterGUIEvents.SlavesUnload);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.Unload = new FluidButton();
            this.stsLabel = new FluidLabel();
            this.protocolBrowser = new FluidProtocolBrowser();
            this.SuspendLayout();
            // 
            // Unload
            // 
            this.Unload.Font = new Font("Arial", 22F, FontStyle.Bold);
            this.Unload.Location = new Point(0, 238);
            this.Unload.MultiLines = false;
            this.Unload.Name = "Unload";
            this.Unload.Size = new Size(246, 90);
            this.Unload.TabIndex = 3;
            this.Unload.Text = "<<BACK";
            this.Unload.Click += new EventHandler(this.Unload_Click);
            // 
            // stsLabel
            // 
            this.stsLabel.BackColor = Color.White;
            this.stsLabel.BackgroundImage = null;
            this.stsLabel.DisabledBackgroundImage = null;
            this.stsLabel.FitBackgroundImage = false;
            this.stsLabel.Font = new Font("Arial", 11F, FontStyle.Bold);
            this.stsLabel.HorizontalAlignment = StringAlignment.Center;
            this.stsLabel.IsError = false;
            this.stsLabel.Location = new Point(252, 275);
            this.stsLabel.Name = "stsLabel";
            this.stsLabel.PressedBackgroundImage = null;
            this.stsLabel.Size = new Size(388, 18);
            this.stsLabel.TabIndex = 4;
            this.stsLabel.Text = "Loading protocol ...";
            this.stsLabel.UseForeColor = false;
            this.stsLabel.VerticalAlignment = StringAlignment.Center;
            // 
            // protocolBrowser
            // 
            this.protocolBrowser.Location = new Point(0, 0);
            this.protocolBrowser.Name = "protocolBrowser";
            this.protocolBrowser.Size = new Size(640, 239);
            this.protocolBrowser.TabIndex = 5;
            this.protocolBrowser.Text = "fluidProtocolBrowser1";
            // 
            // SlaveExperimentSelectionScreen
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.White;
            this.Controls.Add(this.protocolBrowser);
            this.Controls.Add(this.stsLabel);
            this.Controls.Add(this.Unload);
            this.Name = "SlaveExperimentSelectionScreen";
            this.Size = new Size(640, 325);
            this.ResumeLayout(false);
        }
    }
}
