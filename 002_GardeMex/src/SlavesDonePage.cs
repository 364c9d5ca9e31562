/*
 * Shows a completion notice on the master screen once the slaves finish, and lets the user
 * acknowledge it. UpdateScreen sets the label only when the page is switched in, taking the text
 * from the context key "SlavesDoneMessage" when one is stored. The OK handler sends Unload as a
 * UDP request and queues it locally, queues SlavesUnload only locally, and then sends and queues
 * Acknowledge the same way.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MobileUI;

namespace GardeMex
{
    /// <summary>
    /// Master mode screen shown when the slaves have completed their protocols
    /// </summary>
    public class SlavesDonePage : MasterModePage
    {
        private System.ComponentModel.IContainer components = null;
        private MobileUI.FluidLabel labelRunStatus;
        private MobileUI.FluidButton fluidButtonOk;

        public SlavesDonePage()
        {
            InitializeComponent();
        }

        public override void UpdateScreen(bool isSwitching)
        {
            base.UpdateScreen(isSwitching);
            if (isSwitching)
            {
                labelRunStatus.Text = "Protocols completed";
                // The cast assumes the stored value is a string; any other type throws
                // InvalidCastException.
                if (context["SlavesDoneMessage"] != null)
                {
                    labelRunStatus.Text = (string)context["SlavesDoneMessage"];
                }
                else
                {
                    // With no message in the context the label keeps the completion notice.
                    labelRunStatus.Text = "Protocols completed";
                }

            }
        }

        private void fluidButtonOK_Click(object sender, EventArgs e)
        {
            // The UDP request for Unload goes out before the same event is queued on the local
            // executor.
            UDPExecuteMessage udpMessage = new UDPExecuteMessage(context.SoftwareConfiguration.SerialNumber, "*", "QueueEvent", TCEvents.Unload);
            context.SendUDPRequestMessage(udpMessage);
            context.Executor.QueueEvent(TCEvents.Unload);
            context.Executor.QueueEvent(MasterGUIEvents.SlavesUnload);

            // Acknowledge is queued only after both unload events, so the local queue receives
            // Unload, SlavesUnload, Acknowledge in that order.
            udpMessage = new UDPExecuteMessage(context.SoftwareConfiguration.SerialNumber, "*", "QueueEvent", GUIEvents.Acknowledge);
            context.SendUDPRequestMessage(udpMessage);
            context.Executor.QueueEvent(GUIEvents.Acknowledge);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelRunStatus = new MobileUI.FluidLabel();
            this.fluidButtonOk = new MobileUI.FluidButton();
            this.SuspendLayout();
            // 
            // labelRunStatus
            // 
            this.labelRunStatus.BackColor = System.Drawing.Color.White;
            this.labelRunStatus.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Bold);
            this.labelRunStatus.HorizontalAlignment = System.Drawing.StringAlignment.Center;
            this.labelRunStatus.IsError = false;
            this.labelRunStatus.Location = new System.Drawing.Point(4, 0);
            this.labelRunStatus.Name = "labelRunStatus";
            this.labelRunStatus.Size = new System.Drawing.Size(633, 71);
            this.labelRunStatus.TabIndex = 8;
            this.labelRunStatus.Text = "Protocols completed";
            this.labelRunStatus.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // fluidButtonOk
            // 
            this.fluidButtonOk.Font = new System.Drawing.Font("Arial", 20F, System.Drawing.FontStyle.Bold);
            this.fluidButtonOk.Location = new System.Drawing.Point(167, 174);
            this.fluidButtonOk.Name = "fluidButtonOk";
            this.fluidButtonOk.Size = new System.Drawing.Size(300, 100);
            this.fluidButtonOk.TabIndex = 7;
            this.fluidButtonOk.Text = "OK";
            this.fluidButtonOk.Click += new System.EventHandler(this.fluidButtonOK_Click);
            // 
            // SlavesDonePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.labelRunStatus);
            this.Controls.Add(this.fluidButtonOk);
            this.Name = "SlavesDonePage";
            this.Size = new System.Drawing.Size(640, 325);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
