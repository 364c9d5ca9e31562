using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GardeMex
{
    /// <summary>
    /// This control wil be places so it covers the complete screen
    /// </summary>
    public class FullScreenControl : ScreenControl
    {
        public override void ShowScreen()
        {
            // Child index 0 is the front of the z-order. With an overlay showing, index 1 puts
            // this just behind it, and Math.Min keeps the index valid when this is the only
            // control.
            context.RootForm.Controls.Add(this);

            // Make sure this is the first layer in the screen, unless an overlay is showing
            if (!context.RootForm.IsOverlayShowing)
            {
                context.RootForm.Controls.SetChildIndex(this, 0);
            }
            else
            {
                // I can't be over the overlay
                context.RootForm.Controls.SetChildIndex(this, Math.Min(1, context.RootForm.Controls.Count - 1));
            }
        }

        public override void HideScreen()
        {
            context.RootForm.Controls.Remove(this);
        }
    }
}
