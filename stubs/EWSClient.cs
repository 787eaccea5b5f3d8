// Stand-in for Aspose.Email's Exchange Web Services client. The Office 365 server cannot be had
// here: an address that is a local folder is a stand-in mailbox whose folders are directories and
// whose items are files (.eml messages, .ics appointments, .vcf contacts in "Contacts"); any other
// address fails as an unreachable server would.
using System;
using System.IO;
using System.Net;
using Aspose.Email.Calendar;
using Aspose.Email.Mapi;

namespace Aspose.Email.Clients.Exchange
{
    public class ExchangeMailboxInfo
    {
        public string RootUri { get; set; }
    }

    public class ExchangeFolderInfo
    {
        public string Uri { get; set; }
    }
}

namespace Aspose.Email.Clients.Exchange.WebService
{
    public interface IEWSClient
    {
        ExchangeMailboxInfo GetMailboxInfo();
        ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName);
        ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName, object permissions, string folderClass);
        string AppendMessage(string folderUri, MailMessage message);
        string CreateContact(MapiContact contact);
        string CreateAppointment(Appointment appointment, string folderUri);
    }

    public static class EWSClient
    {
        /// <summary>
        /// The username and password are never checked here, whereas Aspose's client signs in to
        /// the Exchange server with them.
        /// </summary>
        public static IEWSClient GetEWSClient(string mailboxUri, string username, string password)
        {
            if (!Directory.Exists(mailboxUri))
                throw new WebException("Unable to connect to the remote server " + mailboxUri, WebExceptionStatus.ConnectFailure);
            return new FolderMailbox(mailboxUri);
        }

        private class FolderMailbox : IEWSClient
        {
            private readonly string root;
            public FolderMailbox(string root) { this.root = root; }

            public ExchangeMailboxInfo GetMailboxInfo() { return new ExchangeMailboxInfo { RootUri = root }; }

            public ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName)
            {
                string path = Path.Combine(parentFolderUri, folderName.Replace('\\', Path.DirectorySeparatorChar));
                Directory.CreateDirectory(path);
                return new ExchangeFolderInfo { Uri = path };
            }

            /// <summary>
            /// The permissions and folder class are ignored here, so the new folder has no class,
            /// whereas Aspose's EWS client creates the folder with the class it is given.
            /// </summary>
            public ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName, object permissions, string folderClass)
            {
                return CreateFolder(parentFolderUri, folderName);
            }

            public string AppendMessage(string folderUri, MailMessage message)
            {
                string path = NewItem(folderUri, ".eml");
                message.Save(path, SaveOptions.DefaultEml);
                return path;
            }

            public string CreateContact(MapiContact contact)
            {
                string path = NewItem(CreateFolder(root, "Contacts").Uri, ".vcf");
                File.WriteAllText(path, contact.Text);
                return path;
            }

            public string CreateAppointment(Appointment appointment, string folderUri)
            {
                string path = NewItem(folderUri, ".ics");
                File.WriteAllText(path, appointment.Text);
                return path;
            }

            private static string NewItem(string folderUri, string extension)
            {
                return Path.Combine(folderUri, (Directory.GetFiles(folderUri).Length + 1).ToString("D6") + extension);
            }
        }
    }
}
