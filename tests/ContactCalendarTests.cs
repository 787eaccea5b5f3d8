/*
 * Checks how contacts and calendar items in a source store come through three outputs: vCard, tgz
 * and PST. Store builds one store file holding an Inbox message, an IPF.Contact folder of two
 * vCards and an IPF.Appointment folder of two iCalendar events. Each test converts that store
 * through Session, either in one call or with Choose and Run, and then reads the output back,
 * using PersonalStorage.FromFile for PST.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using Xunit;

namespace NorreRen.Tests
{
    public class ContactCalendarTests
    {
        /// <summary>
        /// Builds a vCard 3.0 text. Every card carries the same second, work telephone number, so
        /// only the name, e-mail and cell number tell two cards apart.
        /// </summary>
        private static string Card(string n, string fn, string email, string tel)
        {
            return "BEGIN:VCARD\r\nVERSION:3.0\r\nN:" + n + "\r\nFN:" + fn + "\r\nEMAIL;TYPE=INTERNET:" + email + "\r\nTEL;TYPE=CELL:" + tel + "\r\nTEL;TYPE=WORK,VOICE:+1 555 0101\r\nEND:VCARD\r\n";
        }

        /// <summary>
        /// Builds one VEVENT inside a VCALENDAR with a fixed DTSTAMP. The start is a floating
        /// yyyyMMdd'T'HHmmss time, so "20240310T090000" is read back by ExtractMessage as 10 March
        /// 2024 09:00 for the item date.
        /// </summary>
        private static string Event(string uid, string start, string summary)
        {
            return "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//test//EN\r\nBEGIN:VEVENT\r\nUID:" + uid + "\r\nDTSTAMP:20240301T000000Z\r\nDTSTART:" + start + "\r\nSUMMARY:" + summary + "\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n";
        }

        /// <summary>A mail folder, a contact folder of two contacts and a calendar of two appointments.</summary>
        public static string Store(string dir, string name = "a.pst")
        {
            // Arguments after the store name pair an entry path with its content. The .class
            // entries give Contacts and Calendar their container class, while Inbox has none and
            // so is read as IPF.Note.
            return Session.Store(dir, name, "Inbox/1.eml", Session.Mail("Report one"),
                "Contacts/.class", "IPF.Contact", "Contacts/1.vcf", Card("Smith;Alice;;;", "Alice Smith", "alice@example.com", "+1 555 0100"),
                "Contacts/2.vcf", Card("Jones;Bob;;;", "Bob Jones", "bob@example.com", "+1 555 0200"),
                "Calendar/.class", "IPF.Appointment", "Calendar/1.ics", Event("e1@example.com", "20240310T090000", "Team meeting"),
                "Calendar/2.ics", Event("e2@example.com", "20240311T140000", "Review"));
        }

        [Fact]
        public void VCardWritesOnlyContactFolders()
        {
            string dir = Session.Temp();
            string dest = Session.Convert(12, dir, Store(dir));
            // Single fails the test unless the vCard run wrote exactly one file, so the Inbox mail
            // and the calendar must produce nothing.
            string file = Directory.GetFiles(dest, "*", SearchOption.AllDirectories).Single();
            Assert.Equal("Contacts.vcf", Path.GetFileName(file));
            // The text is split on BEGIN/END pairs, and only pieces holding an FN line count as
            // cards. Alice comes first because 1.vcf precedes 2.vcf.
            string[] cards = Regex.Matches(File.ReadAllText(file), "BEGIN:VCARD(.*?)END:VCARD", RegexOptions.Singleline).Cast<Match>().Select(m => m.Groups[1].Value).Where(c => c.Contains("FN:")).ToArray();
            Assert.Equal(2, cards.Length);
            Assert.Contains("FN:Alice Smith", cards[0]);
            Assert.Contains("EMAIL;TYPE=INTERNET:alice@example.com", cards[0]);
            Assert.Contains("TEL;TYPE=CELL:+1 555 0100", cards[0]);
            Assert.Contains("N:Jones;Bob;;;", cards[1]);
        }

        [Fact]
        public void TgzKeepsDatedEmlAndOneCalendarFileOfBothEventsAndReportsTheRefusedArchiver()
        {
            string dir = Session.Temp();
            string dest;
            using (Session s = new Session(false, Store(dir)))
            {
                // Choose(13, dir) picks the tgz output and returns the destination folder.
                dest = s.Choose(13, dir);
                s.Run();
                // The run must end with "Unlock failed!" and leave the form ready, and no .tar.gz
                // may be written, so the loose files in dest are what remains when the archiver
                // refuses.
                Assert.Equal("Unlock failed!", s.LastMessage);
                Assert.True(s.Ready);
            }
            string eml = Directory.GetFiles(dest, "Report one*.eml", SearchOption.AllDirectories).Single();
            // This compares instants. GetLastWriteTime gives local time and DateTimeOffset
            // attaches the local offset, so the file must carry 09:07 UTC on 5 March 2024 in any
            // time zone.
            Assert.Equal(new DateTimeOffset(2024, 3, 5, 9, 7, 0, TimeSpan.Zero), new DateTimeOffset(File.GetLastWriteTime(eml)));
            string ics = Directory.GetFiles(dest, "*.ics", SearchOption.AllDirectories).Single();
            // Both events go into one Calendar.ics named after the folder, not one file per event.
            Assert.Equal("Calendar.ics", Path.GetFileName(ics));
            string text = File.ReadAllText(ics);
            Assert.Contains("SUMMARY:Team meeting", text);
            Assert.Contains("SUMMARY:Review", text);
            Assert.Empty(Directory.GetFiles(dest, "*.tar.gz", SearchOption.AllDirectories));
        }

        [Fact]
        public void PstKeepsContactsAndAppointments()
        {
            string dir = Session.Temp();
            string pst;
            using (Session s = new Session(false, Store(dir)))
            {
                pst = s.Choose(1, dir);
                s.Run();
            }
            using (PersonalStorage store = PersonalStorage.FromFile(pst))
            {
                // The PST output nests each source under a folder named after its file without the
                // extension ("a" from a.pst), then under "Sub-folder", above the copied folders.
                FolderInfo top = store.RootFolder.GetSubFolder("a").GetSubFolder("Sub-folder");
                FolderInfo contacts = top.GetSubFolder("Contacts"), calendar = top.GetSubFolder("Calendar");
                Assert.Equal("IPF.Contact", contacts.ContainerClass);
                Assert.Equal("IPF.Appointment", calendar.ContainerClass);
                // Index 1 is Bob because GetContents returns items in ordinal name order, and the
                // items were numbered in the order they were added.
                MapiContact bob = (MapiContact)store.ExtractMessage(contacts.GetContents(0, 10)[1]).ToMapiMessageItem();
                Assert.Equal("bob@example.com", bob.ElectronicAddresses.Email1.EmailAddress);
                Assert.Equal(2, calendar.ContentCount);
                Assert.IsType<MapiCalendar>(store.ExtractMessage(calendar.GetContents(0, 10)[0]).ToMapiMessageItem());
            }
        }
    }
}
