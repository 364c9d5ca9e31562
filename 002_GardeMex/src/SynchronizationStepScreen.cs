/*
 * Walks the user through a list of protocol copy steps between the local store and a thumb drive,
 * one step per screen showing. The list lives in the context under "SynchronizationSteps" and is
 * consumed from the front. Each switch-in displays steps[0], and GotoNextStep removes that step
 * and queues ProtocolSynchronized, or AllProtocolSynchronized once none remain. Steps needing a
 * decision show YES/SKIP buttons; the others run at once through a command appended to the GUI. A
 * failed copy queues ProtocolIOError and leaves the step in the list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MobileUI;
using StateMachine;

namespace GardeMex
{
    /// <summary>
    /// Class to synchronize a protocol
    /// </summary>
    public class ScriptSyncStep
    {
        /// <summary>
        /// Supplies the name and description when Direction is not FromThumbDrive, and is the
        /// object copied onto the drive for ToThumbDrive.
        /// </summary>
        public Protocol LocalProtocol;
        /// <summary>
        /// Supplies the displayed details for FromThumbDrive, and its Filename is what gets copied
        /// in.
        /// </summary>
        public Protocol ExternalProtocol;
        public SynchronizationDirection Direction;
        public DateTime LocalProtocolDateTime;
        public DateTime ExternalProtocolDateTime;
        /// <summary>
        /// Shows the overwrite icon and warning, but only while the user is being asked.
        /// </summary>
        public bool WillOverwrite;
        /// <summary>
        /// When true and "DoNotAskOverwrite" is false, the user must choose; otherwise the step is
        /// copied without asking.
        /// </summary>
        public bool Ask;
    }

    /// <summary>
    /// Displays the thermocycler script synchronization screen
    /// </summary>
    public class SynchronizationStepScreen : HalfScreenControl
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The command appended in UpdateScreen reads this field when it runs, not when it was
        /// appended.
        /// </summary>
        private ScriptSyncStep currentSyncStep;
        /// <summary>
        /// This is the same List instance as the context entry, so RemoveAt here also shortens the
        /// list held by the context.
        /// </summary>
        private List<ScriptSyncStep> steps;
        private PictureBox pictureBox1;
        private FluidButton abortButton;
        private FluidButton copyButton;
        private FluidButton skipButton;
        private FluidRadioButton doNotAskRadioButton;
        private FluidRadioButton fluidRadioButton1;
        private FluidLabel labelCopyMessage;
        private FluidLabel labelOverwriteWarning;
        private FluidLabel fluidLabel1;
        private FluidLabel fluidLabel2;
        private FluidLabel fluidLabel3;
        private FluidLabel labelName;
        private FluidLabel labelDescription;
        private FluidLabel labelModified;

        public SynchronizationStepScreen()
        {
            InitializeComponent();
        }

        public override void UpdateScreen(bool isSwitching)
        {
            base.UpdateScreen(isSwitching);
            if (isSwitching)
            {
                steps = (List<ScriptSyncStep>)context["SynchronizationSteps"];

                // A null or empty list leaves the screen as it was and queues nothing.
                if (steps != null && steps.Count > 0)
                {
                    currentSyncStep = steps[0];
                    if (currentSyncStep.Direction == SynchronizationDirection.FromThumbDrive)
                    {
                        labelName.Text = currentSyncStep.ExternalProtocol.Name;
                    }
                    else
                    {
                        labelName.Text = currentSyncStep.LocalProtocol.Name;
                    }

                    string description = (currentSyncStep.Direction == SynchronizationDirection.FromThumbDrive) ? currentSyncStep.ExternalProtocol.Description : currentSyncStep.LocalProtocol.Description;

                    // A null or empty description shows the placeholder text instead.
                    labelDescription.Text = (String.IsNullOrEmpty(description)) ? "[No Description]" : description;

                    labelModified.Text = (currentSyncStep.Direction == SynchronizationDirection.FromThumbDrive) ? currentSyncStep.ExternalProtocolDateTime.ToString() : currentSyncStep.LocalProtocolDateTime.ToString();

                    // The flag is unboxed only when Ask is true, so the context must then hold a
                    // bool under "DoNotAskOverwrite"; null or another type throws.
                    if (currentSyncStep.Ask && !(bool)context["DoNotAskOverwrite"])
                    {
                        skipButton.Visible = true;
                        copyButton.Visible = true;
                        // The "do not ask" choice is cleared each time a question is shown, so it
                        // applies only when ticked for the current step.
                        doNotAskRadioButton.IsChecked = false;
                        doNotAskRadioButton.Visible = true;

                        if (currentSyncStep.Direction == SynchronizationDirection.FromThumbDrive)
                        {
                            labelCopyMessage.Text = "Do you want to add this protocol from the USB drive?";
                        }
                        else
                        {
                            labelCopyMessage.Text = "Do you want to copy this protocol to the USB drive?";
                        }

                        if (currentSyncStep.WillOverwrite)
                        {
                            pictureBox1.Visible = true;
                            labelOverwriteWarning.Visible = true;
                            // The warning names the destination and the age of the copy there.
                            // ToThumbDrive names the USB key with ExternalProtocolDateTime; any
                            // other direction names the local machine with LocalProtocolDateTime.
                            labelOverwriteWarning.Text = "This will overwrite the existing protocol on the " + ((currentSyncStep.Direction == SynchronizationDirection.ToThumbDrive) ? "USB key" : "local machine") + " last modified on the " + ((currentSyncStep.Direction == SynchronizationDirection.ToThumbDrive) ? currentSyncStep.ExternalProtocolDateTime.ToString() : currentSyncStep.LocalProtocolDateTime.ToString());
                        }
                        else
                        {
                            pictureBox1.Visible = false;
                            labelOverwriteWarning.Visible = false;
                        }

                    }
                    else
                    {
                        if (currentSyncStep.Direction == SynchronizationDirection.FromThumbDrive)
                        {
                            labelCopyMessage.Text = "Adding from USB Drive...";
                        }
                        else
                        {
                            labelCopyMessage.Text = "Copying to USB Drive...";
                        }
                        skipButton.Visible = false;
                        copyButton.Visible = false;
                        pictureBox1.Visible = false;
                        doNotAskRadioButton.Visible = false;
                        labelOverwriteWarning.Visible = false;

                        // The copy runs later, when the GUI processes the command. On success the
                        // list advances; on an exception ProtocolIOError is queued and the step
                        // stays at the front.
                        context.GUI.AppendCommand(
                            new DelegateCommand("Sync protocol", () =>
                            {
                                try
                                {
                                    ExecuteStep(currentSyncStep);
                                }
                                catch (Exception)
                                {
                                    context.Executor.QueueEvent(GUIEvents.ProtocolIOError);
                                    return;
                                }
                                GotoNextStep();
                            }),
                            new TriggerEvent());
                    }
                }
            }
        }

        private void abortButton_Click(object sender, EventArgs e)
        {
            // Cancel leaves the step list untouched.
            context.Executor.QueueEvent(GUIEvents.Cancel);
        }

        private void skipButton_Click(object sender, EventArgs e)
        {
            // The checkbox is saved before advancing, so the next step's UpdateScreen sees it and
            // may copy without asking.
            context["DoNotAskOverwrite"] = doNotAskRadioButton.IsChecked;
            steps = (List<ScriptSyncStep>)context["SynchronizationSteps"];
            GotoNextStep();
        }

        private void copyButton_Click(object sender, EventArgs e)
        {
            context["DoNotAskOverwrite"] = doNotAskRadioButton.IsChecked;
            steps = (List<ScriptSyncStep>)context["SynchronizationSteps"];
            // With an empty list nothing is copied, and GotoNextStep then queues
            // AllProtocolSynchronized.
            if (steps.Count > 0)
            {
                currentSyncStep = steps[0];
                try
                {

                    ExecuteStep(currentSyncStep);
                }
                catch (Exception)
                {
                    context.Executor.QueueEvent(GUIEvents.ProtocolIOError);
                    return;
                }
            }
            GotoNextStep();
        }

        private void ExecuteStep(ScriptSyncStep step)
        {
            // Copies to the drive pass the local Protocol object; every other direction copies in
            // by the external file name.
            if (step.Direction == SynchronizationDirection.ToThumbDrive)
            {
                context.ProtocolManager.CopyProtocolOnThumbdrive(step.LocalProtocol);
            }
            else
            {
                context.ProtocolManager.CopyProtocolFromThumbdrive(step.ExternalProtocol.Filename);
            }
        }

        private void GotoNextStep()
        {
            // The guard avoids an exception from RemoveAt on an empty list. For example, a list of
            // 2 drops to 1 and queues ProtocolSynchronized, while a list of 1 drops to 0 and
            // queues AllProtocolSynchronized.
            if (steps.Count > 0)
            {
                steps.RemoveAt(0);
            }

            if (steps.Count == 0)
            {
                // The completion message is stored in the context before the final event is
                // queued.
                context["InfoMessage"] = "Protocol Synchronization complete";
                context.Executor.QueueEvent(GUIEvents.AllProtocolSynchronized);
            }
            else
            {
                context.Executor.QueueEvent(GUIEvents.ProtocolSynchronized);
            }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SynchronizationStepScreen));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.abortButton = new MobileUI.FluidButton();
            this.copyButton = new MobileUI.FluidButton();
            this.skipButton = new MobileUI.FluidButton();
            this.doNotAskRadioButton = new MobileUI.FluidRadioButton();
            this.fluidRadioButton1 = new MobileUI.FluidRadioButton();
            this.labelCopyMessage = new MobileUI.FluidLabel();
            this.labelOverwriteWarning = new MobileUI.FluidLabel();
            this.fluidLabel1 = new MobileUI.FluidLabel();
            this.fluidLabel2 = new MobileUI.FluidLabel();
            this.fluidLabel3 = new MobileUI.FluidLabel();
            this.labelName = new MobileUI.FluidLabel();
            this.labelDescription = new MobileUI.FluidLabel();
            this.labelModified = new MobileUI.FluidLabel();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(3, 185);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(48, 48);
            // 
            // abortButton
            // 
            this.abortButton.Font = new System.Drawing.Font("Arial", 22F, System.Drawing.FontStyle.Bold);
            this.abortButton.Location = new System.Drawing.Point(3, 302);
            this.abortButton.Name = "abortButton";
            this.abortButton.Size = new System.Drawing.Size(200, 100);
            this.abortButton.TabIndex = 11;
            this.abortButton.Text = "CANCEL";
            this.abortButton.Click += new System.EventHandler(this.abortButton_Click);
            // 
            // copyButton
            // 
            this.copyButton.Font = new System.Drawing.Font("Arial", 22F, System.Drawing.FontStyle.Bold);
            this.copyButton.Location = new System.Drawing.Point(437, 302);
            this.copyButton.Name = "copyButton";
            this.copyButton.Size = new System.Drawing.Size(200, 100);
            this.copyButton.TabIndex = 10;
            this.copyButton.Text = "YES";
            this.copyButton.Click += new System.EventHandler(this.copyButton_Click);
            // 
            // skipButton
            // 
            this.skipButton.Font = new System.Drawing.Font("Arial", 22F, System.Drawing.FontStyle.Bold);
            this.skipButton.Location = new System.Drawing.Point(218, 302);
            this.skipButton.Name = "skipButton";
            this.skipButton.Size = new System.Drawing.Size(200, 100);
            this.skipButton.TabIndex = 9;
            this.skipButton.Text = "SKIP";
            this.skipButton.Click += new System.EventHandler(this.skipButton_Click);
            // 
            // doNotAskRadioButton
            // 
            this.doNotAskRadioButton.BackColor = System.Drawing.Color.White;
            this.doNotAskRadioButton.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.doNotAskRadioButton.IsChecked = false;
            this.doNotAskRadioButton.Location = new System.Drawing.Point(65, 236);
            this.doNotAskRadioButton.Name = "doNotAskRadioButton";
            this.doNotAskRadioButton.Size = new System.Drawing.Size(252, 45);
            this.doNotAskRadioButton.TabIndex = 21;
            this.doNotAskRadioButton.Text = "Do not ask again";
            // 
            // fluidRadioButton1
            // 
            this.fluidRadioButton1.BackColor = System.Drawing.Color.White;
            this.fluidRadioButton1.IsChecked = false;
            this.fluidRadioButton1.Location = new System.Drawing.Point(65, 169);
            this.fluidRadioButton1.Name = "fluidRadioButton1";
            this.fluidRadioButton1.Size = new System.Drawing.Size(252, 31);
            this.fluidRadioButton1.TabIndex = 21;
            this.fluidRadioButton1.Text = "fluidRadioButton1";
            // 
            // labelCopyMessage
            // 
            this.labelCopyMessage.BackColor = System.Drawing.Color.White;
            this.labelCopyMessage.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Bold);
            this.labelCopyMessage.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelCopyMessage.Location = new System.Drawing.Point(3, 3);
            this.labelCopyMessage.Name = "labelCopyMessage";
            this.labelCopyMessage.Size = new System.Drawing.Size(634, 56);
            this.labelCopyMessage.TabIndex = 30;
            this.labelCopyMessage.Text = "Do you want to copy this protocol from the USB drive?";
            this.labelCopyMessage.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // labelOverwriteWarning
            // 
            this.labelOverwriteWarning.BackColor = System.Drawing.Color.White;
            this.labelOverwriteWarning.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold);
            this.labelOverwriteWarning.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelOverwriteWarning.Location = new System.Drawing.Point(57, 185);
            this.labelOverwriteWarning.Name = "labelOverwriteWarning";
            this.labelOverwriteWarning.Size = new System.Drawing.Size(580, 48);
            this.labelOverwriteWarning.TabIndex = 31;
            this.labelOverwriteWarning.Text = "It will overwrite the existing protocol on the local drive last modified on the";
            this.labelOverwriteWarning.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // fluidLabel1
            // 
            this.fluidLabel1.BackColor = System.Drawing.Color.White;
            this.fluidLabel1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.fluidLabel1.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel1.Location = new System.Drawing.Point(0, 62);
            this.fluidLabel1.Name = "fluidLabel1";
            this.fluidLabel1.Size = new System.Drawing.Size(121, 33);
            this.fluidLabel1.TabIndex = 32;
            this.fluidLabel1.Text = "Protocol Name:";
            this.fluidLabel1.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // fluidLabel2
            // 
            this.fluidLabel2.BackColor = System.Drawing.Color.White;
            this.fluidLabel2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.fluidLabel2.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel2.Location = new System.Drawing.Point(0, 101);
            this.fluidLabel2.Name = "fluidLabel2";
            this.fluidLabel2.Size = new System.Drawing.Size(121, 33);
            this.fluidLabel2.TabIndex = 33;
            this.fluidLabel2.Text = "Description:";
            this.fluidLabel2.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // fluidLabel3
            // 
            this.fluidLabel3.BackColor = System.Drawing.Color.White;
            this.fluidLabel3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.fluidLabel3.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel3.Location = new System.Drawing.Point(0, 140);
            this.fluidLabel3.Name = "fluidLabel3";
            this.fluidLabel3.Size = new System.Drawing.Size(121, 33);
            this.fluidLabel3.TabIndex = 34;
            this.fluidLabel3.Text = "Last Modified:";
            this.fluidLabel3.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // labelName
            // 
            this.labelName.BackColor = System.Drawing.Color.White;
            this.labelName.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.labelName.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelName.Location = new System.Drawing.Point(131, 62);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(506, 33);
            this.labelName.TabIndex = 35;
            this.labelName.Text = "name";
            this.labelName.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // labelDescription
            // 
            this.labelDescription.BackColor = System.Drawing.Color.White;
            this.labelDescription.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.labelDescription.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelDescription.Location = new System.Drawing.Point(131, 101);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(506, 33);
            this.labelDescription.TabIndex = 36;
            this.labelDescription.Text = "description";
            this.labelDescription.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // labelModified
            // 
            this.labelModified.BackColor = System.Drawing.Color.White;
            this.labelModified.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.labelModified.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelModified.Location = new System.Drawing.Point(131, 140);
            this.labelModified.Name = "labelModified";
            this.labelModified.Size = new System.Drawing.Size(510, 33);
            this.labelModified.TabIndex = 37;
            this.labelModified.Text = "date";
            this.labelModified.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // SynchronizationStepScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.labelModified);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.fluidLabel3);
            this.Controls.Add(this.fluidLabel2);
            this.Controls.Add(this.fluidLabel1);
            this.Controls.Add(this.labelOverwriteWarning);
            this.Controls.Add(this.labelCopyMessage);
            this.Controls.Add(this.doNotAskRadioButton);
            this.Controls.Add(this.abortButton);
            this.Controls.Add(this.copyButton);
            this.Controls.Add(this.skipButton);
            this.Controls.Add(this.pictureBox1);
            this.Name = "SynchronizationStepScreen";
            this.Size = new System.Drawing.Size(640, 405);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
