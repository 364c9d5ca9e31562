/*
 * Shows one button per CellularProviders value. A tap stores the chosen carrier in
 * context["EditCellularProvider"] and queues Acknowledge, while BACK queues Cancel without storing
 * anything. The buttons are built from the enum at construction, so a new enum value gets its own
 * button here with no other change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MobileUI;

namespace GardeMex
{
    /// <summary>
    /// Asks for the carrier of the phone number just typed (still in context["EditText"], which
    /// this screen leaves alone); the state machine builds the SMS address from both.
    /// </summary>
    public class ChooseCellularProviderScreen : HalfScreenControl
    {
        private System.ComponentModel.IContainer components = null;
        private FluidLabel infoLabel;
        private FluidButton backButton;

        public ChooseCellularProviderScreen()
        {
            InitializeComponent();
        }

        public override void UpdateScreen()
        {
            infoLabel.Text = "Select the cellular provider of " + context["EditText"];
        }

        private void providerButton_Click(object sender, EventArgs e)
        {
            // The cast holds because InitializeComponent put each button's enum value in its Tag.
            context["EditCellularProvider"] = (CellularProviders)((Control)sender).Tag;
            context.Executor.QueueEvent(GUIEvents.Acknowledge);
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            context.Executor.QueueEvent(GUIEvents.Cancel);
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
        /// Provider buttons sit three per row, 212 pixels apart and 98 down: the fourth value, i =
        /// 3, lands at (3, 148).
        /// </summary>
        private void InitializeComponent()
        {
            this.infoLabel = new FluidLabel();
            this.backButton = new FluidButton();
            this.SuspendLayout();
            // 
            // infoLabel
            // 
            this.infoLabel.BackColor = Color.White;
            this.infoLabel.Font = new Font("Arial", 12F, FontStyle.Bold);
            this.infoLabel.Location = new Point(3, 3);
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Size = new Size(634, 40);
            // One button per provider, three per row.
            int i = 0;
            foreach (CellularProviders provider in Enum.GetValues(typeof(CellularProviders)))
            {
                FluidButton button = new FluidButton();
                button.Font = new Font("Arial", 16F, FontStyle.Bold);
                button.Location = new Point(3 + (i % 3) * 212, 50 + (i / 3) * 98);
                button.Size = new Size(206, 92);
                button.Text = provider.ToString();
                button.Tag = provider;
                button.Click += new EventHandler(this.providerButton_Click);
                this.Controls.Add(button);
                i++;
            }
            // 
            // backButton
            // 
            this.backButton.Font = new Font("Arial", 22F, FontStyle.Bold);
            this.backButton.Location = new Point(3, 302);
            this.backButton.Name = "backButton";
            this.backButton.Size = new Size(200, 100);
            this.backButton.Text = "BACK";
            this.backButton.Click += new EventHandler(this.backButton_Click);
            // 
            // ChooseCellularProviderScreen
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.infoLabel);
            this.Controls.Add(this.backButton);
            this.Name = "ChooseCellularProviderScreen";
            this.ResumeLayout(false);
        }
    }
}
