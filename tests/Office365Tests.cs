/*
 * Tests the Office 365 upload by pointing the app's Office365Address setting at a local temporary
 * folder, so the upload lands on disk where the tests can inspect it. Address rewrites the config
 * file and clears ConfigurationManager's cache before each session starts. SignIn fills the
 * sign-in boxes and presses the upload button. Three cases are covered: a successful upload of two
 * stores, a folder that cannot be created, and a sign-in that fails against a real https address.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace NorreRen.Tests
{
    public class Office365Tests
    {
        /// <summary>Points the Office 365 setting at an address, as App.config would.</summary>
        private static void Address(string address)
        {
            // If no config file exists yet, the code starts from a bare configuration element, so
            // the first run works on a clean output folder.
            string file = System.AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            XDocument config = File.Exists(file) ? XDocument.Load(file) : new XDocument(new XElement("configuration"));
            // Removing every appSettings element first leaves exactly one Office365Address entry,
            // whatever an earlier test wrote.
            config.Root.Elements("appSettings").Remove();
            config.Root.Add(new XElement("appSettings", new XElement("add", new XAttribute("key", "Office365Address"), new XAttribute("value", address))));
            config.Save(file);
            // ConfigurationManager keeps the parsed file cached. Setting the private cfg field of
            // its config system to null makes the next AppSettings read load the file again, and
            // the assertion below proves that it did.
            object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            system.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(system, null);
            Assert.Equal(address, ConfigurationManager.AppSettings["Office365Address"]);
        }

        /// <summary>
        /// The text boxes are set inside one Invoke on the UI thread. The click follows as a
        /// separate Invoke, which returns only after the handler and any message box it opens are
        /// done.
        /// </summary>
        private static void SignIn(Session s, string target)
        {
            s.Ui(() =>
            {
                s.Get<TextBox>("txtUserName").Text = "bob@example.com";
                s.Get<TextBox>("txtPassword").Text = "secret";
                s.Get<TextBox>("txtPST").Text = target;
            });
            s.Click("btnPstConvert");
        }

        [Fact]
        public void UploadMirrorsEverySourceIntoTheMailbox()
        {
            string dir = Session.Temp(), mailbox = Session.Temp();
            // The address is a plain folder path, so everything uploaded becomes files under
            // mailbox.
            Address(mailbox);
            using (Session s = new Session(false, ContactCalendarTests.Store(dir), ContactCalendarTests.Store(dir, "b.pst")))
            {
                SignIn(s, "Backup");
                s.Wait();
                Assert.StartsWith("Process completed successfully", s.LastMessage);
            }
            foreach (string source in new[] { "a", "b" })
            {
                // Each store appears under the target folder by its file name without the
                // extension, with its contents under Sub-folder.
                string top = Path.Combine(mailbox, "Backup", source, "Sub-folder");
                // Single also fails if the Inbox holds anything other than exactly one message
                // file.
                Assert.Contains("Report one", File.ReadAllText(Directory.GetFiles(Path.Combine(top, "Inbox"), "*.eml").Single()));
                Assert.Equal(2, Directory.GetFiles(Path.Combine(top, "Calendar"), "*.ics").Length);
            }
            // Contacts from both stores land in one shared Contacts folder: four files in all.
            Assert.Equal(4, Directory.GetFiles(Path.Combine(mailbox, "Contacts"), "*.vcf").Length);
        }

        [Fact]
        public void FolderThatCannotBeCreatedIsReportedAndTheStoreReleased()
        {
            string dir = Session.Temp(), mailbox = Session.Temp();
            Address(mailbox);
            Directory.CreateDirectory(Path.Combine(mailbox, "Backup", "a"));
            // A plain file named Sub-folder occupies the path where the upload needs a directory,
            // so creating that folder fails.
            File.WriteAllText(Path.Combine(mailbox, "Backup", "a", "Sub-folder"), "in the way");
            string store = Session.MailStore(dir);
            using (Session s = new Session(false, store))
            {
                SignIn(s, "Backup");
                s.Wait();
                Assert.Contains("Sub-folder", s.LastMessage);
                Assert.DoesNotContain("successfully", s.LastMessage);
                Assert.True(s.Ready);
                // This is checked while the window is still open, which proves the run closed the
                // store after the failure.
                Session.Released(store);
            }
        }

        [Fact]
        public void FailedSignInReportsAndLeavesTheWindowReady()
        {
            // A real https endpoint is used with made-up credentials, so the sign-in fails before
            // any worker starts.
            Address("https://outlook.office365.com/ews/exchange.asmx");
            using (Session s = new Session(false, Session.MailStore(Session.Temp())))
            {
                // No Wait here: the failure message is shown inside the click handler, and Click
                // returns only after the answerer has closed it.
                SignIn(s, "Backup");
                Assert.Contains("Unable to connect", s.LastMessage);
                Assert.Null(s.Get<System.Threading.Thread>("thConversion"));
                Assert.True(s.Ui(() => s.Get<Button>("btnPstConvert").Enabled && s.Get<Label>("lbllicense").Text == "#1887"));
            }
        }
    }
}
