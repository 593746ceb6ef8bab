// Stand-in for the DirectInput assembly of Managed DirectX and for the game controller itself,
// for machines with neither. Each file in the folder named by DIRECTINPUT_DEVICES is one attached
// controller: its file name is the product name, its text the button count, the POV-hat count,
// X, Y, Z and one value per button (non-zero is pressed). Writing new values presses buttons.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectInput
{
    public enum DeviceClass { GameControl }
    public enum EnumDevicesFlags { AttachedOnly }
    public enum DeviceDataFormat { Joystick }
    public enum ParameterHow { ById }

    [Flags]
    public enum CooperativeLevelFlags
    {
        Exclusive = 0x01,
        Foreground = 0x04
    }

    [Flags]
    public enum DeviceObjectTypeFlags
    {
        Axis = 0x03
    }

    public class InputException : Exception
    {
    }

    public class NotAcquiredException : InputException
    {
    }

    public class InputLostException : InputException
    {
    }

    public class DeviceInstance
    {
        public Guid InstanceGuid;
        public string ProductName;
        internal string mFile;
    }

    public class DeviceObjectInstance
    {
        public int ObjectId;
    }

    public class DeviceCaps
    {
        public int NumberButtons;
        public int NumberAxes;
        public int NumberPointOfViews;
    }

    public class InputRange
    {
        public InputRange(int min, int max)
        {
            Min = min;
            Max = max;
        }

        public int Min;
        public int Max;
    }

    public class DeviceProperties
    {
        internal Dictionary<int, InputRange> mRanges = new Dictionary<int, InputRange>();

        public void SetRange(ParameterHow how, int id, InputRange range)
        {
            mRanges[id] = range;
        }

        /// <summary>
        /// The pad file holds absolute positions, so the axes here are always absolute.
        /// </summary>
        public bool AxisModeAbsolute
        {
            set { }
        }
    }

    public class JoystickState
    {
        internal int mX;
        internal int mY;
        internal int mZ;
        internal byte[] mButtons = new byte[0];

        public int X { get { return mX; } }
        public int Y { get { return mY; } }
        public int Z { get { return mZ; } }

        public byte[] GetButtons()
        {
            return mButtons;
        }
    }

    public static class Manager
    {
        /// <summary>
        /// One controller per file in the DIRECTINPUT_DEVICES folder, in name order.
        /// </summary>
        public static List<DeviceInstance> GetDevices(DeviceClass deviceClass, EnumDevicesFlags flags)
        {
            List<DeviceInstance> devices = new List<DeviceInstance>();
            string folder = Environment.GetEnvironmentVariable("DIRECTINPUT_DEVICES");
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return devices;

            string[] files = Directory.GetFiles(folder);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                DeviceInstance device = new DeviceInstance();
                device.InstanceGuid = GuidOf(file);
                device.ProductName = Path.GetFileName(file);
                device.mFile = file;
                devices.Add(device);
            }
            return devices;
        }

        internal static Guid GuidOf(string file)
        {
            using (MD5 md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(file)));
            }
        }
    }

    public class Device : IDisposable
    {
        private const int ButtonType = 0x0C;

        private string mFile;
        private DeviceInstance mInformation;
        private DeviceProperties mProperties = new DeviceProperties();
        private bool bAcquired = false;
        private AutoResetEvent mEvent;
        private System.Threading.Timer mTimer;
        private string mLastValues;
        private int[] mValues;

        /// <summary>
        /// Only finds the controller's file: nothing is opened or started until Acquire.
        /// </summary>
        public Device(Guid instance)
        {
            foreach (DeviceInstance device in Manager.GetDevices(DeviceClass.GameControl, EnumDevicesFlags.AttachedOnly))
            {
                if (device.InstanceGuid == instance)
                {
                    mInformation = device;
                    mFile = device.mFile;
                }
            }
        }

        public DeviceInstance DeviceInformation
        {
            get { return mInformation; }
        }

        public DeviceProperties Properties
        {
            get { return mProperties; }
        }

        public void SetDataFormat(DeviceDataFormat format)
        {
        }

        public void SetCooperativeLevel(Control parent, CooperativeLevelFlags flags)
        {
        }

        public void SetEventNotification(AutoResetEvent notify)
        {
            mEvent = notify;
        }

        public DeviceCaps Caps
        {
            get
            {
                int[] values = ReadValues();
                DeviceCaps caps = new DeviceCaps();
                caps.NumberButtons = values[0];
                caps.NumberPointOfViews = values[1];
                caps.NumberAxes = 3;
                return caps;
            }
        }

        /// <summary>
        /// Axes X, Y and Z, then one object per button; the type sits in the low byte of the id
        /// and the instance number above it.
        /// </summary>
        public List<DeviceObjectInstance> Objects
        {
            get
            {
                List<DeviceObjectInstance> objects = new List<DeviceObjectInstance>();
                int nButtons = ReadValues()[0];
                for (int i = 0; i < 3 + nButtons; i++)
                {
                    DeviceObjectInstance doi = new DeviceObjectInstance();
                    doi.ObjectId = i < 3 ? AxisId(i) : ((i - 3) << 8) | ButtonType;
                    objects.Add(doi);
                }
                return objects;
            }
        }

        public void Acquire()
        {
            if (mFile == null || !File.Exists(mFile))
                throw new InputLostException();
            if (bAcquired)
                return;

            bAcquired = true;
            mLastValues = String.Join(" ", ReadValues());
            mTimer = new System.Threading.Timer(new TimerCallback(CheckFile), null, 20, 20);
        }

        public void Unacquire()
        {
            bAcquired = false;
            if (mTimer != null)
            {
                mTimer.Dispose();
                mTimer = null;
            }
        }

        public void Poll()
        {
            if (!bAcquired)
                throw new NotAcquiredException();
            if (!File.Exists(mFile))
            {
                Unacquire();
                throw new InputLostException();
            }
        }

        public JoystickState CurrentJoystickState
        {
            get
            {
                if (!bAcquired)
                    throw new NotAcquiredException();

                int[] values = ReadValues();
                JoystickState state = new JoystickState();
                state.mX = Clamp(values[2], 0);
                state.mY = Clamp(values[3], 1);
                state.mZ = Clamp(values[4], 2);
                state.mButtons = new byte[values[0]];
                for (int i = 0; i < values[0]; i++)
                {
                    state.mButtons[i] = (byte)(values[5 + i] != 0 ? 0x80 : 0);
                }
                return state;
            }
        }

        public void Dispose()
        {
            Unacquire();
        }

        private static int AxisId(int axis)
        {
            return (axis << 8) | (int)DeviceObjectTypeFlags.Axis;
        }

        private int Clamp(int value, int axis)
        {
            InputRange range;
            if (!mProperties.mRanges.TryGetValue(AxisId(axis), out range))
                return value;
            return Math.Max(range.Min, Math.Min(range.Max, value));
        }

        /// <summary>
        /// Reads the controller's file; a file caught half written keeps the values read before.
        /// </summary>
        private int[] ReadValues()
        {
            string[] parts;
            try
            {
                parts = File.ReadAllText(mFile).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            }
            catch (IOException)
            {
                throw new InputLostException();
            }

            int[] values = new int[parts.Length];
            bool bComplete = parts.Length >= 5;
            for (int i = 0; i < parts.Length; i++)
            {
                bComplete &= int.TryParse(parts[i], out values[i]);
            }
            if (bComplete && parts.Length >= 5 + values[0])
                mValues = values;
            if (mValues == null)
                throw new InputLostException();
            return mValues;
        }

        /// <summary>
        /// Timer callback: sets the event when the file's values differ from the last ones read.
        /// </summary>
        private void CheckFile(object unused)
        {
            AutoResetEvent notify = mEvent;
            try
            {
                string values = String.Join(" ", ReadValues());
                if (values != mLastValues && bAcquired)
                {
                    mLastValues = values;
                    if (notify != null)
                        notify.Set();
                }
            }
            catch (InputException)
            {
            }
        }
    }
}
