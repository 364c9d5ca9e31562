/*
 * Shows the loaded chip's barcode and the protocols a tap can start, and queues ProtocolSelected
 * or Unload for the state machine. UpdateProtocolList reloads the browser and records the user and
 * barcode it used in lastUser and lastBarcode. UpdateScreen compares the context against these, so
 * the list is rebuilt only on a switch or when either value has changed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MobileUI;

namespace GardeMex
{
    /// <summary>
    /// Protocol picker once a chip is loaded. A tap hands the protocol to the state machine and
    /// UNLOAD releases the chip; the footer's LOGIN and TOOLS stay usable beside it.
    /// </summary>
    public class ExperimentSelectionScreen : ScreenControl
    {
        /// <summary>
        /// Snapshot of the barcode and user the list was last built for; compared in UpdateScreen.
        /// </summary>
        string lastBarcode;
        User lastUser;

        private System.ComponentModel.IContainer components = null;
        private FluidProtocolBrowser protocolBrowser;
        private FluidLabel barcodeLabel;
        private FluidButton unloadButton;

        public ExperimentSelectionScreen()
        {
            InitializeComponent();
            // Item taps are wired here rather than in InitializeComponent.
            protocolBrowser.ItemClicked += new ItemClickEventHandler(protocolBrowser_ItemClicked);
        }

        private void protocolBrowser_ItemClicked(object sender, ItemClickArgs e)
        {
            // Taps are ignored while the context is busy, as on the worker-side picker.
            if (context.IsBusy)
                return;

            // The event carries no protocol, so the choice goes through the context first.
            context.CurrentProtocol = e.Data as Protocol;
            // If the item's data is not a Protocol, CurrentProtocol becomes null and the event is
            // still queued.
            context.Executor.QueueEvent(GUIEvents.ProtocolSelected);
        }

        private void unloadButton_Click(object sender, EventArgs e)
        {
            context.Executor.QueueEvent(TCEvents.Unload);
        }

        private void UpdateProtocolList()
        {
            // A List<Protocol> is not a List<ProtocolInfo>, so the protocols are copied one by one
            // into the list type LoadProtocols takes.
            List<ProtocolInfo> protocols = new List<ProtocolInfo>();
            foreach (Protocol protocol in context.ProtocolManager.Protocols)
                protocols.Add(protocol);

            // CurrentUser must be set here; its IsTechnicalSupport flag is passed on to the
            // browser.
            protocolBrowser.LoadProtocols(protocols, context.CurrentUser.IsTechnicalSupport);
            lastBarcode = context.CurrentBarcode;
            lastUser = context.CurrentUser;
            // A null or empty barcode blanks the label; "ABC" shows "Chip: ABC".
            barcodeLabel.Text = string.IsNullOrEmpty(lastBarcode) ? "" : "Chip: " + lastBarcode;
        }

        /// <summary>
        /// The list is rebuilt on each switch and when the user or the chip changed since.
        /// </summary>
        public override void UpdateScreen(bool isSwitching)
        {
            if (isSwitching || lastUser != context.CurrentUser || lastBarcode != context.CurrentBarcode)
                UpdateProtocolList();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The browser fills the top 255 pixels, with UNLOAD below it at the left and the barcode
        /// label to its right, in a 640 by 347 area.
        /// </summary>
        private void InitializeComponent()
        {
            this.protocolBrowser = new FluidProtocolBrowser();
            this.barcodeLabel = new FluidLabel();
            this.unloadButton = new FluidButton();
            this.SuspendLayout();
            // 
            // protocolBrowser
            // 
            this.protocolBrowser.Location = new Point(0, 0);
            this.protocolBrowser.Name = "protocolBrowser";
            this.protocolBrowser.Size = new Size(640, 255);
            this.protocolBrowser.TabIndex = 0;
            // 
            // barcodeLabel
            // 
            this.barcodeLabel.BackColor = Color.White;
            this.barcodeLabel.Font = new Font("Arial", 12F, FontStyle.Bold);
            this.barcodeLabel.Location = new Point(252, 290);
            this.barcodeLabel.Name = "barcodeLabel";
            this.barcodeLabel.Size = new Size(385, 24);
            this.barcodeLabel.TabIndex = 1;
            // 
            // unloadButton
            // 
            this.unloadButton.Font = new Font("Arial", 22F, FontStyle.Bold);
            this.unloadButton.Location = new Point(0, 257);
            this.unloadButton.Name = "unloadButton";
            this.unloadButton.Size = new Size(246, 90);
            this.unloadButton.TabIndex = 2;
            this.unloadButton.Text = "UNLOAD";
            this.unloadButton.Click += new EventHandler(this.unloadButton_Click);
            // 
            // ExperimentSelectionScreen
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.White;
            this.Controls.Add(this.protocolBrowser);
            this.Controls.Add(this.barcodeLabel);
            this.Controls.Add(this.unloadButton);
            this.Name = "ExperimentSelectionScreen";
            this.Size = new Size(640, 347);
            this.ResumeLayout(false);
        }
    }
}
