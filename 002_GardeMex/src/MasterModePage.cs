/*
 * Base user control for screens shown on the root form's master-mode overlay. Initialize must run
 * first, because showing and hiding reach the overlay through the stored context. ShowScreen adds
 * the control to the overlay at its top-left corner, and HideScreen removes it. Subclasses
 * override UpdateScreen; the bool overload forwards to the parameterless one, which does nothing
 * here.
 */
namespace GardeMex
{
    public class MasterModePage : System.Windows.Forms.UserControl, IScreen
    {
        protected AppContext context;

        public virtual void Initialize(AppContext context)
        {
            this.context = context;   
        }

        public virtual void ShowScreen()
        {
            // The Contains check keeps a repeated ShowScreen from adding the control twice, and
            // the location is reset only on the first add.
            if (!this.context.RootForm.MasterModeOverlay.Controls.Contains(this))
            {
                    this.context.RootForm.MasterModeOverlay.Controls.Add(this);
                    this.Location = new System.Drawing.Point(0, 0);
            }
        }

        public virtual void HideScreen()
        {
            if (this.context.RootForm.MasterModeOverlay.Controls.Contains(this))
            {    
                 this.context.RootForm.MasterModeOverlay.Controls.Remove(this);
            }
        }

        /// <summary>
        /// isSwitching is ignored here, so both overloads end in the parameterless UpdateScreen.
        /// </summary>
        public virtual void UpdateScreen(bool isSwitching)
        {
            this.UpdateScreen();    
        }

        public virtual void UpdateScreen()
        {
        }

        public virtual void DisableActionButtons()
        {
            // Only direct children are scanned, so FluidButtons nested inside another container
            // keep their enabled state.
            foreach(System.Windows.Forms.Control control in this.Controls)
            {
                if(control is MobileUI.FluidButton)
                {
                    control.Enabled = false;
                }
            }
        }

        public virtual void EnableActionButtons()
        {
            foreach(System.Windows.Forms.Control control in this.Controls)
            {
                if(control is MobileUI.FluidButton)
                {
                    control.Enabled = true;
                }
            }
        }
    }
}
