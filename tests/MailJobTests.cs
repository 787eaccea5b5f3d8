/*
 * Checks the mail outputs (EML, EMLX, MSG, HTML, MHTML, MBOX and PST) along with how runs name
 * files, report failures, stop early and limit trial use. Each test builds stores through Session,
 * picks an output by its index with Choose or Convert, runs the form and reads the files back with
 * MimeKit, MsgReader or PersonalStorage. Some tests also click the form's buttons or set its
 * naming combo box, and one calls the private SetName method through reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Storage.Pst;
using MimeKit;
using Xunit;

namespace NorreRen.Tests
{
    public class MailJobTests
    {
        private static string[] Files(string dest, string pattern)
        {
            return Directory.GetFiles(dest, pattern, SearchOption.AllDirectories).OrderBy(f => f).ToArray();
        }

        [Fact]
        public void EmlWritesOneFilePerMessageNamedBySetName()
        {
            string dest = Session.Convert(3);
            string inbox = Path.Combine(dest, "a.pst", "Sub-folder", "Inbox");
            // With the default pattern a name is the subject, then day_month_year of the message
            // date. Files land under dest, then the store file name, then "Sub-folder", then the
            // folder path.
            Assert.True(File.Exists(Path.Combine(inbox, "Report one_5_3_2024.eml")));
            Assert.True(File.Exists(Path.Combine(inbox, "Report two_6_3_2024.eml")));
            // Plan lives in Inbox/Projects, so subfolders become nested directories, and its
            // attachment must survive the EML export.
            MimeMessage plan = MimeMessage.Load(Path.Combine(inbox, "Projects", "Plan_7_3_2024.eml"));
            Assert.Equal("plan.txt", plan.Attachments.OfType<MimePart>().Single().FileName);
        }

        [Fact]
        public void EmlxWritesEmlxFiles()
        {
            string dest = Session.Convert(4);
            // Three messages are expected: Report one and Report two in Inbox, and Plan in
            // Inbox/Projects.
            Assert.Equal(3, Files(dest, "*.emlx").Length);
            Assert.Equal("Report one", MimeMessage.Load(Files(dest, "Report one*.emlx").Single()).Subject);
        }

        [Fact]
        public void SameNameGetsTheItemNumber()
        {
            string dir = Session.Temp();
            // Both messages have the same subject and date, so SetName gives them the same name.
            string store = Session.Store(dir, "a.pst", "Inbox/1.eml", Session.Mail("Same"), "Inbox/2.eml", Session.Mail("Same"));
            string dest = Session.Convert(3, dir, store);
            string[] names = Files(dest, "*.eml").Select(Path.GetFileName).ToArray();
            // The first item keeps the plain name. The second gets "(" and its item number, 2,
            // before the extension.
            Assert.Equal(new[] { "Same_5_3_2024(2.eml", "Same_5_3_2024.eml" }, names);
            // EMLX runs on a fresh destination from the same store and must name duplicates the
            // same way.
            dest = Session.Convert(4, Session.Temp(), store);
            names = Files(dest, "*.emlx").Select(Path.GetFileName).ToArray();
            Assert.Equal(new[] { "Same_5_3_2024(2.emlx", "Same_5_3_2024.emlx" }, names);
        }

        [Fact]
        public void MsgWritesOutlookMessages()
        {
            string dest = Session.Convert(2);
            Assert.Equal(3, Files(dest, "*.msg").Length);
            // MsgReader opens the .msg, so the file must be an Outlook message it can parse, with
            // subject, sender and attachment.
            using (var msg = new MsgReader.Outlook.Storage.Message(Files(dest, "Plan*.msg").Single()))
            {
                Assert.Equal("Plan", msg.Subject);
                Assert.Equal("alice@example.com", msg.Sender.Email);
                Assert.Equal("plan.txt", msg.Attachments.OfType<MsgReader.Outlook.Storage.Attachment>().Single().FileName);
            }
        }

        [Fact]
        public void HtmlPutsTheHeaderBlockBeforeTheBody()
        {
            string dest = Session.Convert(7);
            // If this fails, the message lists every file written, to show what the run produced
            // instead.
            Assert.True(Files(dest, "Plan*.html").Length == 1, string.Join("|", Files(dest, "*")));
            string html = File.ReadAllText(Files(dest, "Plan*.html").Single());
            // The header block is one run of lines joined by <BR>: Date, From, To, Subject, and an
            // Attachment line in which each name is followed by ';'.
            Assert.Matches("Date: .*<BR>From: .*alice@example.com.*<BR>To: .*bob@example.com.*<BR>Subject: Plan<BR>Attachment: plan.txt;<BR>", html);
            Assert.True(html.IndexOf("Attachment:") < html.IndexOf("See the plan."));
            // No .msg may remain beside the HTML.
            Assert.Empty(Files(dest, "*.msg"));
        }

        [Fact]
        public void MhtmlWritesMimeHtml()
        {
            string dest = Session.Convert(8);
            MimeMessage mhtml = MimeMessage.Load(Files(dest, "Plan*.mhtml").Single());
            // The MHTML must be multipart/related, with the HTML body as the first part and the
            // attachment as the last MIME part.
            Multipart related = Assert.IsAssignableFrom<Multipart>(mhtml.Body);
            Assert.Equal("related", related.ContentType.MediaSubtype);
            Assert.Contains("See the plan.", ((TextPart)related[0]).Text);
            Assert.Equal("plan.txt", related.OfType<MimePart>().Last().FileName);
        }

        [Fact]
        public void MboxWritesOneQuotedMboxPerFolder()
        {
            string dir = Session.Temp();
            // The body exercises mbox quoting. "From here on" starts a line with "From ", ">From
            // there" is already quoted, and "From: not a header" has a colon rather than a space
            // after From.
            string store = Session.Store(dir, "a.pst", "Inbox/1.eml", Session.Mail("One", body: "From here on\n>From there\nFrom: not a header"),
                "Inbox/2.eml", Session.Mail("Two"));
            string dest = Session.Convert(6, dir, store);
            string mbox = File.ReadAllText(Files(dest, "*.mbox").Single());
            Assert.Equal(2, mbox.Split('\n').Count(l => l.StartsWith("From alice@example.com ")));
            // This expects mboxrd escaping: a line matching >*From followed by a space gains one
            // '>'. So "From here on" becomes ">From here on" and ">From there" becomes ">>From
            // there", while "From: not a header" is left as it is.
            Assert.Contains("\n>From here on\n>>From there\nFrom: not a header\n", mbox);
        }

        [Fact]
        public void PstWritesOneStoreWithAFolderPerSource()
        {
            string dir = Session.Temp();
            string a = Session.MailStore(dir), b = Session.MailStore(dir, "b.pst");
            string pst;
            using (Session s = new Session(false, a, b))
            {
                pst = s.Choose(1, dir);
                // For PST the destination is the file out.pst in the chosen folder, not a
                // directory.
                Assert.Equal(Path.Combine(dir, "out.pst"), pst);
                s.Run();
            }
            using (PersonalStorage store = PersonalStorage.FromFile(pst))
            {
                // Each source becomes a top-level folder named after its file without the
                // extension, in source order.
                Assert.Equal(new[] { "a", "b" }, store.RootFolder.GetSubFolders().Select(f => f.DisplayName));
                FolderInfo inbox = store.RootFolder.GetSubFolder("b").GetSubFolder("Sub-folder").GetSubFolder("Inbox");
                // Inbox holds its own 2 items. Plan is counted in Projects, not here.
                Assert.Equal(2, inbox.ContentCount);
                MailMessage plan = store.ExtractMessage(inbox.GetSubFolder("Projects").GetContents(0, 10)[0]).ToMailMessage(null);
                Assert.Equal("Plan", plan.Subject);
                // The attachment must survive the store and the conversion back into a
                // MapiMessage.
                Assert.Equal("plan.txt", Aspose.Email.Mapi.MapiMessage.FromMailMessage(plan).Attachments.Single().FileName);
            }
        }

        [Fact]
        public void PstNamesASourceThatFailsToOpenAndKeepsTheOthers()
        {
            string dir = Session.Temp();
            string a = Session.MailStore(dir), b = Session.MailStore(dir, "b.pst");
            string pst;
            using (Session s = new Session(false, a, b))
            {
                pst = s.Choose(1, dir);
                // b is overwritten after Choose but before Run, so the failure only shows when the
                // run opens it.
                File.WriteAllText(b, "not a store");
                s.Run();
                // The report starts with a header line, then the failing source's path followed by
                // ": " and the error, with lines joined by \r\n.
                Assert.StartsWith("These sources could not be converted:\r\n" + s.Form.srcMboxFiles[1] + ": ", s.LastMessage);
            }
            using (PersonalStorage store = PersonalStorage.FromFile(pst))
                Assert.Equal(2, store.RootFolder.GetSubFolder("a").GetSubFolder("Sub-folder").GetSubFolder("Inbox").ContentCount);
        }

        [Fact]
        public void FolderThatCannotBeWrittenIsReportedAndTheStoreReleased()
        {
            string dir = Session.Temp();
            string store = Session.MailStore(dir);
            using (Session s = new Session(false, store))
            {
                string dest = s.Choose(3, dir);
                Directory.CreateDirectory(Path.Combine(dest, "a.pst"));
                // A plain file named Sub-folder sits where the export needs a directory, so
                // creating that folder fails.
                File.WriteAllText(Path.Combine(dest, "a.pst", "Sub-folder"), "in the way");
                s.Run();
                Assert.Contains("Sub-folder", s.LastMessage);
                Assert.DoesNotContain("Successfully", s.LastMessage);
                Assert.True(s.Ready);
                // Session.Released checks that the source store is no longer held open after the
                // failure.
                Session.Released(store);
            }
        }

        [Fact]
        public void StopAnsweredYesEndsTheRunBetweenItems()
        {
            string dir = Session.Temp();
            // The store holds 300 messages, enough that the run is still going when Stop is
            // clicked.
            using (Session s = new Session(false, Session.Inbox(dir, 300)))
            {
                string dest = s.Choose(3, dir);
                s.Click("cmdConvert");
                // Polls until the first .eml appears, so Stop is only clicked after the run has
                // written something.
                while (!Directory.Exists(dest) || Files(dest, "*.eml").Length == 0)
                    System.Threading.Thread.Sleep(10);
                // Stop is answered yes, so the run ends early with between 1 and 299 files and
                // still reports success.
                s.Click("cmdStop");
                s.Wait();
                Assert.InRange(Files(dest, "*.eml").Length, 1, 299);
                Assert.Equal("emails exported successfully!\nDestination: " + dest, s.LastMessage);
            }
        }

        [Fact]
        public void TrialWritesAtMost25ItemsAFolderThenAsksToBuy()
        {
            string dir = Session.Temp();
            // The first argument true starts in trial mode. With 30 messages in one folder, only
            // 25 may be written before the buy prompt.
            using (Session s = new Session(true, Session.Inbox(dir, 30)))
            {
                string dest = s.Choose(3, dir);
                s.Run();
                Assert.Equal(25, Files(dest, "*.eml").Length);
                Assert.StartsWith("You can remove demo.", s.LastMessage);
            }
        }

        [Fact]
        public void SetNameFollowsTheChosenPattern()
        {
            string dir = Session.Temp();
            string path = Path.Combine(dir, "m.eml");
            DateTimeOffset local = new DateTimeOffset(new DateTime(2024, 3, 5, 9, 7, 0, DateTimeKind.Local));
            // The date is built in local time and written as an RFC 5322 Date with the local
            // offset, for example "Tue, 05 Mar 2024 09:07:00 +0100". The offset's sign is added by
            // hand because TimeSpan's hhmm format drops it, so -05:00 becomes "-0500".
            string date = local.ToString("ddd, dd MMM yyyy HH:mm:ss ", System.Globalization.CultureInfo.InvariantCulture) + (local.Offset < TimeSpan.Zero ? "-" : "+") + local.Offset.ToString("hhmm");
            // The subject "Q: a/b" contains ':' and '/', and both become '_' in the expected names
            // ("Q_ a_b").
            File.WriteAllText(path, Session.Mail("Q: a/b", date));
            MailMessage message = MailMessage.Load(path);
            // This second message has no From and no Subject, only To, Date and a body.
            File.WriteAllText(path, "To: bob@example.com\nDate: " + date + "\n\nno subject\n");
            MailMessage bare = MailMessage.Load(path);
            using (Session s = new Session(false, Session.MailStore(dir)))
            {
                // SetName is private, so it is reached by reflection. It takes the message and an
                // item number, 7 here.
                MethodInfo setName = typeof(frmMainControl).GetMethod("SetName", BindingFlags.Instance | BindingFlags.NonPublic);
                string from = "_Alice Smith_ _alice@example.com_";
                string[] expected = { "Q_ a_b_5_3_2024", from + "_Q_ a_b_2024_3_5", from + "_Q_ a_b_5_3_2024", "5_3_2024_" + from + "_Q_ a_b",
                    "2024_3_5_9_7_0_" + from + "_Q_ a_b", "2024_3_5_97", from + "_2024_3_5_97", "3_5_2024_Q_ a_b_" + from,
                    "2024_3_5_" + from + "_Q_ a_b", "7" };
                for (int i = 0; i < expected.Length; i++)
                {
                    s.Ui(() => s.Get<ComboBox>("cbNameConventionFormat").SelectedIndex = i);
                    Assert.Equal(expected[i], setName.Invoke(s.Form, new object[] { message, 7 }));
                }
                s.Ui(() => s.Get<ComboBox>("cbNameConventionFormat").SelectedIndex = 1);
                // With no sender and no subject, pattern 1 keeps only the underscores that would
                // surround them, then year_month_day: "__2024_3_5".
                Assert.Equal("__2024_3_5", setName.Invoke(s.Form, new object[] { bare, 7 }));
            }
        }
    }
}
