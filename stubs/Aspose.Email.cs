// Stand-in for the Aspose.Email library, which is not served here: only the members the program
// calls. Mail rides on MimeKit (EML, HTML, MHTML, MBOX), Outlook .msg files are written with MsgKit
// and read with MsgReader, contacts (vCard) and appointments (iCalendar) are kept as plain text.
// License.SetLicense always refuses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using MimeKit;

namespace Aspose.Email
{
    public class License
    {
        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("No licence is valid in this build.");
        }
    }

    public class SaveOptions
    {
        internal readonly string Kind;
        private SaveOptions(string kind) { Kind = kind; }
        public static SaveOptions DefaultEml { get { return new SaveOptions("eml"); } }
        public static SaveOptions DefaultMsgUnicode { get { return new SaveOptions("msg"); } }
        public static SaveOptions DefaultHtml { get { return new SaveOptions("html"); } }
        public static SaveOptions DefaultMhtml { get { return new SaveOptions("mhtml"); } }
    }

    public class MailAddress
    {
        internal readonly MailboxAddress Mailbox;
        internal MailAddress(MailboxAddress mailbox) { Mailbox = mailbox; }
        public string Address { get { return Mailbox.Address; } }
        public override string ToString() { return Mailbox.ToString(); }
    }

    public class MailAddressCollection : List<MailAddress>
    {
        internal MailAddressCollection(InternetAddressList list) : base(list.Mailboxes.Select(m => new MailAddress(m))) { }
        public override string ToString() { return string.Join(", ", this.Select(a => a.ToString())); }
    }

    /// <summary>A mail message, held as a MIME message.</summary>
    public class MailMessage
    {
        internal MimeMessage Mime;
        internal MailMessage(MimeMessage mime) { Mime = mime; }

        public string Subject { get { return Mime.Subject; } }
        public MailAddress From { get { MailboxAddress m = Mime.From.Mailboxes.FirstOrDefault(); return m == null ? null : new MailAddress(m); } }
        public MailAddressCollection To { get { return new MailAddressCollection(Mime.To); } }
        public MailAddressCollection CC { get { return new MailAddressCollection(Mime.Cc); } }
        public MailAddressCollection Bcc { get { return new MailAddressCollection(Mime.Bcc); } }
        public DateTime Date { get { return Mime.Date.LocalDateTime; } }

        public Encoding BodyEncoding
        {
            get
            {
                TextPart part = Mime.BodyParts.OfType<TextPart>().FirstOrDefault(p => !p.IsAttachment);
                string charset = part == null ? null : part.ContentType.Charset;
                return charset == null ? Encoding.UTF8 : Encoding.GetEncoding(charset);
            }
        }

        /// <summary>The HTML body; a message with only a text body gives that text as HTML.</summary>
        public string HtmlBody
        {
            get
            {
                if (Mime.HtmlBody != null)
                    return Mime.HtmlBody;
                return "<pre>" + WebUtility.HtmlEncode(Mime.TextBody ?? string.Empty) + "</pre>";
            }
            set
            {
                BodyBuilder builder = new BodyBuilder { HtmlBody = value, TextBody = Mime.TextBody };
                foreach (MimeEntity attachment in Mime.Attachments)
                    builder.Attachments.Add(attachment);
                Mime.Body = builder.ToMessageBody();
            }
        }

        internal IEnumerable<MimePart> AttachmentParts { get { return Mime.Attachments.OfType<MimePart>(); } }

        public void Save(string path, SaveOptions options)
        {
            using (FileStream stream = File.Create(path))
            {
                if (options.Kind == "eml")
                    Mime.WriteTo(stream);
                else if (options.Kind == "msg")
                {
                    MemoryStream eml = new MemoryStream();
                    Mime.WriteTo(eml);
                    eml.Position = 0;
                    MsgKit.Converter.ConvertEmlToMsg(eml, stream);
                }
                else if (options.Kind == "html")
                {
                    byte[] html = Encoding.UTF8.GetBytes(HtmlBody);
                    stream.Write(html, 0, html.Length);
                }
                else
                    ToMhtml().WriteTo(stream);
            }
        }

        /// <summary>MIME HTML: the message's headers over one related part, the HTML and then every
        /// other part of the message.</summary>
        private MimeMessage ToMhtml()
        {
            MimeMessage mhtml = new MimeMessage();
            mhtml.From.AddRange(Mime.From);
            mhtml.To.AddRange(Mime.To);
            mhtml.Cc.AddRange(Mime.Cc);
            mhtml.Subject = Mime.Subject ?? string.Empty;
            mhtml.Date = Mime.Date;
            Multipart related = new Multipart("related");
            related.Add(new TextPart("html") { Text = HtmlBody });
            foreach (MimePart part in Mime.BodyParts.OfType<MimePart>().Where(p => !(p is TextPart) || p.IsAttachment))
                related.Add(part);
            mhtml.Body = related;
            return mhtml;
        }

        public static MailMessage Load(string path)
        {
            if (!path.EndsWith(".msg", StringComparison.OrdinalIgnoreCase))
                return new MailMessage(MimeMessage.Load(path));
            using (FileStream stream = File.OpenRead(path))
            using (MsgReader.Outlook.Storage.Message msg = new MsgReader.Outlook.Storage.Message(stream, FileAccess.Read, false))
            {
                MimeMessage mime = new MimeMessage();
                if (msg.Sender != null && !string.IsNullOrEmpty(msg.Sender.Email))
                    mime.From.Add(new MailboxAddress(msg.Sender.DisplayName ?? string.Empty, msg.Sender.Email));
                foreach (MsgReader.Outlook.Storage.Recipient recipient in msg.Recipients)
                {
                    MailboxAddress address = new MailboxAddress(recipient.DisplayName ?? string.Empty, recipient.Email ?? string.Empty);
                    if (recipient.Type == MsgReader.Outlook.RecipientType.Cc)
                        mime.Cc.Add(address);
                    else if (recipient.Type == MsgReader.Outlook.RecipientType.Bcc)
                        mime.Bcc.Add(address);
                    else
                        mime.To.Add(address);
                }
                mime.Subject = msg.Subject ?? string.Empty;
                if (msg.SentOn.HasValue)
                    mime.Date = msg.SentOn.Value;
                BodyBuilder builder = new BodyBuilder { TextBody = msg.BodyText, HtmlBody = msg.BodyHtml };
                foreach (MsgReader.Outlook.Storage.Attachment attachment in msg.Attachments.OfType<MsgReader.Outlook.Storage.Attachment>())
                    builder.Attachments.Add(attachment.FileName, attachment.Data);
                mime.Body = builder.ToMessageBody();
                return new MailMessage(mime);
            }
        }
    }
}

