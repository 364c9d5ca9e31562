/*
 * Screen that fills the root form below a 75-pixel top band. Showing adds it to the root form at
 * (0, 75) with size 640x405 and moves it to the front, or just behind one control when an overlay
 * is showing, and hiding removes it. Show, hide and update are virtual for derived screens, and
 * the button helpers switch all of its direct FluidButton children together.
 */
using System;
using System.Windows.Forms;
using MobileUI;
using System.Drawing;

namespace GardeMex
{
	public class HalfScreenControl : UserControl, IScreen
	{
		protected AppContext context;

		private System.ComponentModel.IContainer components;
		
		public HalfScreenControl()
		{						
			InitializeComponent();
		}

		public virtual void Initialize(AppContext context)
		{
            // Must run before ShowScreen or HideScreen, both of which use context.RootForm.
            this.context = context;
		}
								
		public virtual void ShowScreen()
		{			
			context.RootForm.Controls.Add(this);
            this.Location = new Point(0, 75);
            this.Size = new Size(640, 405);
			// Index 0 is the front of the z-order. With an overlay showing, the screen takes index
			// 1 so one control stays in front of it, and Math.Min keeps the index at 0 when this
			// is the only control.
			if (!context.RootForm.IsOverlayShowing) {
				context.RootForm.Controls.SetChildIndex(this, 0);
			} else {
                context.RootForm.Controls.SetChildIndex(this, Math.Min(1, context.RootForm.Controls.Count-1));
            }
		}
				
		public virtual void HideScreen() 
		{		
			context.RootForm.Controls.Remove(this);
		}

        public virtual void UpdateScreen(bool isSwitching)
        {
            UpdateScreen();
        }

        public virtual void UpdateScreen()
        {
        }

        public virtual void DisableActionButtons()
        {
            // Only direct children of type FluidButton are changed; buttons inside nested
            // containers are not visited.
            foreach (Control c in this.Controls)
            {
                if (c is FluidButton)
                {
                    c.Enabled = false;
                }
            }
        }

        public virtual void EnableActionButtons()
        {
            foreach (Control c in this.Controls)
            {
                if (c is FluidButton)
                {
                    c.Enabled = true;
                }
            }
        }

        protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // HalfScreenControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "HalfScreenControl";
            this.Size = new System.Drawing.Size(640, 405);
            this.ResumeLayout(false);
		}
	}
}
