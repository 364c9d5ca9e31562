/*
 * Asks the user to place a chip, then either cancels or starts a load. ShowScreen sets the button
 * texts and the prompt each time it runs, replacing the placeholders from InitializeComponent.
 * Back appends a Cancel event to the GUI. Continue sends a UDP "QueueEvent" request carrying
 * TCEvents.Load with target "*", then queues Load and SlavesLoad on the local executor.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


using MobileUI;
using ZaltaDex;

namespace GardeMex
{
    public class SlaveLoadUnloadScreen : MasterModePage
    {
        private IContainer components;
        private FluidButton firstButton;
        private FluidButton secondButton;
        private FluidLabel labelInfo;

        public SlaveLoadUnloadScreen()
        {
            InitializeComponent();
        }

        public override void ShowScreen()
        {
            base.ShowScreen();
            firstButton.Text = "<<BACK";
            secondButton.Text = "CONTINUE";
            labelInfo.Text = "Please place in chip to continue.";
        }

        /// <summary>
        /// Cancel goes through context.GUI.AppendEvent, not the executor queue that the continue
        /// button uses.
        /// </summary>
        private void firstButton_Click(object sender, EventArgs e)
        {
            context.GUI.AppendEvent(MasterGUIEvents.Cancel);
        }

        private void secondButton_Click(object sender, EventArgs e)
        {
            UDPExecuteMessage msg = new UDPExecuteMessage(context.SoftwareConfiguration.SerialNumber, "*", "QueueEvent", TCEvents.Load);
            context.SendUDPRequestMessage(msg);
            context.SendUDPRequestMessage(msg);

            context.Executor.QueueEvent(TCEvents.Load);
            context.Executor.QueueEvent(MasterGUIEvents.SlavesLoad);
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
            this.firstButton = new FluidButton();
            this.secondButton = new FluidButton();
            this.labelInfo = new FluidLabel();
            this.SuspendLayout();
            // 
            // firstButton
            // 
            this.firstButton.BackColor = Color.White;
            this.firstButton.Font = new Font("Arial", 22F, FontStyle.Bold);
            this.firstButton.Location = new Point(17, 200);
            this.firstButton.Name = "firstButton";
            this.firstButton.Size = new Size(207, 90);
            this.firstButton.TabIndex = 0;
            this.firstButton.Text = "Button1";
            this.firstButton.Click += new EventHandler(this.firstButton_Click);
            // 
            // secondButton
            // 
            this.secondButton.BackColor = Color.White;
            this.secondButton.Font = new Font("Arial", 28F, FontStyle.Bold);
            this.secondButton.Location = new Point(339, 200);
            this.secondButton.Name = "secondButton";
            this.secondButton.Size = new Size(282, 90);
            this.secondButton.TabIndex = 1;
            this.secondButton.Text = "Button2";
            this.secondButton.Click += new EventHandler(this.secondButton_Click);
            // 
            // labelInfo
            // 
            this.labelInfo.BackColor = Color.White;
            this.labelInfo.Font = new Font("Arial", 14F, FontStyle.Bold);
            this.labelInfo.ForeColor = Color.Black;
            this.labelInfo.Location = new Point(0, 0);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new Size(640, 125);
            this.labelInfo.TabIndex = 1;
            // 
            // SlaveLoadUnloadScreen
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.White;
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.secondButton);
            this.Controls.Add(this.firstButton);
            this.Name = "SlaveLoadUnloadScreen";
            this.Size = new Size(640, 325);
            this.ResumeLayout(false);
        }
    }
}
