/*
 * Tests the MobileUI touch controls by calling WinForms' protected event methods through
 * reflection, since a test receives no real input. The tests cover keyboard validation, a second
 * tap arriving as a double click, radio group and single radio button behaviour, tag removal, hit
 * testing in the protocol browser, and undo in the protocol editor. Tests that tap at coordinates
 * set a Size first, because where a tap lands depends on the control's layout.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using GardeMex;
using MobileUI;
using Xunit;

namespace Tests
{
    public class MobileUITests
    {
        /// <summary>
        /// The three values give each radio button its own value, and Unknown matches neither
        /// button.
        /// </summary>
        enum Vacuum { Off, On, Unknown }

        // A tap reaches a control as WinForms delivers a click: OnClick, or OnMouseUp where it
        // matters where the finger was.
        static void Tap(Control c)
        {
            // Invoking the protected method through reflection still dispatches to the control's
            // override, so the control reacts as it would to a real click.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
        }

        static void TapAt(Control c, int x, int y)
        {
            typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        /// <summary>
        /// Taps the first direct child whose Text equals the caption. If there is none it throws,
        /// naming the caption.
        /// </summary>
        static void TapKey(Control parent, string caption)
        {
            foreach (Control c in parent.Controls)
            {
                if (c.Text == caption)
                {
                    Tap(c);
                    return;
                }
            }
            throw new ArgumentException(caption);
        }

        class MinimumLengthValidator : IKeyboardValidator
        {
            public List<string> Checked = new List<string>();

            public bool Validate(string text, out string errorString, out string warningString)
            {
                // Records every text it is asked to check, so the test can see when validation
                // happened.
                Checked.Add(text);
                warningString = null;
                // Text with fewer than four characters after trimming is rejected.
                errorString = (text.Trim().Length < 4) ? "too short" : null;
                return errorString == null;
            }
        }

        [Fact]
        public void KeyboardRaisesOkOnceTheValidatorAcceptsTheTypedText()
        {
            FluidKeyboard keyboard = new FluidKeyboard();
            int oks = 0;
            keyboard.OK += delegate { oks++; };
            MinimumLengthValidator validator = new MinimumLengthValidator();
            keyboard.InputText(KeyboardMode.AlphaNumeric, "Type new user name", null, validator, "NEXT");
            TapKey(keyboard, "b");
            TapKey(keyboard, "o");
            TapKey(keyboard, "b");
            // "bob" is only three characters long, so NEXT is refused and OK is not raised.
            TapKey(keyboard, "NEXT");
            Assert.Equal(0, oks);
            TapKey(keyboard, "Shift");
            TapKey(keyboard, "S");
            TapKey(keyboard, "NEXT");
            Assert.Equal(1, oks);
            Assert.Equal("bobS", keyboard.EditText);
            // The validator ran only on the two NEXT taps, not on each key.
            Assert.Equal(new[] { "bob", "bobS" }, validator.Checked);
        }

        [Fact]
        public void QuickSecondTapArrivingAsADoubleClickCounts()
        {
            FluidKeyboard keyboard = new FluidKeyboard();
            keyboard.InputText(KeyboardMode.AlphaNumeric, "Type new user name", null, null, "NEXT");
            TapKey(keyboard, "o");
            // Mono raises no click for a second tap within the double-click time, only this.
            foreach (Control c in keyboard.Controls)
            {
                // This is the second tap on "o", delivered only as a double click.
                if (c.Text == "o")
                    typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
            }
            Assert.Equal("oo", keyboard.EditText);
        }

        [Fact]
        public void RadioGroupChecksOneButtonAndCodeRaisesNoClick()
        {
            FluidRadioGroup group = new FluidRadioGroup();
            FluidRadioButton on = new FluidRadioButton();
            FluidRadioButton off = new FluidRadioButton();
            on.Group = group;
            off.Group = group;
            on.Value = Vacuum.On;
            off.Value = Vacuum.Off;
            List<string> clicks = new List<string>();
            on.Click += delegate { clicks.Add("on " + on.IsChecked + off.IsChecked); };
            off.Click += delegate { clicks.Add("off " + on.IsChecked + off.IsChecked); };

            // Setting the group's Value checks the button with the matching value.
            group.Value = Vacuum.Off;
            Assert.True(off.IsChecked);
            Tap(on);
            Tap(on);
            // Tapping the already checked button keeps it checked, and the Click handlers already
            // see the new state.
            Assert.Equal(new[] { "on TrueFalse", "on TrueFalse" }, clicks);
            // Unknown matches neither button, so both end up unchecked.
            group.Value = Vacuum.Unknown;
            Assert.False(on.IsChecked || off.IsChecked);
            // Setting IsChecked from code raises no Click, so the count stays at two.
            off.IsChecked = true;
            Assert.Equal(2, clicks.Count);
        }

        [Fact]
        public void RadioButtonWithoutGroupTogglesLikeACheckBox()
        {
            FluidRadioButton sounds = new FluidRadioButton();
            List<bool> seen = new List<bool>();
            sounds.Click += delegate { seen.Add(sounds.IsChecked); };
            sounds.IsChecked = true;
            Tap(sounds);
            Tap(sounds);
            // Without a group, each tap flips the state before Click runs: true becomes false,
            // then true again.
            Assert.Equal(new[] { false, true }, seen);
        }

        [Fact]
        public void TagViewerRemovesFromTheListItWasGiven()
        {
            List<string> tags = new List<string> { "PCR", "Genotyping", "Fast" };
            FluidTagViewer viewer = new FluidTagViewer();
            viewer.Size = new System.Drawing.Size(409, 130);
            viewer.Tags = tags;
            // A tap at (395, 39) on the 409-pixel-wide viewer removes the second tag. The assert
            // checks the caller's own list, which is the list the viewer changed.
            TapAt(viewer, 395, 26 + 13);
            Assert.Equal(new[] { "PCR", "Fast" }, tags);
        }

        [Fact]
        public void ProtocolBrowserHandsBackTheTappedProtocolAndHidesSupportOnes()
        {
            Protocol a = new Protocol("A");
            Protocol hidden = new Protocol("Support");
            hidden.TechSupportOnly = true;
            Protocol c = new Protocol("C");
            FluidProtocolBrowser browser = new FluidProtocolBrowser();
            browser.Size = new System.Drawing.Size(640, 294);
            browser.LoadProtocols(new List<ProtocolInfo> { a, hidden, c }, false);
            List<object> clicked = new List<object>();
            browser.ItemClicked += new ItemClickEventHandler(delegate(object s, ItemClickArgs e) { clicked.Add(e.Data); });
            // Rows are 48 pixels apart, so y 68 is row 1 and y 116 is row 2. With the support-only
            // protocol left out, row 1 is "C" and row 2 is empty, so only c is handed back.
            TapAt(browser, 100, 48 + 20);
            TapAt(browser, 100, 2 * 48 + 20);
            Assert.Equal(new object[] { c }, clicked);
        }

        [Fact]
        public void ProtocolEditorEditsTheProtocolItWasGiven()
        {
            Protocol p = new Protocol("PCR");
            ProtocolRampRate normal = new ProtocolRampRate { Name = "Normal" };
            ProtocolRampRate fast = new ProtocolRampRate { Name = "Fast" };
            p.RampRate = normal;
            ProtocolSegmentInfo cycle = new ProtocolSegmentInfo { Name = "Cycle", Repeats = 40 };
            cycle.Slices.Add(new ProtocolSliceInfo { Name = "Melt", Duration = 15, Temperature = 95 });
            cycle.Slices.Add(new ProtocolSliceInfo { Name = "Anneal", Duration = 60, Temperature = 60 });
            p.Segments.Add(cycle);

            FluidProtocolEditor editor = new FluidProtocolEditor();
            editor.Size = new System.Drawing.Size(640, 330);
            int done = 0;
            editor.ActionDone += delegate { done++; };
            editor.SetRampRates(new List<ProtocolRampRate> { normal, fast });
            // Loading raises ActionDone once and leaves nothing to undo.
            editor.LoadProtocol(p, false);
            Assert.Equal(1, done);
            Assert.False(editor.CanUndo);

            // The tap at (480, 150) sets Lock. The "T +" and "time -" keys then change the second
            // slice: the temperature goes from 60 to 61 and the duration from 60 to 55.
            TapAt(editor, 480, 150);
            Assert.True(editor.Lock);
            TapKey(editor, "T +");
            TapKey(editor, "time -");
            Assert.Equal(61, p.Segments[0].Slices[1].Temperature);
            Assert.Equal(55, p.Segments[0].Slices[1].Duration);
            editor.SetSliceName(p.Segments[0], p.Segments[0].Slices[0], "Denature");
            editor.EditRampRate();
            Assert.Same(fast, p.RampRate);
            Assert.Equal("Denature", p.Segments[0].Slices[0].Name);

            // The two undos reverse the ramp rate change and the rename, but the temperature stays
            // at 61 because it was changed earlier. Undo keeps editing the same Protocol object.
            editor.Undo();
            editor.Undo();
            Assert.Same(p, editor.ProtocolInfo);
            Assert.Same(normal, p.RampRate);
            Assert.Equal("Melt", p.Segments[0].Slices[0].Name);
            Assert.Equal(61, p.Segments[0].Slices[1].Temperature);
            Assert.True(editor.CanRedo);
            Assert.Equal(8, done);
        }
    }
}
