/*
 * Turns a set of WinForms buttons into an on-screen keyboard that types into a text box. The
 * constructor separates character keys from special keys, hooks click handlers and gives
 * single-letter keys their uppercase form in Tag. Shift and CapsLock swap each key's Text with its
 * Tag, and AltGr swaps Text with AccessibleName; because each swap is its own inverse, repeating
 * it restores the keys. SetMode keeps one mode active at a time and undoes the previous mode's
 * swap before applying the next. Typing a character ends Shift or AltGr but leaves CapsLock on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.View3D.Helpers.OnScreenKeyboard
{
    public class KeyboardHelper
    {
        public enum Mode { Normal, Shift, CapsLock, AltGr }
        /// <summary>
        /// The button texts reflect this value, so it must change only through SetMode.
        /// </summary>
        Mode currentMode = Mode.Normal;

        readonly TextBox textBox;
        readonly Button enter;
        readonly Button tab;
        readonly Button backspace;
        readonly Button shift;
        readonly Button shift2;
        readonly Button altGr;
        readonly Button capsLock;
        readonly List<Button> normalButtons;
        readonly Color normalBackColor;
        readonly Color activeBackColor;

        public KeyboardHelper(TextBox textBox,
           Button enter,
           Button tab,
           Button backspace,
           Button shift,
           Button shift2,
           Button capsLock,
           Button altGr,
           IEnumerable<Button> allButtons)
        {
            this.textBox = textBox;
            this.enter = enter;
            this.tab = tab;
            this.backspace = backspace;
            this.shift = shift;
            this.shift2 = shift2;
            this.capsLock = capsLock;
            this.altGr = altGr;

            // Character keys are all buttons other than the special ones that have visible text;
            // buttons with empty text at construction are never hooked or swapped.
            this.normalButtons = allButtons.Where(
               b => b != enter && b != tab && b != backspace && b != shift && b != shift2
                  && b != altGr && b != capsLock && !string.IsNullOrEmpty(b.Text)).ToList();

            this.normalBackColor = Color.Transparent;

            this.activeBackColor = Color.DodgerBlue;

            // Enter and Tab are disabled and get no handler, so they never alter the text.
            if (this.enter != null)
                this.enter.Enabled = false;

            if (this.tab != null)
                this.tab.Enabled = false;

            if (this.backspace != null)
                this.backspace.Click += this.BackspaceOnClick;

            if (this.shift != null)
                this.shift.Click += this.ShiftOnClick;

            if (this.shift2 != null)
                this.shift2.Click += this.ShiftOnClick;

            if (this.capsLock != null)
                this.capsLock.Click += this.CapsLockOnClick;

            if (this.altGr != null)
                this.altGr.Click += this.AltGrOnClick;


            foreach (var btn in normalButtons)
            {
                // A letter key without a preset Tag gets its uppercase letter as the
                // Shift/CapsLock alternative. Other keys keep whatever Tag was set, and keys with
                // a null Tag are left unchanged by those modes.
                if (btn.Tag == null && btn.Text.Length == 1 && Char.IsLetter(btn.Text[0]))
                    btn.Tag = btn.Text.ToUpper();

                btn.Click += this.NormalKeyOnClick;
            }


        }


        private void BackspaceOnClick(object sender, EventArgs e)
        {

            // Removes the last character; an empty box is left as is.
            if (this.textBox.Text.Length > 0)
            {

                this.textBox.Text = this.textBox.Text.Remove(this.textBox.Text.Length - 1);
            }
        }

        private void SetMode(Mode newMode)
        {
            // Selecting the active mode again toggles it off, so pressing Shift twice returns to
            // Normal.
            if (newMode != Mode.Normal &&
               newMode == this.currentMode)
                newMode = Mode.Normal;

            if (newMode != currentMode)
            {
                // The old mode is undone first so the key texts are normal before another swap;
                // switching from Shift to AltGr swaps Tag back out, then swaps AccessibleName in.
                if (this.currentMode != Mode.Normal)
                {
                    this.getSpecialKeys(this.currentMode).ForEach(b => b.BackColor = this.normalBackColor);
                    this.swapKeys(this.currentMode);
                }

                if (newMode != Mode.Normal)
                {
                    this.getSpecialKeys(newMode).ForEach(b => b.BackColor = this.activeBackColor);
                    this.swapKeys(newMode);
                }

                this.currentMode = newMode;
            }
        }

        private void swapKeys(Mode mode)
        {
            if (mode == Mode.AltGr)
            {
                foreach (var btn in normalButtons)
                {
                    // The AltGr text is kept in AccessibleName while inactive. Keys with no second
                    // character end up with empty text and stay disabled until swapped back.
                    var second = btn.AccessibleName;
                    btn.AccessibleName = btn.Text;
                    btn.Text = second;
                    btn.Enabled = !string.IsNullOrEmpty(btn.Text);
                }
            }
            else if (mode == Mode.Shift || mode == Mode.CapsLock)
            {
                foreach (var btn in normalButtons)
                {
                    if (btn.Tag != null)
                    {
                        var text = btn.Text;
                        // A Tag that is not a string yields null text, which disables the key.
                        btn.Text = btn.Tag as string;
                        btn.Tag = text;
                        btn.Enabled = !string.IsNullOrEmpty(btn.Text);
                    }
                }
            }



        }
        /// <summary>
        /// Returns the buttons to highlight for a mode; Normal yields none.
        /// </summary>
        private IEnumerable<Button> getSpecialKeys(Mode mode)
        {
            switch (mode)
            {
                case Mode.AltGr:
                    yield return this.altGr;
                    break;
                case Mode.Shift:
                    yield return this.shift;

                    if (this.shift2 != null)
                        yield return this.shift2;

                    break;
                case Mode.CapsLock:
                    yield return this.capsLock;
                    break;
            }
        }

        private void AltGrOnClick(object sender, EventArgs e)
        {
            this.SetMode(Mode.AltGr);
        }

        private void CapsLockOnClick(object sender, EventArgs e)
        {
            this.SetMode(Mode.CapsLock);
        }

        private void ShiftOnClick(object sender, EventArgs e)
        {
            this.SetMode(Mode.Shift);
        }

        private void NormalKeyOnClick(object sender, EventArgs e)
        {
            var btn = (Button)sender;

            if (!string.IsNullOrEmpty(btn.Text))
            {

                // A button shows a literal ampersand only when its text is &&, since WinForms
                // treats a single & as a mnemonic prefix, so the doubled form is typed as one &.
                var text = btn.Text;
                // because of windows form internal
                if (text == "&&") { text = "&"; }


                this.textBox.AppendText(text);

                // Shift and AltGr apply to one key only, while CapsLock stays on until it is
                // pressed again.
                if (this.currentMode != Mode.Normal &&
                   this.currentMode != Mode.CapsLock)
                    this.SetMode(Mode.Normal);
            }
        }



    }
}
