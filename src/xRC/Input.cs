/*
 * Wraps a DirectInput game controller for a Windows Forms window. InitDirectInput opens the first
 * attached controller, scales its axes to -1000..+1000 and starts one background thread that waits
 * on an event the device signals on new input. That thread reads the device under a lock and
 * raises InputReceived. Poll, GetState and GetData read the device directly on the caller's
 * thread, and both paths write the same static state field. GetData also turns held buttons into
 * key codes sent through Keyboard, and Dispose clears the running flag and the device under the
 * lock before waking the thread so it exits.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.DirectX.DirectInput;
using System.Threading;
using System.Runtime.CompilerServices; 


namespace xRC
{
    /// <summary>
    /// Carries the joystick state read by the worker loop to InputReceived handlers.
    /// </summary>
    class InputArgs : EventArgs
    {
        public JoystickState state;
    }
    /// <summary>
    /// DirectInput wrapper to make accessing devices more easily
    /// </summary>
    class Input : IDisposable
    {       
        private Device mJoystick = null;
        private Control mParent;
        /// <summary>
        /// Cleared by Dispose, which ends this instance's worker loop.
        /// </summary>
        private bool bRunning = true;
        
        /// <summary>
        /// Static, so it is shared by every Input instance and holds whichever read happened last,
        /// from the worker thread or from Poll, GetState or GetData.
        /// </summary>
        public static JoystickState state = new JoystickState(); 
        
        /// <summary>
        /// Handed to the device by SetEventNotification and also set by Dispose, so a wake-up means
        /// either new input or shutdown.
        /// </summary>
        private AutoResetEvent eventInput;
        private Thread inputThread;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">Must not be null</param>
        public Input(Control parent)
        {
            if (parent == null)
                throw new Exception("Parent must not be null");
            mParent = parent;
        }

        /// <summary>
        /// The getter has side effects: it acquires and polls the device, and on an InputException
        /// it disposes the device and nulls the field, so the next InitDirectInput enumerates
        /// controllers again.
        /// </summary>
        public bool HasDevice
        {
            get
            {
                if (mJoystick == null)
                    return false;

                try
                {
                    mJoystick.Acquire();
                    mJoystick.Poll();
                }
                catch (InputException)
                {
                    mJoystick.Dispose();
                    mJoystick = null;
                    return false;
                }

                return true;
            }
        }

        public bool InitDirectInput()
        {
            // Repeat calls are no-ops while a device is open.
            if (mJoystick != null)
                return true;
            
            // Search for the attached Joystick
            foreach (DeviceInstance device in Manager.GetDevices(DeviceClass.GameControl, EnumDevicesFlags.AttachedOnly))
            {
                mJoystick = new Device(device.InstanceGuid);
                // Only the first attached game controller is used; the rest are ignored.
                break;
            }

            if (null == mJoystick)
                return false;

            // Preform setup.
            mJoystick.SetDataFormat(DeviceDataFormat.Joystick);
            // Exclusive plus Foreground means the device can be acquired only while the parent
            // window is in the foreground, which is why the read paths retry Acquire on
            // NotAcquired or InputLost.
            mJoystick.SetCooperativeLevel(mParent, CooperativeLevelFlags.Exclusive | CooperativeLevelFlags.Foreground);
            
            foreach (DeviceObjectInstance doi in mJoystick.Objects)
            {
                // The object id carries type bits, so only axis objects get the range; a centred
                // stick then reads about 0 on X, Y and Z.
                if ((doi.ObjectId & (int)DeviceObjectTypeFlags.Axis) != 0)
                {
                    mJoystick.Properties.SetRange(ParameterHow.ById, doi.ObjectId, new InputRange(-1000, +1000));
                    mJoystick.Properties.AxisModeAbsolute = true;
                }
            }

            // The event and thread are created once per instance; a later re-init after HasDevice
            // dropped the device reuses the same event below.
            if (inputThread == null && eventInput == null)
            {
                //Setup to run in a seperate thread
                eventInput = new AutoResetEvent(false);
                inputThread = new Thread(new ThreadStart(DIThread));
                inputThread.Start();
            }
            mJoystick.SetEventNotification(eventInput);
            
            return true;
        }   
        
        /// <summary>
        /// Opens the device on demand. It returns "No devices found" if none is attached, "No
        /// Input" when a read fails or X, Y and Z are all 0, and "Ready" otherwise. For example,
        /// X=-3, Y=0, Z=0 gives "Ready".
        /// </summary>
        public string Poll()
        {
            string retString = "No Input";
            
            if (null == mJoystick)
            {
                if(!InitDirectInput())
                    return "No devices found";
            }
            
            try
            {
                if (mJoystick != null)
                    mJoystick.Poll();
                
            }
            catch (InputException ex)
            {
                // Other InputException types are swallowed and the state read below still runs.
                if (ex is NotAcquiredException || ex is InputLostException)
                {
                    // Fails will be ignored
                    try { mJoystick.Acquire(); }
                    catch (InputException) { return retString; }
                }
            }

            try
            {
                if (mJoystick != null)
                    state = mJoystick.CurrentJoystickState;
            }
            catch (InputException)
            {
                return retString;
            }

            if (state.X != 0 || state.Y != 0 || state.Z != 0)
                retString = "Ready";
            
            return retString;
        }

        public event EventHandler InputReceived;

        /// <summary>
        /// Runs on the thread started by InitDirectInput. The loop ends when Dispose clears
        /// bRunning or when the device field is null at the loop check.
        /// </summary>
        public void DIThread()
        {
            if (null != mJoystick)
            {
                while (bRunning && mJoystick != null)
                {
                    // Blocks until the device signals new input or Dispose sets the event.
                    eventInput.WaitOne();
                    // Checked after waking, under the lock that Dispose holds while it clears the
                    // device, so a wake-up from Dispose ends the loop without polling.
                    lock (this)
                    {
                        if (!bRunning)
                            return;

                        try
                        {
                                mJoystick.Poll();
                                state = mJoystick.CurrentJoystickState;
                        }
                        catch (InputException)
                        {
                            // A failed read skips raising InputReceived for that wake-up and waits
                            // again.
                            continue;
                        }
                    }

                    // Built outside the lock, so handlers run on this worker thread, not the UI
                    // thread; a WinForms handler must marshal to its control before touching it.
                    InputArgs args = new InputArgs();
                    args.state = state;
                    if (InputReceived != null)
                        InputReceived(this, args);
                    
                }
            }    
        }

        /// <summary>
        /// Number of buttons on the given device
        /// </summary>
        public int NumButtons
        {
            get
            {
                if (mJoystick == null)
                    return 0;
                
                return mJoystick.Caps.NumberButtons;
            }

        }

        public int NumAxes
        {
            get
            {
                if (mJoystick == null)
                    return 0;

                // Fixed at 16 to match the 16 names built by EnumerateAxis, not read from the
                // device caps.
                return 16;
            }
        }

        public int NumPOVs
        {
            get
            {
                if (mJoystick == null)
                    return 0;

                // Four directions per point-of-view hat, matching EnumeratePOVs; 2 hats give 8.
                return mJoystick.Caps.NumberPointOfViews * 4;
            }
        }

        /// <summary>
        /// Returns an array of strings that represent the buttons on the given device.
        /// </summary>
        public string[] EnumerateButtons()
        {
            if (mJoystick == null)
                return null;

            int nButtons = mJoystick.Caps.NumberButtons;
            string[] arNames = new string[nButtons];
            for (int i = 0; i < nButtons; i++)
            {
                // Names are 1-based, so index 0 is "Button 1".
                arNames[i] = String.Format("Button {0}", i + 1);
            }
            return arNames;
        }

        public string[] EnumerateAxis()
        {
            if (mJoystick == null)
                return null;

            string[] arNames = new string[16];
            string[] arAxis = { "N", "NW", "W", "SW", "S", "SE", "E", "NE" };
         
            string sDirection = "Left";

            for (int j = 0; j < 2; j++)
            {
                for (int i = 0; i < 8; i++)
                {
                    // Index is j*8+i: j=1, i=2 gives index 10, "Right thumbstick: W".
                    arNames[j * 8 + i] = String.Format("{0} thumbstick: {1}", sDirection, arAxis[i]);
                }
                sDirection = "Right";
            }
            return arNames;
        }  
        
        public string[] EnumeratePOVs()
        {
             if (mJoystick == null)
                return null;
            
            int nPOVs = mJoystick.Caps.NumberPointOfViews;
             string[] arNames = new string[nPOVs*4];
             int offset = 0;
             for (int i = 0; i < nPOVs; i++)
             {
                 offset = 0;
                 // Hat i fills indices i*4 to i*4+3 in the order Up, Left, Down, Right; hat 1
                 // "Down" lands at index 6.
                 arNames[i * 4 + offset++] = String.Format("POV {0}: Up", i);
                 arNames[i * 4 + offset++] = String.Format("POV {0}: Left", i);
                 arNames[i * 4 + offset++] = String.Format("POV {0}: Down", i);
                 arNames[i * 4 + offset++] = String.Format("POV {0}: Right", i);
             }

            return arNames;
        }

        /// <summary>
        /// Like Poll, but it returns an empty string when no device is open instead of opening one,
        /// and any pressed button also counts as "Ready".
        /// </summary>
        public string GetState()
        {
            string retString = "No Input";

            if (null == mJoystick)
                return string.Empty;

            try
            {
                mJoystick.Poll();
                
            }
            catch (InputException ex)
            {
                if (ex is NotAcquiredException || ex is InputLostException)
                {
                    // Fails will be ignored
                    try { mJoystick.Acquire(); }
                    catch (InputException) { return retString; }
                }
            }

            // Get the device state.
            try
            {
                state = mJoystick.CurrentJoystickState;
            }
            catch (InputException)
            {
                // Ignored, state will be stale.
                return retString;
            }

            // Check for any movement of the joystick
            if (state.X != 0 || state.Y != 0 || state.Z != 0)
                retString = "Ready";

            foreach (byte b in state.GetButtons())
            {
                if (b != 0)
                {
                    retString = "Ready";
                    break;
                }
            }
            
            return retString;
        }

        /// <summary>
        /// Opens each attached controller only long enough to read its product name and then
        /// disposes it, leaving the device used by the rest of the class untouched.
        /// </summary>
        public string[] EnumerateDevices()
        {
            // Search for the attached Joystick
            List<string> deviceList = new List<string>();
            foreach (DeviceInstance device in Manager.GetDevices(DeviceClass.GameControl, EnumDevicesFlags.AttachedOnly))
            {
                Device dev = new Device(device.InstanceGuid);
                deviceList.Add(dev.DeviceInformation.ProductName);  
                dev.Dispose();
            
            }  
            
            return deviceList.ToArray();
           
        }

        /// <summary>
        /// Builds text like "Joystick: X:12 Y:-40 Z:0 Button:1 ", listing each pressed button by
        /// its 0-based index.
        /// </summary>
        public string GetData()
        {
            if (null == mJoystick)
                return string.Empty;

            string retString;

            try
            {
                mJoystick.Poll();
            }
            catch (InputException ex)
            {
                if (ex is NotAcquiredException || ex is InputLostException)
                {
                    // Fails will be ignored
                    try { mJoystick.Acquire(); }
                    catch (InputException) { return string.Empty; }
                }
            }

            // Get the device state.
            try
            {
                state = mJoystick.CurrentJoystickState;
            }
            catch (InputException)
            {
                // Ignored, state will be stale.
                return string.Empty;
            }

            retString = "Joystick: ";
            retString += "X:" + state.X + " ";
            retString += "Y:" + state.Y + " ";
            retString += "Z:" + state.Z + " ";

            byte[] buttons = state.GetButtons();
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i] != 0)
                {

                    // Buttons 0 to 4 also send virtual-key codes through Keyboard on every call
                    // while held, so a held button repeats once per GetData call; buttons from
                    // index 5 up are only listed.
                    if (i == 0)
                    {
                        Keyboard k = new Keyboard();
                        k.KeyPress(0x6D);//VK_SUBTRACT
                    }

                    if (i == 1)
                    {
                        Keyboard k = new Keyboard();
                        k.KeyPress(0x21);//VK_PRIOR (PageUp Key)
                    }

                    if (i == 2)
                    {
                        Keyboard k = new Keyboard();
                        k.KeyPress(0x22);//VK_NEXT (PageDown Key)
                    }

                    if (i == 3)
                    {
                        Keyboard k = new Keyboard();
                        k.KeyPress(0x6B);//VK_ADD
                    }

                    if (i == 4)
                    {
                        Keyboard k = new Keyboard();
                        // Only the control key gets a KeyRelease call, which keeps it down across
                        // the 'T' call to form the Ctrl+T chord.
                        k.KeyPress(0x11);//VK_CONTROL
                        k.KeyPress(0x54);//'T'
                        k.KeyRelease(0x11);

                        
                    }



                    retString += "Button:" + i + " ";
                }
            }

            return retString;
        }


        /// <summary>
        /// Cleanup
        /// </summary>
        public void Dispose()
        {
            // Same lock the worker loop takes after waking, so the loop cannot be polling the
            // device while it is unacquired and disposed here.
            lock (this)
            {
                bRunning = false;
                if (mJoystick != null)
                {
                    mJoystick.Unacquire();
                    mJoystick.Dispose();
                    mJoystick = null;
                }
            }
            // Set after the lock is released so the woken worker can take the lock, see bRunning
            // false and return; Dispose does not wait for that thread to finish.
            if(eventInput != null)
                eventInput.Set(); //To break out of the thread waiting room
        }

    }

    
}
