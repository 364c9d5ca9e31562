/*
 * Lets the operator set the device clock. ShowScreen copies the current time into editedTime, each
 * column's + and - buttons step one field of that copy, and only OK writes it to the system
 * through SetLocalTime in the Windows CE coredll.dll. Every step goes through DateTime's Add
 * methods, so a change carries into the other fields the way DateTime arithmetic does. OK and
 * CANCEL then append their event to context.GUI.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MobileUI;

namespace GardeMex
{
    /// <summary>
    /// Sets the instrument's clock: + and - change the year, month, day, hour or minute of the
    /// time shown, OK sets the local time to it.
    /// </summary>
    public class DateTimeScreen : FullScreenControl
    {
        #region External Windows Methods Stuff
        /// <summary>
        /// The layout must match the native SYSTEMTIME: eight 16-bit fields, sequential, in exactly
        /// this order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SYSTEMTIME
        {
            public ushort wYear;
            public ushort wMonth;
            public ushort wDayOfWeek;
            public ushort wDay;
            public ushort wHour;
            public ushort wMinute;
            public ushort wSecond;
            public ushort wMilliseconds;
        }

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool SetLocalTime(ref SYSTEMTIME lpSystemTime);
        #endregion

        /// <summary>
        /// The position in this array is the field index: the step buttons' Tag, the cases in
        /// stepButton_Click and the values array in ShowTime all use this same order.
        /// </summary>
        private static readonly string[] captions = { "Year", "Month", "Day", "Hour", "Minute" };

        private DateTime editedTime;

        private System.ComponentModel.IContainer components = null;
        private FluidLabel titleLabel;
        private FluidLabel[] valueLabels = new FluidLabel[captions.Length];
        private FluidButton cancelButton;
        private FluidButton okButton;

        public DateTimeScreen()
        {
            InitializeComponent();
        }

        public override void ShowScreen()
        {
            base.ShowScreen();
            // Restarting from the current time on each show discards edits left by an earlier
            // CANCEL.
            editedTime = DateTime.Now;
            ShowTime();
        }

        private void ShowTime()
        {
            int[] values = { editedTime.Year, editedTime.Month, editedTime.Day, editedTime.Hour, editedTime.Minute };
            for (int i = 0; i < values.Length; i++)
            {
                // "00" pads to two digits, so month 7 shows as 07, while a four-digit year shows
                // in full.
                valueLabels[i].Text = captions[i] + "\n" + values[i].ToString("00");
            }
        }

        /// <summary>
        /// Tag holds the field index, and the sign of the button's caption the direction.
        /// </summary>
        private void stepButton_Click(object sender, EventArgs e)
        {
            Control button = (Control)sender;
            // Any caption other than "+" steps backwards.
            int step = button.Text == "+" ? 1 : -1;
            switch ((int)button.Tag)
            {
                case 0: editedTime = editedTime.AddYears(step); break;
                // AddMonths clamps the day to the target month, so January 31 plus one month
                // becomes the last day of February. Days, hours and minutes roll over into larger
                // fields instead, e.g. 23:59 plus one minute is 00:00 of the next day.
                case 1: editedTime = editedTime.AddMonths(step); break;
                case 2: editedTime = editedTime.AddDays(step); break;
                case 3: editedTime = editedTime.AddHours(step); break;
                case 4: editedTime = editedTime.AddMinutes(step); break;
            }
            ShowTime();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            SYSTEMTIME time = new SYSTEMTIME();
            time.wYear = (ushort)editedTime.Year;
            time.wMonth = (ushort)editedTime.Month;
            // DayOfWeek counts from Sunday as 0, the same numbering SYSTEMTIME uses.
            time.wDayOfWeek = (ushort)editedTime.DayOfWeek;
            time.wDay = (ushort)editedTime.Day;
            time.wHour = (ushort)editedTime.Hour;
            time.wMinute = (ushort)editedTime.Minute;
            // wSecond and wMilliseconds keep their zero defaults from the new struct, so the clock
            // is set to the start of the chosen minute.
            SetLocalTime(ref time);

            context.GUI.AppendEvent(GUIEvents.Acknowledge);
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            context.GUI.AppendEvent(GUIEvents.Cancel);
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
            this.titleLabel = new FluidLabel();
            this.cancelButton = new FluidButton();
            this.okButton = new FluidButton();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.BackColor = Color.White;
            this.titleLabel.Font = new Font("Arial", 16F, FontStyle.Bold);
            this.titleLabel.Location = new Point(3, 3);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new Size(634, 27);
            this.titleLabel.Text = "Date and Time";
            // One column per field: + above its value, - below.
            for (int i = 0; i < captions.Length; i++)
            {
                FluidSimpleGrayButton plus = new FluidSimpleGrayButton();
                plus.Font = new Font("Arial", 22F, FontStyle.Bold);
                plus.Location = new Point(10 + i * 126, 60);
                plus.Size = new Size(116, 80);
                plus.Text = "+";
                plus.Tag = i;
                plus.Click += new EventHandler(this.stepButton_Click);
                this.Controls.Add(plus);

                this.valueLabels[i] = new FluidLabel();
                this.valueLabels[i].BackColor = Color.White;
                this.valueLabels[i].Font = new Font("Arial", 18F, FontStyle.Bold);
                this.valueLabels[i].HorizontalAlignment = StringAlignment.Center;
                this.valueLabels[i].VerticalAlignment = StringAlignment.Center;
                this.valueLabels[i].Location = new Point(10 + i * 126, 145);
                this.valueLabels[i].Size = new Size(116, 80);
                this.Controls.Add(this.valueLabels[i]);

                FluidSimpleGrayButton minus = new FluidSimpleGrayButton();
                minus.Font = new Font("Arial", 22F, FontStyle.Bold);
                minus.Location = new Point(10 + i * 126, 230);
                minus.Size = new Size(116, 80);
                minus.Text = "-";
                minus.Tag = i;
                minus.Click += new EventHandler(this.stepButton_Click);
                this.Controls.Add(minus);
            }
            // 
            // cancelButton
            // 
            this.cancelButton.Font = new Font("Arial", 22F, FontStyle.Bold);
            this.cancelButton.Location = new Point(3, 377);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(200, 100);
            this.cancelButton.Text = "CANCEL";
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Font = new Font("Arial", 22F, FontStyle.Bold);
            this.okButton.Location = new Point(437, 377);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(200, 100);
            this.okButton.Text = "OK";
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // DateTimeScreen
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.BackColor = Color.White;
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Name = "DateTimeScreen";
            this.Size = new Size(640, 480);
            this.ResumeLayout(false);
        }
    }
}
