/*
 * Shows a master-mode confirmation page whose heading and description come from the shared context
 * keys SlavesConfirmInfo and SlavesConfirmDescription, and turns its two buttons into
 * MasterGUIEvents.Acknowledge or MasterGUIEvents.Cancel on the executor's queue.
 */
using System;
using System.Windows.Forms;
using StateMachine;
using MobileUI;

namespace GardeMex
{
    public partial class GenericConfirmSlavesPage : MasterModePage
    {
        public GenericConfirmSlavesPage()
        {
            InitializeComponent();
        }

        public override void ShowScreen()
        {
            base.ShowScreen();
            // Each null key falls back to a default here and below, so text left from an earlier
            // showing is always replaced.
            if (context["SlavesConfirmInfo"] != null)
                labelInfo.Text = (string)context["SlavesConfirmInfo"];
            else
                labelInfo.Text = "Confirm";

            if (context["SlavesConfirmDescription"] != null)
                labelDescription.Text = (string)context["SlavesConfirmDescription"];
            else
                labelDescription.Text = "";
        }

        private void okButton_Click_1(object sender, EventArgs e)
        {
            context.Executor.QueueEvent(MasterGUIEvents.Acknowledge);
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            context.Executor.QueueEvent(MasterGUIEvents.Cancel);
        }
    }
 }
