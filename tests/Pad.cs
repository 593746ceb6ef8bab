using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace xRC.Tests
{
    /// <summary>
    /// A temporary pad folder and key log, named in DIRECTINPUT_DEVICES and USER32_KEYLOG.
    /// </summary>
    class Pad : IDisposable
    {
        private string mFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public Pad()
        {
            Directory.CreateDirectory(Path.Combine(mFolder, "pads"));
            Environment.SetEnvironmentVariable("DIRECTINPUT_DEVICES", Path.Combine(mFolder, "pads"));
            Environment.SetEnvironmentVariable("USER32_KEYLOG", Path.Combine(mFolder, "keys.log"));
        }

        public string PadFile
        {
            get { return Path.Combine(mFolder, "pads/Gamepad"); }
        }

        public string Folder
        {
            get { return mFolder; }
        }

        /// <summary>
        /// Writes a pad with 10 buttons and 1 hat, stick at (x, 0, 0), the given buttons pressed.
        /// </summary>
        public void Write(int x, params int[] pressed)
        {
            int[] buttons = new int[10];
            foreach (int b in pressed)
                buttons[b] = 1;
            File.WriteAllText(PadFile, "10 1 " + x + " 0 0 " + String.Join(" ", buttons));
        }

        public string KeyLog()
        {
            string file = Path.Combine(mFolder, "keys.log");
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        /// <summary>
        /// Waits up to five seconds for the condition, handling window messages meanwhile.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(5);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return condition();
        }

        public void Dispose()
        {
            Directory.Delete(mFolder, true);
        }
    }
}
