/*
 * Base class for screens. Initialize stores the AppContext and must run before ShowScreen or
 * HideScreen, since both use it. By default a screen shows and hides by being added to and removed
 * from the context's RootPanel; subclasses override these to place themselves on the root form
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MobileUI;

namespace GardeMex
{
    public class ScreenControl : UserControl, IScreen
    {
        protected AppContext context;

        private System.ComponentModel.IContainer components;

        public ScreenControl()
        {
            this.InitializeComponent();
        }

        public virtual void Initialize(AppContext context)
        {
            this.context = context;
        }

        public virtual void ShowScreen()
        {
            context.RootPanel.Controls.Add(this);
        }

        public virtual void HideScreen()
        {
            context.RootPanel.Controls.Remove(this);
        }
        /// <summary>
        /// The flag is ignored here, so a subclass that overrides only the parameterless overload
        /// handles both calls.
        /// </summary>
        public virtual void UpdateScreen(bool isSwitching)
        {
            this.UpdateScreen();
        }

        public virtual void UpdateScreen()
        {
        }
        /// <summary>
        /// Only direct children are checked: FluidButtons inside a panel or another nested control
        /// keep their state.
        /// </summary>
        public virtual void DisableActionButtons()
        {
            foreach (Control control in this.Controls)
            {
                if (control is FluidButton)
                {
                    control.Enabled = false;
                }
            }
        }

        public virtual void EnableActionButtons()
        {
            foreach (Control control in this.Controls)
            {
                if (control is FluidButton)
                {
                    control.Enabled = true;
                }
            }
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
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        }
    }
}