namespace Aspose.Email.Mapi
{
    public class MailConversionOptions
    {
        public bool ConvertAsTnef { get; set; }
    }

    public interface IMapiMessageItem { }

    /// <summary>A store item: a mail message, or a contact or appointment kept as its vCard or
    /// iCalendar text.</summary>
    public class MapiMessage : IMapiMessageItem
    {
        internal MailMessage Mail;
        internal IMapiMessageItem Item;

        internal MapiMessage(MailMessage mail) { Mail = mail; }

        internal MapiMessage(IMapiMessageItem item, string subject, DateTime date, string text)
        {
            Item = item;
            MimeMessage mime = new MimeMessage();
            mime.Subject = subject;
            mime.Date = date;
            mime.Body = new TextPart("plain") { Text = text };
            Mail = new MailMessage(mime);
        }

        public static MapiMessage FromMailMessage(MailMessage message) { return new MapiMessage(message); }

        public IList<MapiAttachment> Attachments
        {
            get { return Mail.AttachmentParts.Select(p => new MapiAttachment(p)).ToList(); }
        }

        /// <summary>
        /// The options are ignored and the held message itself is returned, so changes to it show
        /// in this MapiMessage. Aspose.Email instead builds a new MailMessage from the MAPI
        /// properties, taking the conversion options into account.
        /// </summary>
        public MailMessage ToMailMessage(MailConversionOptions options) { return Mail; }

        public IMapiMessageItem ToMapiMessageItem() { return Item ?? this; }
    }

