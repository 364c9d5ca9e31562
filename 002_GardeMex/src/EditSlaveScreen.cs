/*
 * Shows the serial number, name and presence of one worker instrument taken from the context key
 * CurrentSlaveTC, and lets the user delete it or go back. ShowScreen reads the instrument and
 * subscribes to the context's SlavePresenceChanged event, and HideScreen unsubscribes. Between
 * those calls, the handler refreshes the presence and name labels on the UI thread. Delete removes
 * the instrument from the shared SlaveList before raising DeleteSlave.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GardeMex;
using MobileUI;

namespace GardeMex
{
    public class EditSlaveScreen : FullScreenControl
    {
        /// <summary>
        /// Instrument captured in ShowScreen; the presence handler and Delete both act on this
        /// reference rather than on a fresh context lookup.
        /// </summary>
        private SlaveTC lastSlave;
        private IContainer components;
        private FluidButton deleteButton;
        private FluidButton backButton;
        private FluidLabel slavesLabel;
        private FluidLabel fluidLabel1;
        private FluidLabel labelSerialNumber;
        private FluidLabel fluidLabel2;
        private FluidLabel labelName;
        private FluidLabel fluidLabel3;
        private FluidLabel labelPresent;

        public EditSlaveScreen()
        {
            this.InitializeComponent();

        }

        public override void Initialize(AppContext context)
        {
            base.Initialize(context);
        }

        private void context_SlavePresenceChanged(object sender, EventArgs e)
        {
            // Invoke runs the label updates on the thread that owns the control and blocks the
            // raising thread until they finish, whatever thread raised the event.
            this.Invoke(new MethodInvoker(delegate
            {
                // A presence change arriving while the screen is hidden is ignored; ShowScreen
                // rewrites the labels from the instrument anyway.
                if (!this.Visible)
                    return;

                if (lastSlave.IsPresent)
                {
                    labelPresent.Text = "Present";
                    labelPresent.IsError = false;
                }
                else
                {
                    labelPresent.Text = "Not present";
                    labelPresent.IsError = true;
                }
                // The name label is rewritten on every presence notification, not only the status.
                labelName.Text = lastSlave.Name;
            }));
        }

        #region Screen events

        public override void ShowScreen()
        {
            base.ShowScreen();

            lastSlave = (SlaveTC)context["CurrentSlaveTC"];
            labelName.Text = lastSlave.Name;
            labelSerialNumber.Text = lastSlave.SerialNumber;
            if (lastSlave.IsPresent)
            {
                labelPresent.Text = "Present";
                labelPresent.IsError = false;
            }
            else
            {
                labelPresent.Text = "Not present";
                labelPresent.IsError = true;
            }

            // Subscribing after lastSlave is assigned means the handler never sees a null
            // instrument. Each ShowScreen adds one subscription, so it must be paired with
            // HideScreen or the handler runs more than once per event.
            context.SlavePresenceChanged += new EventHandler(context_SlavePresenceChanged);
        }

        public override void HideScreen()
        {
            base.HideScreen();

            // Removal works with a new delegate instance because delegates compare equal by target
            // and method.
            context.SlavePresenceChanged -= new EventHandler(context_SlavePresenceChanged);
        }

        #endregion

        private void deleteButton_Click(object sender, EventArgs e)
        {
            List<SlaveTC> slaves = (List<SlaveTC>)context["SlaveList"];
            // Remove deletes only the first match; if lastSlave is not in the list, nothing is
            // removed but DeleteSlave is still raised.
            slaves.Remove(lastSlave);
            context.GUI.AppendEvent(GUIEvents.DeleteSlave);
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            // Back only raises Cancel; neither the instrument nor the list is changed.
            context.GUI.AppendEvent(GUIEvents.Cancel);
        }

        #region Control Method Overrides

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.deleteButton = new MobileUI.FluidButton();
            this.backButton = new MobileUI.FluidButton();
            this.slavesLabel = new MobileUI.FluidLabel();
            this.fluidLabel1 = new MobileUI.FluidLabel();
            this.labelSerialNumber = new MobileUI.FluidLabel();
            this.fluidLabel2 = new MobileUI.FluidLabel();
            this.labelName = new MobileUI.FluidLabel();
            this.fluidLabel3 = new MobileUI.FluidLabel();
            this.labelPresent = new MobileUI.FluidLabel();
            this.SuspendLayout();
            // 
            // deleteButton
            // 
            this.deleteButton.Font = new System.Drawing.Font("Arial", 22F, System.Drawing.FontStyle.Bold);
            this.deleteButton.Location = new System.Drawing.Point(430, 377);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(207, 100);
            this.deleteButton.TabIndex = 25;
            this.deleteButton.Text = "DELETE";
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // backButton
            // 
            this.backButton.Font = new System.Drawing.Font("Arial", 22F, System.Drawing.FontStyle.Bold);
            this.backButton.Location = new System.Drawing.Point(3, 377);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(200, 100);
            this.backButton.TabIndex = 24;
            this.backButton.Text = "BACK";
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // slavesLabel
            // 
            this.slavesLabel.BackColor = System.Drawing.Color.White;
            this.slavesLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.slavesLabel.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.slavesLabel.IsError = false;
            this.slavesLabel.Location = new System.Drawing.Point(28, 57);
            this.slavesLabel.Name = "slavesLabel";
            this.slavesLabel.Size = new System.Drawing.Size(242, 26);
            this.slavesLabel.TabIndex = 22;
            this.slavesLabel.Text = "Instrument Serial Number:";
            this.slavesLabel.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // fluidLabel1
            // 
            this.fluidLabel1.BackColor = System.Drawing.Color.White;
            this.fluidLabel1.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Bold);
            this.fluidLabel1.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel1.IsError = false;
            this.fluidLabel1.Location = new System.Drawing.Point(3, 3);
            this.fluidLabel1.Name = "fluidLabel1";
            this.fluidLabel1.Size = new System.Drawing.Size(606, 27);
            this.fluidLabel1.TabIndex = 23;
            this.fluidLabel1.Text = "Edit Worker";
            this.fluidLabel1.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // labelSerialNumber
            // 
            this.labelSerialNumber.BackColor = System.Drawing.Color.White;
            this.labelSerialNumber.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.labelSerialNumber.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelSerialNumber.IsError = false;
            this.labelSerialNumber.Location = new System.Drawing.Point(276, 57);
            this.labelSerialNumber.Name = "labelSerialNumber";
            this.labelSerialNumber.Size = new System.Drawing.Size(342, 26);
            this.labelSerialNumber.TabIndex = 22;
            this.labelSerialNumber.Text = "[Unknown]";
            this.labelSerialNumber.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // fluidLabel2
            // 
            this.fluidLabel2.BackColor = System.Drawing.Color.White;
            this.fluidLabel2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.fluidLabel2.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel2.IsError = false;
            this.fluidLabel2.Location = new System.Drawing.Point(28, 104);
            this.fluidLabel2.Name = "fluidLabel2";
            this.fluidLabel2.Size = new System.Drawing.Size(242, 26);
            this.fluidLabel2.TabIndex = 22;
            this.fluidLabel2.Text = "Instrument Name:";
            this.fluidLabel2.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // labelName
            // 
            this.labelName.BackColor = System.Drawing.Color.White;
            this.labelName.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.labelName.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelName.IsError = false;
            this.labelName.Location = new System.Drawing.Point(276, 104);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(342, 26);
            this.labelName.TabIndex = 22;
            this.labelName.Text = "[No name]";
            this.labelName.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // fluidLabel3
            // 
            this.fluidLabel3.BackColor = System.Drawing.Color.White;
            this.fluidLabel3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.fluidLabel3.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel3.IsError = false;
            this.fluidLabel3.Location = new System.Drawing.Point(28, 155);
            this.fluidLabel3.Name = "fluidLabel3";
            this.fluidLabel3.Size = new System.Drawing.Size(242, 26);
            this.fluidLabel3.TabIndex = 22;
            this.fluidLabel3.Text = "Status:";
            this.fluidLabel3.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // labelPresent
            // 
            this.labelPresent.BackColor = System.Drawing.Color.White;
            this.labelPresent.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.labelPresent.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelPresent.IsError = false;
            this.labelPresent.Location = new System.Drawing.Point(276, 155);
            this.labelPresent.Name = "labelPresent";
            this.labelPresent.Size = new System.Drawing.Size(342, 26);
            this.labelPresent.TabIndex = 22;
            this.labelPresent.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // EditSlaveScreen
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.backButton);
            this.Controls.Add(this.labelPresent);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.labelSerialNumber);
            this.Controls.Add(this.fluidLabel3);
            this.Controls.Add(this.fluidLabel2);
            this.Controls.Add(this.slavesLabel);
            this.Controls.Add(this.fluidLabel1);
            this.Name = "EditSlaveScreen";
            this.Size = new System.Drawing.Size(640, 480);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
