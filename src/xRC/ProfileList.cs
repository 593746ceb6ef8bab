/*
 * Holds a list of profiles that are looked up by name without regard to case. The whole list is
 * written and read as XML through XmlSerializer, which stores the public mProfiles field. Adding a
 * profile whose name already exists replaces that profile in place. Load never throws: a missing
 * or unreadable file gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace xRC
{
    public class ProfileList
    {
        public void AddProfile(Profile profile)
        {
            bool bAlreadyExist=false;
            int i=0;
            foreach (Profile pf in mProfiles)
            {
                if (String.Compare(pf.Name,profile.Name,true)==0)
                {
                    // Replacing keeps the old position. The break must follow at once, because
                    // changing the list while the foreach runs would make its next step throw.
                    mProfiles[i] = profile;
                    bAlreadyExist = true;
                    break;
                }
                i++;
            }
            if (bAlreadyExist == false)
            {
                mProfiles.Add(profile);
            }
        }

        /// <summary>
        /// Puts a new element holding the given text under the document's second top-level node.
        /// The document therefore needs at least two such nodes, for example a declaration followed
        /// by the root.
        /// </summary>
        private void AddAttribute(ref XmlDocument xmlDoc, string name, string value)
        {
            // Create new element object and append text value using nodes
            XmlText text;
            XmlElement newElem = xmlDoc.CreateElement("", name, "");
            text = xmlDoc.CreateTextNode(value);

            newElem.AppendChild(text);

            // Append entire node to node list
            xmlDoc.ChildNodes.Item(1).AppendChild(newElem);
        }

        // Write profile list to an XML file using serialization
        public void Save(string filename)
        {
            FileStream fs = new FileStream(filename, System.IO.FileMode.Create);
            XmlWriter writer = System.Xml.XmlWriter.Create(fs);

            XmlSerializer xmlSrl = new XmlSerializer(this.GetType());

            xmlSrl.Serialize(writer, this);

            fs.Close();
        }

        // Read profile list from an XML file using serialization
        public static ProfileList Load(string filename)
        {
            ProfileList profiles = new ProfileList();

            // Any failure, from a missing file to malformed XML, is swallowed, and the empty list
            // made above is returned.
            try
            {
                // The file is closed also when it can't be read.
                using (FileStream fs = new FileStream(filename, System.IO.FileMode.Open))
                {
                    XmlReader reader = System.Xml.XmlReader.Create(fs);
                    XmlSerializer xmlSrl = new XmlSerializer(profiles.GetType());

                    profiles = (ProfileList)xmlSrl.Deserialize(reader);
                }
            }
            catch (Exception)
            {
            }

            return profiles;
        }

        public void DeleteProfile(String profile_name)
        {
            foreach (Profile p in mProfiles)
            {
                if (String.Compare(p.Name, profile_name, true) == 0)
                {
                    // Only the first case-insensitive match is removed. Breaking right after
                    // Remove stops the foreach from stepping on the changed list.
                    mProfiles.Remove(p);
                    break;
                }
            }
        }

        public Profile GetProfile(String profile_name)
        {
            // Stays null when no name matches. For example, "default" finds a profile named
            // "Default".
            Profile ret = null;
            foreach (Profile p in mProfiles)
            {
                if (String.Compare(p.Name, profile_name, true) == 0)
                {
                    ret = p;
                    break;
                }
            }
            return ret;
        }

        public String[] ProfileNames
        {
            get
            {
                // Builds a new array in list order on each read, so changing the array leaves the
                // profiles untouched.
                List<String> list = new List<String>();
                foreach (Profile p in mProfiles)
                {
                    list.Add(p.Name);
                }
                return list.ToArray();
            }
        }

        public List<Profile> mProfiles = new List<Profile>();
    }
}