    public class MapiAttachment
    {
        private readonly MimePart part;
        internal MapiAttachment(MimePart part) { this.part = part; }
        /// <summary>
        /// All three name properties return the same MIME file name here. In Aspose.Email they read
        /// separate attachment properties, which can differ.
        /// </summary>
        public string LongFileName { get { return part.FileName; } }
        public string DisplayName { get { return part.FileName; } }
        public string FileName { get { return part.FileName; } }

        public void Save(string path)
        {
            using (FileStream stream = File.Create(path))
                part.Content.DecodeTo(stream);
        }
    }

    /// <summary>Reads the lines of a vCard or iCalendar text: unfolded, as name (with its
    /// parameters) and value.</summary>
    internal static class ContentLines
    {
        public static IEnumerable<KeyValuePair<string, string>> Read(string text)
        {
            foreach (string line in Regex.Replace(text, @"\r?\n[ \t]", "").Split('\n'))
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    yield return new KeyValuePair<string, string>(line.Substring(0, colon).ToUpperInvariant(), line.Substring(colon + 1).TrimEnd('\r'));
            }
        }

        public static string Part(string[] parts, int index)
        {
            return index < parts.Length ? parts[index] : string.Empty;
        }
    }

    public class MapiContactNamePropertySet
    {
        public string DisplayName { get; set; }
        public string DisplayNamePrefix { get; set; }
        public string GivenName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public string Generation { get; set; }
    }

    public class MapiContactProfessionalPropertySet
    {
        public string CompanyName { get; set; }
        public string DepartmentName { get; set; }
        public string Title { get; set; }
    }

    public class MapiContactAddress
    {
        public string Street { get; set; }
        public string City { get; set; }
        public string StateOrProvince { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
    }

    public class MapiContactPhysicalAddressPropertySet
    {
        public MapiContactAddress WorkAddress { get; } = new MapiContactAddress();
        public MapiContactAddress HomeAddress { get; } = new MapiContactAddress();
    }

    public class MapiContactElectronicAddress
    {
        public string EmailAddress { get; set; }
        public string FaxNumber { get; set; }
    }

    public class MapiContactElectronicAddressPropertySet
    {
        public MapiContactElectronicAddress Email1 { get; } = new MapiContactElectronicAddress();
        public MapiContactElectronicAddress BusinessFax { get; } = new MapiContactElectronicAddress();
    }

    public class MapiContactTelephonePropertySet
    {
        public string BusinessTelephoneNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
    }

    public class MapiContactPersonalInfoPropertySet
    {
        public string Gender { get; set; }
        public string Notes { get; set; }
        public string SpouseName { get; set; }
    }

    public class MapiContactOtherPropertySet
    {
        public bool Private { get; set; }
    }

    /// <summary>A contact, read from its vCard text.</summary>
    public class MapiContact : IMapiMessageItem
    {
        internal readonly string Text;
        public MapiContactNamePropertySet NameInfo { get; } = new MapiContactNamePropertySet();
        public MapiContactProfessionalPropertySet ProfessionalInfo { get; } = new MapiContactProfessionalPropertySet();
        public MapiContactPhysicalAddressPropertySet PhysicalAddresses { get; } = new MapiContactPhysicalAddressPropertySet();
        public MapiContactElectronicAddressPropertySet ElectronicAddresses { get; } = new MapiContactElectronicAddressPropertySet();
        public MapiContactTelephonePropertySet Telephones { get; } = new MapiContactTelephonePropertySet();
        public MapiContactPersonalInfoPropertySet PersonalInfo { get; } = new MapiContactPersonalInfoPropertySet();
        public MapiContactOtherPropertySet OtherFields { get; } = new MapiContactOtherPropertySet();

        internal MapiContact(string vcard)
        {
            Text = vcard;
            foreach (KeyValuePair<string, string> line in ContentLines.Read(vcard))
            {
                string[] name = line.Key.Split(';');
                string types = string.Join(",", name.Skip(1)).Replace("TYPE=", "");
                string value = line.Value.Replace("\\n", "\n").Replace("\\,", ",");
                string[] parts = value.Split(';');
                switch (name[0])
                {
                    case "FN": NameInfo.DisplayName = value; break;
                    case "N":
                        NameInfo.Surname = ContentLines.Part(parts, 0);
                        NameInfo.GivenName = ContentLines.Part(parts, 1);
                        NameInfo.MiddleName = ContentLines.Part(parts, 2);
                        NameInfo.DisplayNamePrefix = ContentLines.Part(parts, 3);
                        NameInfo.Generation = ContentLines.Part(parts, 4);
                        break;
                    case "ORG":
                        ProfessionalInfo.CompanyName = ContentLines.Part(parts, 0);
                        ProfessionalInfo.DepartmentName = ContentLines.Part(parts, 1);
                        break;
                    case "TITLE": ProfessionalInfo.Title = value; break;
                    case "ADR":
                        MapiContactAddress address = types.Contains("HOME") ? PhysicalAddresses.HomeAddress : PhysicalAddresses.WorkAddress;
                        address.Street = ContentLines.Part(parts, 2);
                        address.City = ContentLines.Part(parts, 3);
                        address.StateOrProvince = ContentLines.Part(parts, 4);
                        address.PostalCode = ContentLines.Part(parts, 5);
                        address.Country = ContentLines.Part(parts, 6);
                        break;
                    case "TEL":
                        if (types.Contains("FAX")) ElectronicAddresses.BusinessFax.FaxNumber = value;
                        else if (types.Contains("CELL")) Telephones.MobileTelephoneNumber = value;
                        else if (types.Contains("HOME")) Telephones.HomeTelephoneNumber = value;
                        else Telephones.BusinessTelephoneNumber = value;
                        break;
                    case "EMAIL":
                        if (ElectronicAddresses.Email1.EmailAddress == null) ElectronicAddresses.Email1.EmailAddress = value;
                        break;
                    case "NOTE": PersonalInfo.Notes = value; break;
                    case "GENDER": PersonalInfo.Gender = value; break;
                    case "X-SPOUSE": PersonalInfo.SpouseName = value; break;
                    case "CLASS": OtherFields.Private = value.Equals("PRIVATE", StringComparison.OrdinalIgnoreCase); break;
                }
            }
        }
    }

    /// <summary>An appointment, kept as its iCalendar text.</summary>
    public class MapiCalendar : IMapiMessageItem
    {
        internal readonly string Text;
        internal MapiCalendar(string ics) { Text = ics; }

        /// <summary>
        /// The format argument is ignored and the stored iCalendar text is written out unchanged.
        /// Aspose.Email renders the appointment in the requested format.
        /// </summary>
        public void Save(string path, Aspose.Email.Calendar.AppointmentSaveFormat format)
        {
            File.WriteAllText(path, Text);
        }
    }
}

