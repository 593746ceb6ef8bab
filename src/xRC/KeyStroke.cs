/*
 * Describes one keystroke as a key code plus a set of modifier flags, and plays it back through
 * one Keyboard instance shared by every KeyStroke. Simulate presses each flagged modifier, then
 * the key, then releases the modifiers, so the key arrives while Ctrl, Alt and Shift are held.
 */
using System;
using System.Windows.Forms;

namespace xRC
{
    public class KeyStroke : IDisposable
    {
        public KeyStroke()
        {
            mModifier = 0;
            // -1 marks a stroke with no key, so Simulate then sends only its modifiers.
            mKeyCode = -1;
            bIsSpecialKey = false;
        }

        /// <summary>
        /// Bit flags that are combined in mModifier, so Ctrl+Shift is stored as 3.
        /// </summary>
        public enum ModifierKey
        {
            NONE = 0x00,
            CTRL = 0x01,
            SHIFT = 0x02,
            ALT = 0x04
        };

        public bool IsSpecialKey
        {
            set { bIsSpecialKey=value;}
            get { return bIsSpecialKey; }
        }

        public int mModifier;
        public int mKeyCode;
        public static Keyboard k = new Keyboard();
        private bool bIsSpecialKey = false;

        /// <summary>
        /// Maps a single modifier flag to its key code. A combination such as 3 (Ctrl+Shift) falls
        /// to the default and gives -1, the same as NONE.
        /// </summary>
        private int GetModifier()
        {
            int ret;

            switch (mModifier)
            {
                case (int)ModifierKey.NONE:
                    ret = -1;
                    break;
                case (int)ModifierKey.CTRL:
                    ret = 17;   // ctrl
                    break;
                case (int)ModifierKey.SHIFT:
                    ret = 16;   // shift
                    break;
                case (int)ModifierKey.ALT:
                    ret = 18;   // alt
                    break;
                default:
                    ret = -1;
                    break;
            }

            return ret;
        }

        // Send keyboard output
        public void Simulate()
        {
            if ((mModifier & (int)KeyStroke.ModifierKey.CTRL) != 0)
            {
                k.KeyPress(17);   // ctrl
            }
            if ((mModifier & (int)KeyStroke.ModifierKey.ALT) != 0)
            {
                k.KeyPress(18);   // alt
            }
            if ((mModifier & (int)KeyStroke.ModifierKey.SHIFT) != 0)
            {
                k.KeyPress(16);   // shift
            }
            // The key is sent only when its code, cast to 16 bits, lies from 8 to 215. The default
            // -1 becomes 65535 and is skipped.
            if ((((ushort)mKeyCode >= 8) && ((ushort)mKeyCode <= 215))
                || ((((ushort)mKeyCode >= 65) && ((ushort)mKeyCode <= 90))
                    || (((ushort)mKeyCode >= 97) && ((ushort)mKeyCode <= 122)
                        || (((ushort)mKeyCode >= 57) && ((ushort)mKeyCode <= 48)))))
            {
                k.KeyPress((ushort)mKeyCode);
            }
            // Releases follow the same order as the presses, Ctrl then Alt then Shift, so no
            // flagged modifier is left down after the stroke.
            if ((mModifier & (int)KeyStroke.ModifierKey.CTRL) != 0)
            {
                k.KeyRelease(17);   // ctrl
            }
            if ((mModifier & (int)KeyStroke.ModifierKey.ALT) != 0)
            {
                k.KeyRelease(18);   // alt
            }
            if ((mModifier & (int)KeyStroke.ModifierKey.SHIFT) != 0)
            {
                k.KeyRelease(16);   // shift
            }
        }

        public void Dispose()
        {

        }

    }
}
