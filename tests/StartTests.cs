/*
 * Covers the window's state before any run: the folder list built from a store, the number of
 * formats per edition, and the controls shown for upload versus file output. It also checks the
 * close question and the warning when starting without a destination. Each test opens its own
 * Session on a fresh temporary store.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace NorreRen.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartListsEveryFolderAndTheEditionsFormats()
        {
            string dir = Session.Temp();
            string store = Session.MailStore(dir);
            using (Session trial = new Session(true, store))
            {
                List<string> paths = trial.Form.ListSelectedPath;
                // The list uses full paths with backslashes. Each folder is followed by its item
                // count in brackets, and the store's root appears as Sub-folder(0).
                string source = Path.GetFullPath(store).Replace('/', '\\');
                // Inbox(2) and Projects(1) match the two and one messages that MailStore writes.
                Assert.Contains(source + "\\Sub-folder(0)\\Inbox(2)", paths);
                Assert.Contains(source + "\\Sub-folder(0)\\Inbox(2)\\Projects(1)", paths);
                // The trial edition offers 4 formats and the full edition 14, from the same store.
                Assert.Equal(4, trial.Ui(() => trial.Get<ComboBox>("cmbDestFormat").Items.Count));
            }
            using (Session full = new Session(false, store))
                Assert.Equal(14, full.Ui(() => full.Get<ComboBox>("cmbDestFormat").Items.Count));
        }

        [Fact]
        public void FormatChoiceSwitchesBetweenSignInAndDestination()
        {
            using (Session s = new Session(false, Session.MailStore(Session.Temp())))
            {
                // Index 0 shows these sign-in and upload controls and hides Browse; index 3 does
                // the opposite.
                string[] office365 = { "txtUserName", "txtPassword", "lblForUpload", "btnPstConvert", "btnPstAbort" };
                foreach (string name in office365)
                    Assert.True(s.Ui(() => s.Get<Control>(name).Visible), name);
                Assert.False(s.Ui(() => s.Get<Control>("btnBrowse").Visible));

                s.Ui(() => s.Get<ComboBox>("cmbDestFormat").SelectedIndex = 3);
                foreach (string name in office365)
                    Assert.False(s.Ui(() => s.Get<Control>(name).Visible), name);
                Assert.True(s.Ui(() => s.Get<Control>("txtPST").Visible && s.Get<Control>("btnBrowse").Visible));

                // Switching back checks that the change is undone and not merely applied once.
                s.Ui(() => s.Get<ComboBox>("cmbDestFormat").SelectedIndex = 0);
                foreach (string name in office365)
                    Assert.True(s.Ui(() => s.Get<Control>(name).Visible), name);
                Assert.False(s.Ui(() => s.Get<Control>("btnBrowse").Visible));
            }
        }

        [Fact]
        public void CloseQuestionKeepsTheWindowOnNo()
        {
            using (Session s = new Session(false, Session.MailStore(Session.Temp())))
            {
                // Answering No to the close question must keep the window open, with exactly one
                // message box asked. Dispose later resets the answer to Yes so the window can
                // close.
                s.Answer = DialogResult.No;
                s.Ui(() => s.Form.Close());
                Assert.True(s.Ui(() => s.Form.Visible));
                Assert.Single(s.Messages);
            }
        }

        [Fact]
        public void StartWithoutDestinationWarnsAndStartsNothing()
        {
            using (Session s = new Session(false, Session.MailStore(Session.Temp())))
            {
                // Index 3 is a file format with an empty destination box. Starting then shows
                // message #14547 and leaves thConversion null.
                s.Ui(() => s.Get<ComboBox>("cmbDestFormat").SelectedIndex = 3);
                s.Click("cmdConvert");
                Assert.Null(s.Get<System.Threading.Thread>("thConversion"));
                Assert.Equal("#14547", s.LastMessage);
            }
        }
    }
}
