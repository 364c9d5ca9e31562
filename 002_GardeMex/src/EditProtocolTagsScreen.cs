/*
 * Lets the user edit the primary tags (labelled categories) and the secondary tags of the protocol
 * held in the edit-protocol context. The two working lists live in the shared context under the
 * keys EditProtocolTags and EditProtocolSubTags, and the two viewers display them. The add buttons
 * hand off to other screens through queued GUI events. Save copies both lists into the protocol
 * and persists it.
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

    public class EditProtocolTagsScreen : FullScreenControl
    {
        private IContainer components;

        private FluidButton saveButton;
        private FluidButton cancelButton;
        private FluidLabel fluidLabel1;
        private FluidLabel fluidLabel2;
        private FluidButton addSecondaryButton;
        private FluidButton addPrimaryTagButton;
        private FluidTagViewer tagViewer;
        private FluidTagViewer subTagViewer;

        public EditProtocolTagsScreen()
        {
            this.InitializeComponent();

        }

        #region Screen events

        public override void UpdateScreen(bool isSwitching)
        {
            base.UpdateScreen(isSwitching);
            // Lists are reloaded from the context only when switching onto the screen, so a plain
            // refresh keeps the viewers on the lists they already hold.
            if (isSwitching)
            {
                tagViewer.Tags = (List<string>)context["EditProtocolTags"];
                subTagViewer.Tags = (List<string>)context["EditProtocolSubTags"];
            }
        }

        #endregion

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Cancel writes nothing back to the protocol, so the working lists in the context are
            // simply abandoned.
            this.context.Executor.QueueEvent(GUIEvents.Cancel);
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            Protocol prot = context.EditProtocolContext.Protocol;

            // Clearing before AddRange replaces the protocol's tags instead of appending, so
            // saving twice does not duplicate entries.
            prot.Tags.Clear();
            prot.SubTags.Clear();

            prot.Tags.AddRange((List<string>)context["EditProtocolTags"]);
            prot.SubTags.AddRange((List<string>)context["EditProtocolSubTags"]);
            context.ProtocolManager.SaveProtocol(context.EditProtocolContext.Protocol);

            // Acknowledge is queued only after SaveProtocol returns, so an exception there leaves
            // the screen without navigating away.
            context.Executor.QueueEvent(GUIEvents.Acknowledge);
        }

        private void addPrimaryTagButton_Click(object sender, EventArgs e)
        {
            // Caps categories at four: a tap with Count 3 queues the add event, and a tap with
            // Count 4 is silently ignored.
            if (tagViewer.Tags.Count < 4)
            {
                // The flag is set before queueing so it is already in the context when the event
                // is handled; false marks the primary list.
                context["EditSubTags"] = false;
                context.Executor.QueueEvent(GUIEvents.AddProtocolTag);
            }
        }

        private void addSecondaryButton_Click(object sender, EventArgs e)
        {
            // The same cap of four applies to the secondary list, and here the flag is set to
            // true.
            if (subTagViewer.Tags.Count < 4)
            {
                context["EditSubTags"] = true;
                context.Executor.QueueEvent(GUIEvents.AddProtocolSubTag);
            }
        }

        #region Control Method Overrides

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.saveButton = new FluidButton();
            this.cancelButton = new FluidButton();
            this.fluidLabel1 = new FluidLabel();
            this.fluidLabel2 = new FluidLabel();
            this.addSecondaryButton = new FluidButton();
            this.addPrimaryTagButton = new FluidButton();
            this.tagViewer = new FluidTagViewer();
            this.subTagViewer = new FluidTagViewer();
            this.SuspendLayout();
            // 
            // saveButton
            // 
            this.saveButton.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.saveButton.Location = new System.Drawing.Point(436, 380);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(204, 100);
            this.saveButton.TabIndex = 7;
            this.saveButton.Text = "SAVE";
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.cancelButton.Location = new System.Drawing.Point(0, 380);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(197, 100);
            this.cancelButton.TabIndex = 7;
            this.cancelButton.Text = "CANCEL";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // fluidLabel1
            // 
            this.fluidLabel1.BackColor = System.Drawing.Color.White;
            this.fluidLabel1.BackgroundImage = null;
            this.fluidLabel1.DisabledBackgroundImage = null;
            this.fluidLabel1.FitBackgroundImage = false;
            this.fluidLabel1.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.fluidLabel1.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel1.IsError = false;
            this.fluidLabel1.Location = new System.Drawing.Point(3, 10);
            this.fluidLabel1.Name = "fluidLabel1";
            this.fluidLabel1.PressedBackgroundImage = null;
            this.fluidLabel1.Size = new System.Drawing.Size(147, 28);
            this.fluidLabel1.TabIndex = 15;
            this.fluidLabel1.Text = "Categories:";
            this.fluidLabel1.UseForeColor = false;
            this.fluidLabel1.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // fluidLabel2
            // 
            this.fluidLabel2.BackColor = System.Drawing.Color.White;
            this.fluidLabel2.BackgroundImage = null;
            this.fluidLabel2.DisabledBackgroundImage = null;
            this.fluidLabel2.FitBackgroundImage = false;
            this.fluidLabel2.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.fluidLabel2.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel2.IsError = false;
            this.fluidLabel2.Location = new System.Drawing.Point(3, 181);
            this.fluidLabel2.Name = "fluidLabel2";
            this.fluidLabel2.PressedBackgroundImage = null;
            this.fluidLabel2.Size = new System.Drawing.Size(179, 26);
            this.fluidLabel2.TabIndex = 15;
            this.fluidLabel2.Text = "Tags:";
            this.fluidLabel2.UseForeColor = false;
            this.fluidLabel2.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // addSecondaryButton
            // 
            this.addSecondaryButton.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.addSecondaryButton.Location = new System.Drawing.Point(436, 169);
            this.addSecondaryButton.Name = "addSecondaryButton";
            this.addSecondaryButton.Size = new System.Drawing.Size(204, 88);
            this.addSecondaryButton.TabIndex = 7;
            this.addSecondaryButton.Text = "Add new tag";
            this.addSecondaryButton.Click += new System.EventHandler(this.addSecondaryButton_Click);
            // 
            // addPrimaryTagButton
            // 
            this.addPrimaryTagButton.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.addPrimaryTagButton.Location = new System.Drawing.Point(436, 0);
            this.addPrimaryTagButton.Name = "addPrimaryTagButton";
            this.addPrimaryTagButton.Size = new System.Drawing.Size(204, 88);
            this.addPrimaryTagButton.TabIndex = 7;
            this.addPrimaryTagButton.Text = "Add category";
            this.addPrimaryTagButton.Click += new System.EventHandler(this.addPrimaryTagButton_Click);
            // 
            // tagViewer
            // 
            this.tagViewer.BackColor = System.Drawing.Color.White;
            this.tagViewer.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.tagViewer.Location = new System.Drawing.Point(21, 45);
            this.tagViewer.Name = "tagViewer";
            this.tagViewer.Size = new System.Drawing.Size(409, 130);
            this.tagViewer.TabIndex = 16;
            this.tagViewer.Text = "fluidTagViewer1";
            // 
            // subTagViewer
            // 
            this.subTagViewer.BackColor = System.Drawing.Color.White;
            this.subTagViewer.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.subTagViewer.Location = new System.Drawing.Point(21, 213);
            this.subTagViewer.Name = "subTagViewer";
            this.subTagViewer.Size = new System.Drawing.Size(409, 130);
            this.subTagViewer.TabIndex = 16;
            this.subTagViewer.Text = "fluidTagViewer1";
            // 
            // EditProtocolTagsScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.subTagViewer);
            this.Controls.Add(this.tagViewer);
            this.Controls.Add(this.fluidLabel2);
            this.Controls.Add(this.fluidLabel1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.addPrimaryTagButton);
            this.Controls.Add(this.addSecondaryButton);
            this.Controls.Add(this.saveButton);
            this.Name = "EditProtocolTagsScreen";
            this.Size = new System.Drawing.Size(640, 480);
            this.ResumeLayout(false);

        }


        #endregion

    }
}
