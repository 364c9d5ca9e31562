/*
 * Shows the latest error held in the shared context each time the screen appears, with a fallback
 * title when none was recorded.
 */
using System.Windows.Forms;

namespace GardeMex
{
    public partial class MajorGenericErrorScreen : HalfScreenControl
    {
        public MajorGenericErrorScreen()
        {
            InitializeComponent();
        }

        public override void ShowScreen()
        {
            base.ShowScreen();

            if (!string.IsNullOrEmpty(this.context.LastErrorTitle))
            {
                this.labelErrorTitle.Text = this.context.LastErrorTitle;
            }
            else
            {
                this.labelErrorTitle.Text = "An error occured";
            }

            // Unlike the title, the description gets no fallback, so whatever LastError holds
            // replaces the label text.
            this.labelErrorDescription.Text = this.context.LastError;
        }
    }
}
