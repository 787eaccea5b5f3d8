// Stand-ins for three outside converters that are not served here, each handing the work on to a
// program or package that is:
// - NReco.PdfGenerator.HtmlToPdfConverter runs wkhtmltopdf;
// - SautinSoft.UseOffice drives MS Word, which is not here: LibreOffice's soffice converts instead,
//   and InitWord answers 4 (no converter) where soffice is not on the PATH;
// - Chilkat.Tar writes .tar.gz archives with SharpZipLib; UnlockComponent is a licence check and
//   always refuses.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace NReco.PdfGenerator
{
    public class HtmlToPdfConverter
    {
        public void GeneratePdfFromFile(string htmlFilePath, string coverHtml, string outputPdfFilePath)
        {
            string cover = coverHtml == null ? "" : "cover \"" + SautinSoft.UseOffice.Native(coverHtml) + "\" ";
            SautinSoft.UseOffice.Run("wkhtmltopdf", "--quiet " + cover + "\"" + SautinSoft.UseOffice.Native(htmlFilePath) + "\" \"" + SautinSoft.UseOffice.Native(outputPdfFilePath) + "\"", null);
        }
    }
}

namespace SautinSoft
{
    public class UseOffice
    {
        public enum eDirection { HTML_to_DOC, HTML_to_RTF }

        public string Serial { get; set; }

        public int InitWord()
        {
            string path = Environment.GetEnvironmentVariable("PATH") ?? "";
            return path.Split(Path.PathSeparator).Any(d => d.Length > 0 && File.Exists(Path.Combine(d, "soffice"))) ? 0 : 4;
        }

        public void CloseWord() { }

        /// <summary>Converts an HTML file to .doc or .rtf; 0 on success.</summary>
        public int ConvertFile(string sourcePath, string targetPath, eDirection direction)
        {
            string work = Path.Combine(Path.GetTempPath(), "useoffice-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            try
            {
                string filter = direction == eDirection.HTML_to_DOC ? "doc:MS Word 97" : "rtf:Rich Text Format";
                Run("soffice", "--headless --convert-to \"" + filter + "\" --outdir \"" + work + "\" \"" + Native(sourcePath) + "\"", work);
                string result = Directory.GetFiles(work, "*." + filter.Substring(0, 3)).Single();
                File.Copy(result, targetPath, true);
                return 0;
            }
            catch
            {
                return 1;
            }
            finally
            {
                Directory.Delete(work, true);
            }
        }

        /// <summary>A path as the outside programs need it, with this system's separators.</summary>
        internal static string Native(string path)
        {
            return Path.GetFullPath(path.Replace('\\', Path.DirectorySeparatorChar));
        }

        /// <summary>Runs a program to its end, with HOME in the given folder when there is one; an exit
        /// code other than 0 throws.</summary>
        internal static void Run(string program, string arguments, string home)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardError = true };
            info.EnvironmentVariables["QT_QPA_PLATFORM"] = "offscreen";
            if (home != null)
                info.EnvironmentVariables["HOME"] = home;
            using (Process process = Process.Start(info))
            {
                string errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException(program + " failed: " + errors);
            }
        }
    }
}

namespace Chilkat
{
    public class Tar
    {
        private string dirRoot;

        public string WriteFormat { get; set; }

        public bool UnlockComponent(string unlockCode)
        {
            return false;
        }

        public bool AddDirRoot(string dirPath)
        {
            dirRoot = dirPath;
            return Directory.Exists(dirPath);
        }

        public bool WriteTarGz(string tarGzPath)
        {
            using (TarArchive tar = TarArchive.CreateOutputTarArchive(new GZipOutputStream(File.Create(tarGzPath))))
            {
                tar.RootPath = Path.GetDirectoryName(Path.GetFullPath(dirRoot)).Replace('\\', '/');
                foreach (string file in Directory.GetFiles(dirRoot, "*", SearchOption.AllDirectories))
                    tar.WriteEntry(TarEntry.CreateEntryFromFile(file), false);
            }
            return true;
        }
    }
}
