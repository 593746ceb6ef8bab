using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using Xunit;

namespace xRC.Tests
{
    public class ProfileTests
    {
        private static Profile NewProfile(string name)
        {
            Profile profile = new Profile(name, 10);
            profile.GetKeyMap()[2] = new KeyStroke();
            profile.GetKeyMap()[2].mKeyCode = 0x4B;
            profile.GetKeyMap()[2].mModifier = (int)KeyStroke.ModifierKey.CTRL;
            return profile;
        }

        private static void AssertKeyMap(Profile profile)
        {
            Assert.Equal(10, profile.GetKeyMap().Length);
            Assert.Null(profile.GetKeyMap()[0]);
            Assert.Equal(0x4B, profile.GetKeyMap()[2].mKeyCode);
            Assert.Equal((int)KeyStroke.ModifierKey.CTRL, profile.GetKeyMap()[2].mModifier);
        }

        [Fact]
        public void AddReplacesSameNameInAnyCaseAtItsPlace()
        {
            ProfileList list = new ProfileList();
            list.AddProfile(new Profile("Racing", 10));
            list.AddProfile(new Profile("Flying", 10));
            Profile replacement = new Profile("RACING", 12);
            list.AddProfile(replacement);
            Assert.Equal(new string[] { "RACING", "Flying" }, list.ProfileNames);
            Assert.Same(replacement, list.GetProfile("racing"));
            Assert.Null(list.GetProfile("Sailing"));
            list.DeleteProfile("flying");
            Assert.Equal(new string[] { "RACING" }, list.ProfileNames);
        }

        [Fact]
        public void SavedListLoadsWithKeyMapAndMissingFileLoadsEmpty()
        {
            string file = Path.GetTempFileName();
            ProfileList list = new ProfileList();
            list.AddProfile(NewProfile("Racing"));
            list.Save(file);
            ProfileList loaded = ProfileList.Load(file);
            File.Delete(file);
            AssertKeyMap(loaded.GetProfile("Racing"));
            Assert.Empty(ProfileList.Load(file).mProfiles);
        }

        [Fact]
        public void ProfileSavedTwiceToOneFileReadsBack()
        {
            string file = Path.GetTempFileName();
            Profile profile = NewProfile("Racing");
            profile.ProfileColor = Color.Red;
            profile.Save(file);
            profile.Save(file);
            Profile loaded;
            using (FileStream fs = File.OpenRead(file))
            {
                loaded = (Profile)new XmlSerializer(typeof(Profile)).Deserialize(fs);
            }
            File.Delete(file);
            Assert.Equal("Racing", loaded.Name);
            Assert.Equal(Color.Red, loaded.ProfileColor);
            AssertKeyMap(loaded);
        }
    }
}
