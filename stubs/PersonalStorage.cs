// Stand-in for the Aspose.Email store classes. A real PST/OST reader and writer would outgrow its
// callers, so a store here is a plain ZIP file:
//   - each folder is a directory ("Inbox/", "Inbox/Projects/"); the root folder is the ZIP's root
//     and has an empty name;
//   - "<folder>/.class" holds the folder's container class (IPF.Contact, IPF.Appointment, ...);
//     a folder without one is IPF.Note;
//   - every other file in a folder is one item, in name order: "*.eml" a MIME message, "*.vcf" a
//     contact (vCard), "*.ics" an appointment (iCalendar);
//   - ".name" at the root holds the store's display name.
// So `cd export && zip -r ../mail.pst Inbox Contacts` makes a store from folders of such files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Aspose.Email.Mapi;
using MimeKit;

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion { Unicode }

    public class MessageInfo
    {
        internal readonly string EntryName;
        internal MessageInfo(string entryName) { EntryName = entryName; }
    }

    public class MessageInfoCollection : List<MessageInfo>
    {
        internal MessageInfoCollection(IEnumerable<MessageInfo> items) : base(items) { }
    }

    public class PersonalStorageStore
    {
        private readonly PersonalStorage pst;
        internal PersonalStorageStore(PersonalStorage pst) { this.pst = pst; }
        /// <summary>
        /// The name is only written as a .name entry, and FromFile never reads it back, so the root
        /// folder's name stays empty. Aspose's store records the display name on the store itself.
        /// </summary>
        public void ChangeDisplayName(string name) { pst.Write(".name", Encoding.UTF8.GetBytes(name)); }
    }

    public class PersonalStorage : IDisposable
    {
        private readonly ZipArchive zip;
        public FolderInfo RootFolder { get; private set; }
        public PersonalStorageStore Store { get; private set; }

        private PersonalStorage(ZipArchive zip)
        {
            this.zip = zip;
            RootFolder = new FolderInfo(this, string.Empty, string.Empty, "IPF.Note");
            Store = new PersonalStorageStore(this);
        }

        /// <summary>
        /// The version argument is ignored here, while Aspose's Create uses it to choose the PST
        /// file format.
        /// </summary>
        public static PersonalStorage Create(string path, FileFormatVersion version)
        {
            return new PersonalStorage(new ZipArchive(new FileStream(path, FileMode.Create), ZipArchiveMode.Create));
        }

        public static PersonalStorage FromFile(string path)
        {
            PersonalStorage pst = new PersonalStorage(new ZipArchive(File.OpenRead(path), ZipArchiveMode.Read));
            foreach (ZipArchiveEntry entry in pst.zip.Entries)
            {
                int slash = entry.FullName.LastIndexOf('/');
                FolderInfo folder = pst.RootFolder;
                foreach (string name in entry.FullName.Substring(0, slash + 1).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                    folder = folder.GetSubFolder(name) ?? folder.Add(name, "IPF.Note");
                if (entry.Name == ".class")
                    folder.ContainerClass = pst.Read(entry.FullName).Trim();
                else if (entry.Name.Length > 0 && !entry.Name.StartsWith("."))
                    folder.Items.Add(entry.FullName);
            }
            return pst;
        }

        internal string Read(string entryName)
        {
            using (StreamReader reader = new StreamReader(zip.GetEntry(entryName).Open()))
                return reader.ReadToEnd();
        }

        internal void Write(string entryName, byte[] data)
        {
            using (Stream stream = zip.CreateEntry(entryName).Open())
                stream.Write(data, 0, data.Length);
        }

        public MapiMessage ExtractMessage(MessageInfo info)
        {
            if (info.EntryName.EndsWith(".vcf", StringComparison.OrdinalIgnoreCase))
            {
                string text = Read(info.EntryName);
                MapiContact contact = new MapiContact(text);
                return new MapiMessage(contact, contact.NameInfo.DisplayName, DateTime.Now, text);
            }
            if (info.EntryName.EndsWith(".ics", StringComparison.OrdinalIgnoreCase))
            {
                string text = Read(info.EntryName);
                Match summary = Regex.Match(text, @"^SUMMARY[^:\r\n]*:(.*?)\r?$", RegexOptions.Multiline);
                Match start = Regex.Match(text, @"^DTSTART[^:\r\n]*:(\d{8}(T\d{6})?)", RegexOptions.Multiline);
                DateTime date = DateTime.Now;
                if (start.Success)
                    date = DateTime.ParseExact(start.Groups[1].Value, start.Groups[2].Success ? "yyyyMMdd'T'HHmmss" : "yyyyMMdd", null);
                return new MapiMessage(new MapiCalendar(text), summary.Groups[1].Value, date, text);
            }
            using (Stream stream = zip.GetEntry(info.EntryName).Open())
                return new MapiMessage(new MailMessage(MimeMessage.Load(stream)));
        }

        public void Dispose() { zip.Dispose(); }
    }

    public class FolderInfo
    {
        private readonly PersonalStorage pst;
        private readonly string path;
        private readonly List<FolderInfo> subFolders = new List<FolderInfo>();
        internal readonly List<string> Items = new List<string>();

        internal FolderInfo(PersonalStorage pst, string path, string name, string containerClass)
        {
            this.pst = pst;
            this.path = path;
            DisplayName = name;
            ContainerClass = containerClass;
        }

        public string DisplayName { get; private set; }
        public string ContainerClass { get; internal set; }
        public int ContentCount { get { return Items.Count; } }
        public bool HasSubFolders { get { return subFolders.Count > 0; } }

        public IList<FolderInfo> GetSubFolders() { return subFolders.ToList(); }

        public FolderInfo GetSubFolder(string name) { return subFolders.FirstOrDefault(f => f.DisplayName == name); }

        public MessageInfoCollection GetContents(int startIndex, int count)
        {
            return new MessageInfoCollection(Items.OrderBy(n => n, StringComparer.Ordinal).Skip(startIndex).Take(count).Select(n => new MessageInfo(n)));
        }

        internal FolderInfo Add(string name, string containerClass)
        {
            FolderInfo folder = new FolderInfo(pst, path + name + "/", name, containerClass);
            subFolders.Add(folder);
            return folder;
        }

        public FolderInfo AddSubFolder(string name) { return AddSubFolder(name, null); }

        public FolderInfo AddSubFolder(string name, string containerClass)
        {
            if (GetSubFolder(name) != null)
                throw new InvalidOperationException("A folder named '" + name + "' already exists.");
            FolderInfo folder = Add(name, containerClass ?? "IPF.Note");
            pst.Write(folder.path, new byte[0]);
            if (containerClass != null)
                pst.Write(folder.path + ".class", Encoding.UTF8.GetBytes(containerClass));
            return folder;
        }

        public void AddMessage(MapiMessage message)
        {
            string entry = path + (Items.Count + 1).ToString("D6");
            byte[] data;
            if (message.Item is MapiContact)
            {
                entry += ".vcf";
                data = Encoding.UTF8.GetBytes(((MapiContact)message.Item).Text);
            }
            else if (message.Item is MapiCalendar)
            {
                entry += ".ics";
                data = Encoding.UTF8.GetBytes(((MapiCalendar)message.Item).Text);
            }
            else
            {
                entry += ".eml";
                MemoryStream mime = new MemoryStream();
                message.Mail.Mime.WriteTo(mime);
                data = mime.ToArray();
            }
            pst.Write(entry, data);
            Items.Add(entry);
        }
    }
}
