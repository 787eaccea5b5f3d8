// Stand-in for Aspose.Email's mail printer, a renderer: it writes a plain XPS package (a ZIP with
// content types, relationships, a fixed document sequence, a document and one page) whose page
// holds the lines of the message's text, drawn in the first TrueType font found on the machine.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;

namespace Aspose.Email.Printing
{
    public enum PrintFormat { Xps }

    public enum MessageFormattingFlags { None }

    public class MailPrinter
    {
        private const string Xps = "http://schemas.microsoft.com/xps/2005/06";

        public MessageFormattingFlags FormattingFlags { get; set; }

        /// <summary>
        /// The format argument and FormattingFlags are ignored here and every call writes XPS,
        /// while Aspose's printer honours the requested format.
        /// </summary>
        public void Print(MailMessage message, string path, PrintFormat format)
        {
            string text = Regex.Replace(message.HtmlBody, @"<(br|/p|/div|/tr|/h\d)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(text, @"<(style|script)\b.*?</\1>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline), "<[^>]*>", ""));
            string font = Directory.GetFiles("/usr/share/fonts", "*.ttf", SearchOption.AllDirectories).OrderBy(f => f).First();
            StringBuilder page = new StringBuilder("<FixedPage xmlns=\"" + Xps + "\" Width=\"816\" Height=\"1056\" xml:lang=\"en-US\">");
            int y = 60;
            foreach (string line in text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                page.Append("<Glyphs Fill=\"#FF000000\" FontUri=\"/Resources/font.ttf\" FontRenderingEmSize=\"11\" OriginX=\"48\" OriginY=\"" + y + "\" UnicodeString=\"" + (line.StartsWith("{") ? "{}" : "") + SecurityElement.Escape(line) + "\"/>");
                y += 16;
            }
            page.Append("</FixedPage>");
            using (ZipArchive zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
            {
                Add(zip, "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"fdseq\" ContentType=\"application/vnd.ms-package.xps-fixeddocumentsequence+xml\"/><Default Extension=\"fdoc\" ContentType=\"application/vnd.ms-package.xps-fixeddocument+xml\"/><Default Extension=\"fpage\" ContentType=\"application/vnd.ms-package.xps-fixedpage+xml\"/><Default Extension=\"ttf\" ContentType=\"application/vnd.ms-opentype\"/></Types>");
                Add(zip, "_rels/.rels", Relationships("http://schemas.microsoft.com/xps/2005/06/fixedrepresentation", "/FixedDocumentSequence.fdseq"));
                Add(zip, "FixedDocumentSequence.fdseq", "<FixedDocumentSequence xmlns=\"" + Xps + "\"><DocumentReference Source=\"/Documents/1/FixedDocument.fdoc\"/></FixedDocumentSequence>");
                Add(zip, "Documents/1/FixedDocument.fdoc", "<FixedDocument xmlns=\"" + Xps + "\"><PageContent Source=\"/Documents/1/Pages/1.fpage\"/></FixedDocument>");
                Add(zip, "Documents/1/Pages/1.fpage", page.ToString());
                Add(zip, "Documents/1/Pages/_rels/1.fpage.rels", Relationships("http://schemas.microsoft.com/xps/2005/06/required-resource", "/Resources/font.ttf"));
                zip.CreateEntryFromFile(font, "Resources/font.ttf");
            }
        }

        private static string Relationships(string type, string target)
        {
            return "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"R1\" Type=\"" + type + "\" Target=\"" + target + "\"/></Relationships>";
        }

        private static void Add(ZipArchive zip, string name, string xml)
        {
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false)))
                writer.Write(xml);
        }
    }
}
