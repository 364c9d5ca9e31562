/*
 * Builds a 640x405 on-screen keyboard from three labels and key controls laid out in the
 * constructor. InputText sets the mode, prompt, initial text and validator, and then SetShift
 * applies the mode by enabling only the keys IsAllowed accepts. Key clicks append to or trim a
 * StringBuilder, and each change goes through ShowText, which repaints the text label with
 * optional star masking and a caret. The OK key runs the validator, shows its error or warning,
 * and raises OK only when the text is accepted; Cancel is raised with no check. An optional timer
 * toggles the caret every 500 ms.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace MobileUI
{
    /// <summary>
    /// The on-screen keyboard. It places itself below the header, shows the prompt and the text,
    /// and raises OK once the validator accepts the text, or Cancel.
    /// </summary>
    public class FluidKeyboard : Control
    {
        /// <summary>
        /// One string per key row, one key per character; every row has ten characters, which the
        /// 63 px pitch fits into 640 px.
        /// </summary>
        private static readonly string[] Rows = {
            "1234567890",
            "qwertyuiop",
            "asdfghjkl-",
            "zxcvbnm._@",
            "/:,'()+#&!" };
        private const int KeyWidth = 60;
        private const int KeyHeight = 44;
        /// <summary>
        /// Key width plus a 3 px gap, so column 9 starts at 6 + 9 * 63 = 573 and ends at 633.
        /// </summary>
        private const int Pitch = 63;

        private readonly FluidLabel messageLabel = new FluidLabel();
        private readonly FluidLabel textLabel = new FluidLabel();
        private readonly FluidLabel errorLabel = new FluidLabel();
        private readonly List<FluidSingleKey> charKeys = new List<FluidSingleKey>();
        private readonly FluidSingleKey shiftKey;
        private readonly FluidSingleKey spaceKey;
        private readonly FluidSingleKey cancelKey;
        private readonly FluidSingleKey okKey;
        private readonly StringBuilder text = new StringBuilder();
        private IKeyboardValidator validator;
        private KeyboardMode mode = KeyboardMode.Symbolic;
        private bool isPassword;
        private bool isBlinking;
        private bool caretOn = true;
        private bool shift;
        private Timer blinkTimer;
        private readonly Font keyFont = new Font("Arial", 14F, FontStyle.Bold);

        public event EventHandler OK;
        public event EventHandler Cancel;

        public FluidKeyboard()
        {
            BackColor = Color.FromArgb(222, 230, 242);
            Location = new Point(0, 75);
            Size = new Size(640, 405);

            AddLabel(messageLabel, new Rectangle(6, 2, 628, 44), new Font("Arial", 12F, FontStyle.Bold), Color.Transparent);
            AddLabel(textLabel, new Rectangle(6, 48, 628, 40), new Font("Arial", 16F, FontStyle.Bold), Color.White);
            AddLabel(errorLabel, new Rectangle(6, 90, 628, 24), new Font("Arial", 10F, FontStyle.Bold), Color.Transparent);
            textLabel.VerticalAlignment = StringAlignment.Center;

            for (int row = 0; row < Rows.Length; row++)
            {
                for (int i = 0; i < Rows[row].Length; i++)
                {
                    // Rows sit 48 px apart from y = 118, so the fifth row starts at 310.
                    FluidSingleKey key = AddKey(Rows[row][i].ToString(), 6 + i * Pitch, 118 + row * 48, KeyWidth, CharKey_Click);
                    charKeys.Add(key);
                }
            }
            // With five rows the bottom row starts at 118 + 5 * 48 = 358 and ends at 402, inside
            // the 405 px height.
            int y = 118 + Rows.Length * 48;
            shiftKey = AddKey("Shift", 6, y, 90, ShiftKey_Click);
            spaceKey = AddKey("Space", 99, y, 219, SpaceKey_Click);
            AddKey("Back", 321, y, 90, BackKey_Click);
            cancelKey = AddKey("Cancel", 414, y, 108, CancelKey_Click);
            okKey = AddKey("OK", 525, y, 109, OKKey_Click);
            // Draws the empty text with the caret, since caretOn starts true.
            ShowText();
        }

        /// <summary>
        /// The text as typed, untrimmed.
        /// </summary>
        public string EditText
        {
            get { return text.ToString(); }
        }

        /// <summary>
        /// Masks the text with stars.
        /// </summary>
        public bool IsPassword
        {
            get { return isPassword; }
            set { isPassword = value; ShowText(); }
        }

        /// <summary>
        /// Blinks the caret while animations are enabled.
        /// </summary>
        public bool IsBlinking
        {
            get { return isBlinking; }
            set
            {
                if (isBlinking == value)
                    return;
                isBlinking = value;
                // The old timer is dropped on every change, so switching on again never leaves two
                // timers toggling the caret.
                Resources.DestroyTimer(blinkTimer);
                blinkTimer = null;
                // Resetting the caret keeps it visible once blinking stops, instead of freezing it
                // in the hidden phase.
                caretOn = true;
                if (isBlinking)
                {
                    blinkTimer = Resources.CreateTimer();
                    // CreateTimer may give null; then the keyboard just shows a steady caret.
                    if (blinkTimer != null)
                    {
                        blinkTimer.Interval = 500;
                        // Each tick flips the caret and repaints the text label, giving a 500 ms
                        // on, 500 ms off blink.
                        blinkTimer.Tick += delegate { caretOn = !caretOn; ShowText(); };
                        blinkTimer.Start();
                    }
                }
                ShowText();
            }
        }

        /// <summary>
        /// Starts an input: a null initial text is empty, and OK and Cancel are enabled again.
        /// </summary>
        public void InputText(KeyboardMode mode, string message, string initialText, IKeyboardValidator validator, string okButtonLabel)
        {
            this.mode = mode;
            this.validator = validator;
            messageLabel.Text = message;
            errorLabel.Text = "";
            // The buffer is emptied before the initial text goes in, so text from an earlier input
            // never leaks into this one.
            text.Length = 0;
            text.Append(initialText ?? "");
            okKey.Text = okButtonLabel;
            okKey.Enabled = true;
            cancelKey.Enabled = true;
            // Called even when shift is already off, because it also re-enables keys for the new
            // mode and resets their case.
            SetShift(false);
            ShowText();
        }

        /// <summary>
        /// OK and Cancel stay disabled until the next InputText turns them on again.
        /// </summary>
        public void DisableActionButtons()
        {
            okKey.Enabled = false;
            cancelKey.Enabled = false;
        }

        private void AddLabel(FluidLabel label, Rectangle bounds, Font font, Color back)
        {
            label.Bounds = bounds;
            label.Font = font;
            if (back != Color.Transparent)
                label.BackColor = back;
            Controls.Add(label);
        }

        private FluidSingleKey AddKey(string caption, int x, int y, int width, EventHandler click)
        {
            FluidSingleKey key = new FluidSingleKey();
            key.Bounds = new Rectangle(x, y, width, KeyHeight);
            key.Font = keyFont;
            key.Text = caption;
            key.Click += click;
            Controls.Add(key);
            return key;
        }

        private bool IsAllowed(char c)
        {
            // Symbolic and any other mode accept every character.
            switch (mode)
            {
                case KeyboardMode.Numeric:
                    return char.IsDigit(c) || c == '.' || c == '-';
                case KeyboardMode.IPAddress:
                    return char.IsDigit(c) || c == '.';
                case KeyboardMode.Alpha:
                    return char.IsLetterOrDigit(c);
                case KeyboardMode.AlphaNumeric:
                    // Letters, digits and the four characters ._-@ only.
                    return char.IsLetterOrDigit(c) || "._-@".IndexOf(c) >= 0;
                default:
                    return true;
            }
        }

        private void SetShift(bool on)
        {
            shift = on;
            foreach (FluidSingleKey key in charKeys)
            {
                // Each key holds a single character; its case comes from the previous shift state,
                // which does not change what IsAllowed returns.
                char c = key.Text[0];
                key.Text = (shift ? char.ToUpper(c) : char.ToLower(c)).ToString();
                key.Enabled = IsAllowed(c);
            }
            // Numeric and IPAddress input takes no space and no capitals, so both keys are
            // disabled in those modes.
            shiftKey.Enabled = spaceKey.Enabled = (mode != KeyboardMode.Numeric && mode != KeyboardMode.IPAddress);
        }

        private void ShowText()
        {
            // The mask has one star per typed character, and the caret goes after it.
            string shown = isPassword ? new string('*', text.Length) : text.ToString();
            textLabel.Text = shown + (caretOn ? "|" : "");
        }

        private void Type(string s)
        {
            // Typing clears any validator message left from an earlier OK press.
            text.Append(s);
            errorLabel.Text = "";
            ShowText();
        }

        private void CharKey_Click(object sender, EventArgs e)
        {
            // The caption already carries the shift case, so the typed character matches the key
            // as shown.
            Type(((Control)sender).Text);
        }

        private void SpaceKey_Click(object sender, EventArgs e)
        {
            Type(" ");
        }

        private void BackKey_Click(object sender, EventArgs e)
        {
            // Back on empty text does nothing but repaint.
            if (text.Length > 0)
                text.Length--;
            ShowText();
        }

        private void ShiftKey_Click(object sender, EventArgs e)
        {
            SetShift(!shift);
        }

        private void CancelKey_Click(object sender, EventArgs e)
        {
            if (Cancel != null)
                Cancel(this, EventArgs.Empty);
        }

        /// <summary>
        /// The validator runs once per press: validators store what they checked in the context.
        /// </summary>
        private void OKKey_Click(object sender, EventArgs e)
        {
            string error = null;
            string warning = null;
            // With no validator the text is accepted with no warning; on rejection the error is
            // shown and OK is not raised.
            if (validator != null && !validator.Validate(EditText, out error, out warning))
            {
                errorLabel.IsError = true;
                errorLabel.Text = error;
                return;
            }
            errorLabel.IsError = false;
            // A null warning clears the label, so an accepted press also removes an earlier error.
            errorLabel.Text = warning;
            if (OK != null)
                OK(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The blink timer is released along with the control's other resources.
                Resources.DestroyTimer(blinkTimer);
                blinkTimer = null;
            }
            base.Dispose(disposing);
        }
    }
}
