using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.DirectX.DirectInput;
using Xunit;

namespace xRC.Tests
{
    /// <summary>
    /// Input.state and the environment are shared, so these run one at a time.
    /// </summary>
    [Collection("Pad")]
    public class InputTests
    {
        private JoystickState mReceived;
        private int mReceivedThread;

        private Input NewInput()
        {
            Input input = new Input(new Control());
            input.InputReceived += new EventHandler(OnInputReceived);
            return input;
        }

        private void OnInputReceived(object sender, EventArgs e)
        {
            mReceivedThread = Thread.CurrentThread.ManagedThreadId;
            mReceived = ((InputArgs)e).state;
        }

        [Fact]
        public void PollFindsNoDeviceThenCentredThenMovedStick()
        {
            using (Pad pad = new Pad())
            using (Input input = NewInput())
            {
                Assert.Equal("No devices found", input.Poll());
                pad.Write(0);
                Assert.Equal("No Input", input.Poll());
                pad.Write(300);
                Assert.Equal("Ready", input.Poll());
            }
        }

        [Fact]
        public void EnumeratesDeviceButtonsAxesAndHats()
        {
            using (Pad pad = new Pad())
            using (Input input = NewInput())
            {
                pad.Write(0);
                input.Poll();
                Assert.Equal(new string[] { "Gamepad" }, input.EnumerateDevices());
                string[] buttons = input.EnumerateButtons();
                Assert.Equal(10, buttons.Length);
                Assert.Equal("Button 1", buttons[0]);
                Assert.Equal("Button 10", buttons[9]);
                string[] axes = input.EnumerateAxis();
                Assert.Equal(16, axes.Length);
                Assert.Equal("Left thumbstick: N", axes[0]);
                Assert.Equal("Right thumbstick: E", axes[14]);
                Assert.Equal(new string[] { "POV 0: Up", "POV 0: Left", "POV 0: Down", "POV 0: Right" }, input.EnumeratePOVs());
            }
        }

        [Fact]
        public void GetStateNeedsPollThenCountsPressedButton()
        {
            using (Pad pad = new Pad())
            using (Input input = NewInput())
            {
                pad.Write(0, 6);
                Assert.Equal("", input.GetState());
                input.Poll();
                Assert.Equal("Ready", input.GetState());
            }
        }

        [Fact]
        public void GetDataSendsFixedKeysForPressedButtons()
        {
            using (Pad pad = new Pad())
            using (Input input = NewInput())
            {
                pad.Write(0, 0, 1, 2, 3, 4);
                input.Poll();
                Assert.Equal("Joystick: X:0 Y:0 Z:0 Button:0 Button:1 Button:2 Button:3 Button:4 ", input.GetData());
                Assert.Equal("down 0x6D\ndown 0x21\ndown 0x22\ndown 0x6B\ndown 0x11\ndown 0x54\nup 0x11\n", pad.KeyLog());
            }
        }

        [Fact]
        public void InputReceivedFromWorkerWhenPadChanges()
        {
            using (Pad pad = new Pad())
            using (Input input = new Input(new Control()))
            {
                pad.Write(0);
                input.Poll();
                // A change with no handler yet leaves the worker running.
                pad.Write(0, 2);
                Thread.Sleep(200);
                input.InputReceived += new EventHandler(OnInputReceived);
                pad.Write(0, 3);
                Assert.True(Pad.WaitFor(delegate { return mReceived != null && mReceived.GetButtons()[3] != 0; }));
                Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, mReceivedThread);
            }
        }

        [Fact]
        public void InputReceivedAfterControllerIsFoundAgain()
        {
            using (Pad pad = new Pad())
            using (Input input = NewInput())
            {
                pad.Write(0);
                input.Poll();
                File.Delete(pad.PadFile);
                Assert.False(input.HasDevice);
                pad.Write(0);
                Assert.Equal("No Input", input.Poll());
                pad.Write(0, 5);
                Assert.True(Pad.WaitFor(delegate { return mReceived != null; }));
            }
        }

        [Fact]
        public void DisposedInputLeavesLaterInputRunning()
        {
            using (Pad pad = new Pad())
            {
                pad.Write(0);
                Input first = NewInput();
                first.Poll();
                first.Dispose();
                using (Input second = NewInput())
                {
                    second.Poll();
                    pad.Write(0, 1);
                    Assert.True(Pad.WaitFor(delegate { return mReceived != null; }));
                }
            }
        }

        [Fact]
        public void SimulatePressesModifiersAroundKey()
        {
            using (Pad pad = new Pad())
            {
                KeyStroke key = new KeyStroke();
                key.mModifier = (int)(KeyStroke.ModifierKey.CTRL | KeyStroke.ModifierKey.SHIFT);
                key.mKeyCode = (int)Keys.A;
                key.Simulate();
                // Without a key code only the modifier is sent.
                key = new KeyStroke();
                key.mModifier = (int)KeyStroke.ModifierKey.ALT;
                key.Simulate();
                Assert.Equal("down 0x11\ndown 0x10\ndown 0x41\nup 0x11\nup 0x10\ndown 0x12\nup 0x12\n", pad.KeyLog());
            }
        }
    }
}
