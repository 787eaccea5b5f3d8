/*
 * Checks the document outputs (PDF, XPS, DOC and RTF) by converting the sample mail store and
 * reading the results back with outside tools. PDFs are read with pdftotext and pdfdetach, DOC and
 * RTF with soffice, and the XPS page part straight from the ZIP. Output runs one such program with
 * a fresh HOME and returns its standard output once the program exits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace NorreRen.Tests
{
    public class DocumentJobTests
    {
        /// <summary>
        /// Fails the test unless the pattern matches exactly one file anywhere under dest.
        /// </summary>
        private static string Single(string dest, string pattern)
        {
            return Directory.GetFiles(dest, pattern, SearchOption.AllDirectories).Single();
        }

        private static string Output(string program, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            // Each call gets an empty home directory, so no profile or settings left by an earlier
            // tool run feed into this one.
            info.EnvironmentVariables["HOME"] = Session.Temp();
            using (Process p = Process.Start(info))
            {
                // Standard output is read to the end before WaitForExit, because waiting first can
                // block once the pipe buffer fills.
                string text = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return text;
            }
        }

        [Fact]
        public void PdfHoldsTheHeaderAndBodyAndEmbedsTheAttachment()
        {
            string dest = Session.Convert(5);
            // Lists this process's open file descriptors under /proc. dest must not appear there,
            // so the conversion may not leave any output file open.
            Assert.DoesNotContain(dest, Output("ls", "-l /proc/" + Process.GetCurrentProcess().Id + "/fd"));
            string plain = Output("pdftotext", "\"" + Single(dest, "Report one*.pdf") + "\" -");
            Assert.Contains("Subject: Report one", plain);
            Assert.Contains("the report is ready.", plain);
            string plan = Single(dest, "Plan*.pdf");
            Assert.Contains("See the plan.", Output("pdftotext", "\"" + plan + "\" -"));
            // pdfdetach -list names the embedded files, so plan.txt appearing there shows the
            // attachment is really embedded in the PDF.
            Assert.Contains("plan.txt", Output("pdfdetach", "-list \"" + plan + "\""));
            // No .html may be left beside the PDFs.
            Assert.Empty(Directory.GetFiles(dest, "*.html", SearchOption.AllDirectories));
        }

        [Fact]
        public void XpsPageHoldsTheMessageText()
        {
            string dest = Session.Convert(9);
            using (ZipArchive xps = ZipFile.OpenRead(Single(dest, "Report one*.xps")))
            using (StreamReader page = new StreamReader(xps.GetEntry("Documents/1/Pages/1.fpage").Open()))
            {
                string xml = page.ReadToEnd();
                // The whole "Subject: Report one" line must be one Glyphs element, so each header
                // line reaches the page as a line of its own.
                Assert.Contains("UnicodeString=\"Subject: Report one\"", xml);
                Assert.Contains("the report is ready.", xml);
            }
        }

        [Fact]
        public void DocAndRtfHoldTheBody()
        {
            foreach (int format in new[] { 10, 11 })
            {
                // Format 10 writes .doc and format 11 writes .rtf. soffice --cat prints each
                // file's text so the checks can read it.
                string file = Single(Session.Convert(format), "Report two*." + (format == 10 ? "doc" : "rtf"));
                string text = Output("soffice", "--headless --cat \"" + file + "\"");
                Assert.Contains("Subject: Report two", text);
                Assert.Contains("the report is ready.", text);
            }
        }

        [Fact]
        public void DocWithoutConverterSaysWordIsMissing()
        {
            string path = Environment.GetEnvironmentVariable("PATH");
            // PATH is pointed at the stubs folder, resolved from the current directory, so the
            // converter program is not found. The finally block restores PATH because the variable
            // is process-wide and other tests need soffice.
            Environment.SetEnvironmentVariable("PATH", Path.GetFullPath("../../../../stubs"));
            try
            {
                string dir = Session.Temp();
                using (Session s = new Session(false, Session.MailStore(dir)))
                {
                    string dest = s.Choose(10, dir);
                    s.Run();
                    // The run must end with this exact message, leave the destination empty and
                    // leave the form ready for another run.
                    Assert.Equal("You need MS Word installed on your system to convert spreadsheets.", s.LastMessage);
                    Assert.True(s.Ready);
                    Assert.Empty(Directory.GetFiles(dest, "*", SearchOption.AllDirectories));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}