namespace Aspose.Email.Calendar
{
    public enum AppointmentSaveFormat { Ics }

    public class Appointment
    {
        internal readonly string Text;
        private Appointment(string ics) { Text = ics; }
        public static Appointment Load(string path) { return new Appointment(File.ReadAllText(path)); }
    }
}

namespace Aspose.Email.Storage.Mbox
{
    /// <summary>Writes messages into one mbox file in mboxrd form: a "From " line before each
    /// message, and one more '>' before every body line that starts with "From " or ">From ".</summary>
    public class MboxrdStorageWriter : IDisposable
    {
        private readonly StreamWriter writer;

        /// <summary>
        /// leaveOpen is ignored. The writer always creates its own file at path and closes it in
        /// Dispose.
        /// </summary>
        public MboxrdStorageWriter(string path, bool leaveOpen)
        {
            writer = new StreamWriter(File.Create(path), new UTF8Encoding(false));
            writer.NewLine = "\n";
        }

        public void WriteMessage(MailMessage message)
        {
            MailAddress from = message.From;
            writer.WriteLine("From " + (from == null ? "MAILER-DAEMON" : from.Address) + " " + message.Mime.Date.UtcDateTime.ToString("ddd MMM d HH:mm:ss yyyy", System.Globalization.CultureInfo.InvariantCulture));
            MemoryStream mime = new MemoryStream();
            message.Mime.WriteTo(new FormatOptions { NewLineFormat = NewLineFormat.Unix }, mime);
            foreach (string line in Encoding.UTF8.GetString(mime.ToArray()).TrimEnd('\n').Split('\n'))
                writer.WriteLine(Regex.IsMatch(line, "^>*From ") ? ">" + line : line);
            writer.WriteLine();
        }

        public void Dispose() { writer.Dispose(); }
    }
}
