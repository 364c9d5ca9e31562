/*
 * Shows the protocol held in the shared edit context (its name, holding temperature, tags and
 * sub-tags) and turns each button press into a GUI event queued on the context's executor.
 * UpdateScreen fills the labels only when the screen is being switched to, so changes made while
 * it stays visible are not redrawn until the next switch. The click handlers edit nothing
 * themselves; each queues one event, and two of them first write into the context for whatever
 * handles that event. InitializeComponent, called from the constructor, builds and places the
 * controls and wires the click handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;

namespace GardeMex
{
    public class EditProtocolNameScreen : HalfScreenControl
    {
        private System.ComponentModel.IContainer components;
        private MobileUI.FluidButton deleteProtocolButton;
        private MobileUI.FluidButton backButton;
        private MobileUI.FluidButton nameButton;
        private MobileUI.FluidLabel fluidLabel3;
        private MobileUI.FluidLabel labelName;
        private MobileUI.FluidButton editButton;
        private MobileUI.FluidButton SaveAsBtn;
        private MobileUI.FluidLabel fluidLabel1;
        private MobileUI.FluidLabel tagsLabel;
        private MobileUI.FluidButton editTagButton;
        private MobileUI.FluidLabel fluidLabel4;
        private MobileUI.FluidLabel holdingTemperatureLabel;
        private MobileUI.FluidSingleKey setHoldingTempSingleKey;
        private MobileUI.FluidSingleKey clearHoldingTempSingleKey;
        private MobileUI.FluidLabel fluidLabel2;
        private MobileUI.FluidLabel categoriesLabel;

        public EditProtocolNameScreen()
        {
            //
            // Required for Windows Form Designer support
            //
            this.InitializeComponent();
        }

        public override void UpdateScreen(bool isSwitching)
        {
            base.UpdateScreen(isSwitching);
            // Labels are refreshed only on entry; ordinary updates while the screen stays shown
            // leave them as they are.
            if (isSwitching)
            {
                Protocol prot = context.EditProtocolContext.Protocol;

                labelName.Text = prot.Name;

                if (!prot.HoldingTemperature.HasValue)
                {
                    this.holdingTemperatureLabel.Text = "[none]";
                }
                else
                {
                    // One decimal at most, trailing zero dropped: 5.0 gives "5°C", 4.26 gives
                    // "4.3°C".
                    this.holdingTemperatureLabel.Text = 
                        string.Format("{0:0.#}°C", prot.HoldingTemperature.Value);
                }

                StringBuilder str = new StringBuilder();

                // The flag keeps a separator from leading the text, so ["A", "B"] becomes "A, B"
                // rather than ", A, B".
                bool first = true;
                foreach (string cat in prot.Tags)
                {
                    if (!first)
                    {
                        str.Append(", ");
                    }
                    first = false;
                    str.Append(cat);
                }

                // An empty list would leave an empty string, so "[none]" is shown instead.
                if (prot.Tags.Count > 0)
                {
                    this.categoriesLabel.Text = str.ToString();
                }
                else
                {
                    this.categoriesLabel.Text = "[none]";
                }

                // Empties the builder so the sub-tag text does not start with the tags already
                // written.
                str.Remove(0, str.Length);

                first = true;
                foreach (string tag in prot.SubTags)
                {
                    if (!first)
                    {
                        str.Append(", ");
                    }
                    first = false;
                    str.Append(tag);
                }

                if (prot.SubTags.Count > 0)
                {
                    this.tagsLabel.Text = str.ToString();
                }
                else
                {
                    this.tagsLabel.Text = "[none]";
                }
            }
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            this.context.Executor.QueueEvent(GUIEvents.Cancel);
        }

        private void nameButton_Click(object sender, EventArgs e)
        {
            this.context.Executor.QueueEvent(GUIEvents.EditProtocolName);
        }

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Owned components are released only on an explicit dispose; the base class is always
            // called afterward.
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        private void deleteProtocolButton_Click(object sender, EventArgs e)
        {
            this.context.Executor.QueueEvent(GUIEvents.DeleteProtocol);
        }

        private void SaveAsBtn_Click(object sender, EventArgs e)
        {
            this.context.Executor.QueueEvent(GUIEvents.SaveProtocolAs);
        }

        private void editButton_Click(object sender, EventArgs e)
        {
            // The action is stored before the event is queued so the handler of EditProtocol reads
            // the value meant for this button.
            this.context.EditProtocolContext.Action = EditProtocolContext.EditAction.Protocol;
            this.context.Executor.QueueEvent(GUIEvents.EditProtocol);
        }

        private void setHoldingTempSingleKey_Click(object sender, EventArgs e)
        {
            this.context.Executor.QueueEvent(GUIEvents.EditProtocolSetHoldingTemperature);
        }

        private void clearHoldingTempSingleKey_Click(object sender, EventArgs e)
        {
            this.context.Executor.QueueEvent(GUIEvents.EditProtocolClearHoldingTemperature);
        }

        private void editTagButton_Click(object sender, EventArgs e)
        {
            // sets up tags to be consumed by tagedit panel
      
            this.context["EditProtocolTags"] = 
                new List<string>(this.context.EditProtocolContext.Protocol.Tags);
            // Both entries are new lists, so edits made through these context keys do not change
            // the protocol's own Tags and SubTags collections.
            this.context["EditProtocolSubTags"] = 
                new List<string>(this.context.EditProtocolContext.Protocol.SubTags);
            
            // Queued only after both context entries exist, so the tag editing step finds them.
            this.context.Executor.QueueEvent(GUIEvents.EditProtocolTags);
        }
        
        /// <summary>
        /// SuspendLayout and ResumeLayout(false) bracket the setup so the positions and sizes set
        /// below are applied without intermediate layout passes.
        /// </summary>
        private void InitializeComponent() {
            this.deleteProtocolButton = new MobileUI.FluidButton();
            this.backButton = new MobileUI.FluidButton();
            this.nameButton = new MobileUI.FluidButton();
            this.fluidLabel3 = new MobileUI.FluidLabel();
            this.labelName = new MobileUI.FluidLabel();
            this.editButton = new MobileUI.FluidButton();
            this.SaveAsBtn = new MobileUI.FluidButton();
            this.fluidLabel1 = new MobileUI.FluidLabel();
            this.tagsLabel = new MobileUI.FluidLabel();
            this.editTagButton = new MobileUI.FluidButton();
            this.fluidLabel4 = new MobileUI.FluidLabel();
            this.holdingTemperatureLabel = new MobileUI.FluidLabel();
            this.setHoldingTempSingleKey = new MobileUI.FluidSingleKey();
            this.clearHoldingTempSingleKey = new MobileUI.FluidSingleKey();
            this.fluidLabel2 = new MobileUI.FluidLabel();
            this.categoriesLabel = new MobileUI.FluidLabel();
            this.SuspendLayout();
            // 
            // deleteProtocolButton
            // 
            this.deleteProtocolButton.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.deleteProtocolButton.Location = new System.Drawing.Point(492, 303);
            this.deleteProtocolButton.Name = "deleteProtocolButton";
            this.deleteProtocolButton.Size = new System.Drawing.Size(148, 100);
            this.deleteProtocolButton.TabIndex = 6;
            this.deleteProtocolButton.Text = "DELETE";
            this.deleteProtocolButton.Click += new System.EventHandler(this.deleteProtocolButton_Click);
            // 
            // backButton
            // 
            this.backButton.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.backButton.Location = new System.Drawing.Point(4, 303);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(145, 100);
            this.backButton.TabIndex = 7;
            this.backButton.Text = "BACK";
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // nameButton
            // 
            this.nameButton.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.nameButton.Location = new System.Drawing.Point(462, 0);
            this.nameButton.Name = "nameButton";
            this.nameButton.Size = new System.Drawing.Size(178, 88);
            this.nameButton.TabIndex = 4;
            this.nameButton.Text = "Change name";
            this.nameButton.Click += new System.EventHandler(this.nameButton_Click);
            // 
            // fluidLabel3
            // 
            this.fluidLabel3.BackColor = System.Drawing.Color.White;
            this.fluidLabel3.BackgroundImage = null;
            this.fluidLabel3.DisabledBackgroundImage = null;
            this.fluidLabel3.FitBackgroundImage = false;
            this.fluidLabel3.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.fluidLabel3.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel3.IsError = false;
            this.fluidLabel3.Location = new System.Drawing.Point(3, 8);
            this.fluidLabel3.Name = "fluidLabel3";
            this.fluidLabel3.PressedBackgroundImage = null;
            this.fluidLabel3.Size = new System.Drawing.Size(80, 31);
            this.fluidLabel3.TabIndex = 14;
            this.fluidLabel3.Text = "Name:";
            this.fluidLabel3.UseForeColor = false;
            this.fluidLabel3.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // labelName
            // 
            this.labelName.BackColor = System.Drawing.Color.White;
            this.labelName.BackgroundImage = null;
            this.labelName.DisabledBackgroundImage = null;
            this.labelName.FitBackgroundImage = false;
            this.labelName.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Regular);
            this.labelName.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelName.IsError = false;
            this.labelName.Location = new System.Drawing.Point(89, 7);
            this.labelName.Name = "labelName";
            this.labelName.PressedBackgroundImage = null;
            this.labelName.Size = new System.Drawing.Size(357, 55);
            this.labelName.TabIndex = 14;
            this.labelName.Text = "[none]";
            this.labelName.UseForeColor = false;
            this.labelName.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // editButton
            // 
            this.editButton.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.editButton.Location = new System.Drawing.Point(311, 303);
            this.editButton.Name = "editButton";
            this.editButton.Size = new System.Drawing.Size(175, 100);
            this.editButton.TabIndex = 15;
            this.editButton.Text = "EDIT";
            this.editButton.Click += new System.EventHandler(this.editButton_Click);
            // 
            // SaveAsBtn
            // 
            this.SaveAsBtn.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.SaveAsBtn.Location = new System.Drawing.Point(155, 303);
            this.SaveAsBtn.Name = "SaveAsBtn";
            this.SaveAsBtn.Size = new System.Drawing.Size(150, 100);
            this.SaveAsBtn.TabIndex = 16;
            this.SaveAsBtn.Text = "Copy as";
            this.SaveAsBtn.Click += new System.EventHandler(this.SaveAsBtn_Click);
            // 
            // fluidLabel1
            // 
            this.fluidLabel1.BackColor = System.Drawing.Color.White;
            this.fluidLabel1.BackgroundImage = null;
            this.fluidLabel1.DisabledBackgroundImage = null;
            this.fluidLabel1.FitBackgroundImage = false;
            this.fluidLabel1.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.fluidLabel1.HorizontalAlignment = System.Drawing.StringAlignment.Far;
            this.fluidLabel1.IsError = false;
            this.fluidLabel1.Location = new System.Drawing.Point(4, 157);
            this.fluidLabel1.Name = "fluidLabel1";
            this.fluidLabel1.PressedBackgroundImage = null;
            this.fluidLabel1.Size = new System.Drawing.Size(117, 28);
            this.fluidLabel1.TabIndex = 14;
            this.fluidLabel1.Text = "Tags:";
            this.fluidLabel1.UseForeColor = false;
            this.fluidLabel1.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // tagsLabel
            // 
            this.tagsLabel.BackColor = System.Drawing.Color.White;
            this.tagsLabel.BackgroundImage = null;
            this.tagsLabel.DisabledBackgroundImage = null;
            this.tagsLabel.FitBackgroundImage = false;
            this.tagsLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular);
            this.tagsLabel.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.tagsLabel.IsError = false;
            this.tagsLabel.Location = new System.Drawing.Point(127, 160);
            this.tagsLabel.Name = "tagsLabel";
            this.tagsLabel.PressedBackgroundImage = null;
            this.tagsLabel.Size = new System.Drawing.Size(320, 64);
            this.tagsLabel.TabIndex = 14;
            this.tagsLabel.Text = "[none]";
            this.tagsLabel.UseForeColor = false;
            this.tagsLabel.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // editTagButton
            // 
            this.editTagButton.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.editTagButton.Location = new System.Drawing.Point(462, 92);
            this.editTagButton.Name = "editTagButton";
            this.editTagButton.Size = new System.Drawing.Size(175, 88);
            this.editTagButton.TabIndex = 15;
            this.editTagButton.Text = "Edit...";
            this.editTagButton.Click += new System.EventHandler(this.editTagButton_Click);
            // 
            // fluidLabel4
            // 
            this.fluidLabel4.BackColor = System.Drawing.Color.White;
            this.fluidLabel4.BackgroundImage = null;
            this.fluidLabel4.DisabledBackgroundImage = null;
            this.fluidLabel4.FitBackgroundImage = false;
            this.fluidLabel4.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.fluidLabel4.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel4.IsError = false;
            this.fluidLabel4.Location = new System.Drawing.Point(4, 243);
            this.fluidLabel4.Name = "fluidLabel4";
            this.fluidLabel4.PressedBackgroundImage = null;
            this.fluidLabel4.Size = new System.Drawing.Size(301, 31);
            this.fluidLabel4.TabIndex = 14;
            this.fluidLabel4.Text = "Holding temperature (24 hours):";
            this.fluidLabel4.UseForeColor = false;
            this.fluidLabel4.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // holdingTemperatureLabel
            // 
            this.holdingTemperatureLabel.BackColor = System.Drawing.Color.White;
            this.holdingTemperatureLabel.BackgroundImage = null;
            this.holdingTemperatureLabel.DisabledBackgroundImage = null;
            this.holdingTemperatureLabel.FitBackgroundImage = false;
            this.holdingTemperatureLabel.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Regular);
            this.holdingTemperatureLabel.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.holdingTemperatureLabel.IsError = false;
            this.holdingTemperatureLabel.Location = new System.Drawing.Point(309, 243);
            this.holdingTemperatureLabel.Name = "holdingTemperatureLabel";
            this.holdingTemperatureLabel.PressedBackgroundImage = null;
            this.holdingTemperatureLabel.Size = new System.Drawing.Size(117, 31);
            this.holdingTemperatureLabel.TabIndex = 14;
            this.holdingTemperatureLabel.Text = "[none]";
            this.holdingTemperatureLabel.UseForeColor = false;
            this.holdingTemperatureLabel.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // setHoldingTempSingleKey
            // 
            this.setHoldingTempSingleKey.Location = new System.Drawing.Point(428, 237);
            this.setHoldingTempSingleKey.Name = "setHoldingTempSingleKey";
            this.setHoldingTempSingleKey.Size = new System.Drawing.Size(80, 45);
            this.setHoldingTempSingleKey.TabIndex = 17;
            this.setHoldingTempSingleKey.Text = "set";
            this.setHoldingTempSingleKey.Click += new System.EventHandler(this.setHoldingTempSingleKey_Click);
            // 
            // clearHoldingTempSingleKey
            // 
            this.clearHoldingTempSingleKey.Location = new System.Drawing.Point(542, 237);
            this.clearHoldingTempSingleKey.Name = "clearHoldingTempSingleKey";
            this.clearHoldingTempSingleKey.Size = new System.Drawing.Size(80, 45);
            this.clearHoldingTempSingleKey.TabIndex = 17;
            this.clearHoldingTempSingleKey.Text = "clear";
            this.clearHoldingTempSingleKey.Click += new System.EventHandler(this.clearHoldingTempSingleKey_Click);
            // 
            // fluidLabel2
            // 
            this.fluidLabel2.BackColor = System.Drawing.Color.White;
            this.fluidLabel2.BackgroundImage = null;
            this.fluidLabel2.DisabledBackgroundImage = null;
            this.fluidLabel2.FitBackgroundImage = false;
            this.fluidLabel2.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.fluidLabel2.HorizontalAlignment = System.Drawing.StringAlignment.Far;
            this.fluidLabel2.IsError = false;
            this.fluidLabel2.Location = new System.Drawing.Point(4, 87);
            this.fluidLabel2.Name = "fluidLabel2";
            this.fluidLabel2.PressedBackgroundImage = null;
            this.fluidLabel2.Size = new System.Drawing.Size(117, 28);
            this.fluidLabel2.TabIndex = 14;
            this.fluidLabel2.Text = "Categories:";
            this.fluidLabel2.UseForeColor = false;
            this.fluidLabel2.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // categoriesLabel
            // 
            this.categoriesLabel.BackColor = System.Drawing.Color.White;
            this.categoriesLabel.BackgroundImage = null;
            this.categoriesLabel.DisabledBackgroundImage = null;
            this.categoriesLabel.FitBackgroundImage = false;
            this.categoriesLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular);
            this.categoriesLabel.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.categoriesLabel.IsError = false;
            this.categoriesLabel.Location = new System.Drawing.Point(127, 90);
            this.categoriesLabel.Name = "categoriesLabel";
            this.categoriesLabel.PressedBackgroundImage = null;
            this.categoriesLabel.Size = new System.Drawing.Size(320, 64);
            this.categoriesLabel.TabIndex = 14;
            this.categoriesLabel.Text = "[none]";
            this.categoriesLabel.UseForeColor = false;
            this.categoriesLabel.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // EditProtocolNameScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.clearHoldingTempSingleKey);
            this.Controls.Add(this.setHoldingTempSingleKey);
            this.Controls.Add(this.SaveAsBtn);
            this.Controls.Add(this.editTagButton);
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.categoriesLabel);
            this.Controls.Add(this.tagsLabel);
            this.Controls.Add(this.holdingTemperatureLabel);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.fluidLabel4);
            this.Controls.Add(this.fluidLabel2);
            this.Controls.Add(this.fluidLabel1);
            this.Controls.Add(this.fluidLabel3);
            this.Controls.Add(this.deleteProtocolButton);
            this.Controls.Add(this.backButton);
            this.Controls.Add(this.nameButton);
            this.Name = "EditProtocolNameScreen";
            this.ResumeLayout(false);

    }
    }
}
