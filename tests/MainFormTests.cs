using System.IO;
using System.Windows.Forms;
using Xunit;

namespace xRC.Tests
{
    [Collection("Pad")]
    public class MainFormTests
    {
        [Fact]
        public void ChosenProfileSendsItsKeysAndNoProfileSendsFixedKeys()
        {
            using (Pad pad = new Pad())
            {
                pad.Write(0);
                MainForm form = new MainForm();
                form.mProfilesFile = Path.Combine(pad.Folder, "profiles.xml");
                form.Show();
                try
                {
                    form.mNameBox.Text = "Racing";
                    form.mAddButton.PerformClick();
                    form.mInputList.SelectedIndex = 2;
                    form.OnKeyBoxKeyDown(form.mKeyBox, new KeyEventArgs(Keys.K));
                    Assert.Equal("K", form.mKeyBox.Text);

                    pad.Write(0, 2);
                    Assert.True(Pad.WaitFor(delegate { return pad.KeyLog().Contains("down 0x4B"); }));

                    form.mProfileBox.SelectedIndex = 0;
                    pad.Write(0, 1);
                    Assert.True(Pad.WaitFor(delegate { return pad.KeyLog().Contains("down 0x21"); }));
                }
                finally
                {
                    form.Close();
                }
            }
        }
    }
}
