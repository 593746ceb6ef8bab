using System.Drawing;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace xRC
{
    /// <summary>
    /// Written and read with XmlSerializer, so it keeps a public parameterless constructor, and its
    /// public fields and read/write properties, less those marked XmlIgnore, make up the saved data.
    /// </summary>
    public class Profile
    {
        /// <summary>
        /// Used by XmlSerializer. The key map stays null and the button count stays zero until they
        /// are set.
        /// </summary>
        public Profile()
        {
            mName = "Default";
        }

        public Profile(string name, int numButtons)
        {
            mNumButtons = numButtons;
            mName = name;
            // One key map entry per button. Every entry starts null.
            mKeyMap = new KeyStroke[numButtons];
        }

        public KeyStroke[] GetKeyMap()
        {
            return mKeyMap;
        }

        public string Name
        {
            set { mName = value;}
            get { return mName; }
        }

        [XmlIgnore]
        public Color ProfileColor
        {
            set { mColor = value; }
            get { return mColor; }
        }

        /// <summary>
        /// The color as saved: Color has no settable properties, so XmlSerializer keeps its text.
        /// </summary>
        [XmlElement("ProfileColor")]
        public string ProfileColorText
        {
            set { mColor = (Color)new ColorConverter().ConvertFromInvariantString(value); }
            get { return new ColorConverter().ConvertToInvariantString(mColor); }
        }

        public int NumButtons
        {
            set { mNumButtons = value; }
            get { return mNumButtons; }
        }
    
        public void Save(string filename)
        {
            // Create mode truncates an existing file, so it holds only this profile.
            FileStream fs = new FileStream(filename, System.IO.FileMode.Create);
            XmlWriter writer = System.Xml.XmlWriter.Create(fs);
            XmlSerializer xmlSrl = new XmlSerializer(this.GetType());
            xmlSrl.Serialize(writer, this);
            fs.Close();
        }

        public string mName;
        public string mDeviceName;

        [XmlIgnore]
        public Color mColor;
        
        private int mNumButtons;

        public KeyStroke[] mKeyMap;
    }
}
