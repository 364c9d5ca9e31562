/*
 * A user control that serves as a screen shown over the root form. Initialize stores the shared
 * context, and ShowScreen and HideScreen then add it to or remove it from the root form's
 * controls. Subclasses override UpdateScreen to refresh their content.
 */
using StateMachine;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MobileUI;
using Logger;

namespace GardeMex
{
    public class OverlayHalfScreenControl : System.Windows.Forms.UserControl, IScreen
    {
        /// <summary>
        /// Set only by Initialize, and read by ShowScreen and HideScreen, so Initialize must run
        /// before either.
        /// </summary>
        protected AppContext context;

        public virtual void Initialize(AppContext context)
        {
            this.context = context;
        }

        public virtual void ShowScreen()
        {
            if (!context.RootForm.Controls.Contains(this))
            {
                context.RootForm.Controls.Add(this);
                // Index 0 puts the control at the front, so it draws over the root form's other
                // controls.
                context.RootForm.Controls.SetChildIndex(this, 0);

                // The bounds are set again on every add: starting at y 75 with height 405, it ends
                // at 480.
                this.Location = new System.Drawing.Point(0, 75);
                this.Size = new System.Drawing.Size(640, 405);
            }
        }

        public virtual void HideScreen()
        {
            if (context.RootForm.Controls.Contains(this))
            {
                context.RootForm.Controls.Remove(this);
            }
        }

        public virtual void UpdateScreen(bool isSwitching)
        {
            // isSwitching is ignored here, and only overrides of this overload can act on it.
            UpdateScreen();
        }

        public virtual void UpdateScreen()
        {
        }

        public virtual void DisableActionButtons()
        {
            // Only direct children are checked, so buttons nested inside panels stay as they are.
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
    }
}
