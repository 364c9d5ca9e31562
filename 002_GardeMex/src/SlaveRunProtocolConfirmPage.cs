/*
 * Confirmation page that shows a summary of the selected protocol before it is run. ShowScreen
 * loads context.CurrentProtocol with the configured ramp rates, or clears the viewer when there is
 * none, so no summary from an earlier visit is left on screen. RUN queues ParseProtocol and then
 * Acknowledge; BACK queues only Cancel.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using MobileUI;
using ZaltaDex;

namespace GardeMex
{
    public class SlaveRunProtocolConfirmPage : MasterModePage
	{
        private IContainer components;
        private FluidButton okButton;
        private FluidButton cancelButton;
        private FluidLabel stsLabel;
        private ProtocolSummaryViewer protocolSummaryViewer;

		public SlaveRunProtocolConfirmPage()
		{
			InitializeComponent();
		}

		public override void ShowScreen()
		{
			base.ShowScreen();

            if (context.CurrentProtocol != null)
            {
                protocolSummaryViewer.LoadProtocol(context.CurrentProtocol, context.RampRatesConfiguration.Rates);
            }
            else
            {
                protocolSummaryViewer.ClearProtocol();
            }
		}

        /// <summary>
        /// ParseProtocol is queued before Acknowledge, so the executor receives it first.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            context.Executor.QueueEvent(GUIEvents.ParseProtocol);
            context.Executor.QueueEvent(MasterGUIEvents.Acknowledge);
        }

		private void cancelButton_Click(object sender, EventArgs e)
		{
            context.Executor.QueueEvent(MasterGUIEvents.Cancel);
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
            this.okButton = new FluidButton();
            this.cancelButton = new FluidButton();
            this.stsLabel = new FluidLabel();
            this.protocolSummaryViewer = new ProtocolSummaryViewer();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Font = new Font("Arial", 22F, FontStyle.Bold);
            this.okButton.Location = new Point(505, 240);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(135, 85);
            this.okButton.TabIndex = 34;
            this.okButton.Text = "RUN";
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Font = new Font("Arial", 22F, FontStyle.Bold);
            this.cancelButton.Location = new Point(0, 240);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(174, 85);
            this.cancelButton.TabIndex = 34;
            this.cancelButton.Text = "<< BACK";
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // stsLabel
            // 
            this.stsLabel.BackColor = Color.White;
            this.stsLabel.FitBackgroundImage = false;
            this.stsLabel.Font = new Font("Arial", 10F, FontStyle.Bold);
            this.stsLabel.HorizontalAlignment = StringAlignment.Center;
            this.stsLabel.IsError = false;
            this.stsLabel.Location = new Point(174, 244);
            this.stsLabel.Name = "stsLabel";
            this.stsLabel.Size = new Size(325, 19);
            this.stsLabel.TabIndex = 36;
            this.stsLabel.UseForeColor = false;
            this.stsLabel.VerticalAlignment = StringAlignment.Center;
            // 
            // protocolSummaryViewer
            // 
            this.protocolSummaryViewer.Location = new Point(4, 0);
            this.protocolSummaryViewer.Name = "protocolSummaryViewer";
            this.protocolSummaryViewer.Size = new Size(633, 238);
            this.protocolSummaryViewer.TabIndex = 37;
            // 
            // SlaveRunProtocolConfirmPage
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.White;
            this.Controls.Add(this.protocolSummaryViewer);
            this.Controls.Add(this.stsLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Name = "SlaveRunProtocolConfirmPage";
            this.Size = new Size(640, 325);
            this.ResumeLayout(false);
        }
	}
}
