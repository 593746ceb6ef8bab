using System;
using System.Runtime.InteropServices;

namespace xRC
{
    /// <summary>
    /// Sends key strokes to the program in front. Codes are Windows virtual-key codes.
    /// </summary>
    public class Keyboard
    {
        private const uint KEYEVENTF_KEYUP = 0x0002;

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        public void KeyPress(ushort keyCode)
        {
            keybd_event((byte)keyCode, 0, 0, UIntPtr.Zero);
        }

        public void KeyRelease(ushort keyCode)
        {
            keybd_event((byte)keyCode, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
        }
    }
}
