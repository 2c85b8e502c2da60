/*
 * Converts key combinations to and from text and tests which keys are held down. GetAsyncKeyState
 * reads the live state of the physical keyboard, and Control.ModifierKeys reads the modifier keys.
 * Combinations from IKeyControl can be compared with a pressed key or checked against the
 * keyboard.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Helpers
{
    public static class CurrentKeyState
    {
        [DllImport("user32")]
        private static extern ushort GetAsyncKeyState(int vKey);

        public static string KeyToString(Keys key)
        {
            if (key == Keys.None)
            {
                return string.Empty;
            }

            // Splits off the modifier flags, so Control|S becomes "Control + S". A value holding
            // only modifiers, such as Keys.Control, has no base key and falls through to the plain
            // enum name.
            var modifiers = key & Keys.Modifiers;
            if (modifiers != Keys.None)
            {
                var baseKey = key ^ modifiers;
                if (baseKey != Keys.None)
                {
                    return modifiers.ToString() + " + " + baseKey.ToString();
                }
            }

            return key.ToString();
        }

        public static Keys StringToKey(string str)
        {
            if (string.IsNullOrWhiteSpace(str) == true)
            {
                return Keys.None;
            }

            var keys = Keys.None;
            //split by key string:
            foreach (var keyStr in str.Split(new char[] { '+' }))
            {
                if (Enum.TryParse(keyStr, true, out Keys key))
                {
                    keys = keys | key;
                }
            }

            return keys;
        }

        public static Keys GetPressedKeyCode(this KeyEventArgs e)
        {
            var modifiers = e.Modifiers;
            // When the key pressed is itself a modifier key, only its modifier flag is added.
            // Pressing Ctrl alone yields Keys.Control, while Ctrl+S yields Control|S.
            if (e.KeyCode == Keys.Menu)
            {
                modifiers |= Keys.Alt;
            }
            else if (e.KeyCode == Keys.ShiftKey)
            {
                modifiers |= Keys.Shift;
            }
            else if (e.KeyCode == Keys.ControlKey)
            {
                modifiers |= Keys.Control;
            }
            else
                modifiers |= e.KeyCode;

            return modifiers;
        }

        public static bool IsPressed(Keys k)
        {
            if (k == Keys.None)
            {
                return false;
            }

            // Keys.KeyCode masks off the modifier bits, so only the base key is tested here. Extra
            // held modifiers are not rejected: holding Ctrl+Shift+S satisfies Control|S.
            var keyCode = Keys.KeyCode & k;
            if (keyCode != Keys.None && IsPressedInternal(keyCode) == false)
            {
                return false;
            }

            if ((k & Keys.Shift) == Keys.Shift && IsPressedInternal(Keys.ShiftKey) == false)
            {
                return false;
            }

            if ((k & Keys.Control) == Keys.Control && IsPressedInternal(Keys.ControlKey) == false)
            {
                return false;
            }

            // Keys.Menu is the virtual key of the Alt key.
            if ((k & Keys.Alt) == Keys.Alt && IsPressedInternal(Keys.Menu) == false)
            {
                return false;
            }

            return true;
        }

        public static bool WasPressed(this IKeyControl keyControl, Keys keyData)
        {
            // Rejects None so that an unset Key1 or Key2, which holds None, never matches. A match
            // needs exact equality, modifiers included.
            if(keyData == Keys.None)
            {
                return false;
            }
            return keyControl.Key1 == keyData || keyControl.Key2 == keyData;
        }

        public static bool IsPressed(IKeyControl keyControl)
        {
            return (keyControl.Key1 != Keys.None && IsPressed(keyControl.Key1)) || (keyControl.Key2 != Keys.None && IsPressed(keyControl.Key2));
        }

        private static bool IsPressedInternal(Keys key)
        {
            // The high bit of the returned state is set while the key is down at the moment of the
            // call.
            return (GetAsyncKeyState((int)key) & 0x8000) == 0x8000;
        }

        public static bool IsControlPressed()
        {
            return (Control.ModifierKeys & Keys.Control) == Keys.Control;
        }

        public static bool IsShiftPressed()
        {
            return (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
        }

        public static bool IsAltPressed()
        {
            return (Control.ModifierKeys & Keys.Alt) == Keys.Alt;
        }
    }
}
