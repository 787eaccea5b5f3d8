/*
 * Collects mail store paths from the command line or an open-file dialog, builds the main window
 * with every folder of every store preselected, and runs it in demo mode. CreateMainForm opens
 * each store only long enough to walk its folder tree. AddFolderPaths records each folder as
 * parent\name(item count), the same key ReadFolderStructure builds, so its exact-match test treats
 * every folder as chosen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Aspose.Email.Storage.Pst;
using NorreRen;

namespace WindowsFormsApplication1
{
    public static class Program
    {
        /// <summary>
        /// Starts the converter on the stores named as arguments, or picked in an open-file dialog.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // Visual styles must be enabled before any control is created, so this stays ahead of
            // both the dialog and the form.
            Application.EnableVisualStyles();
            List<string> files = new List<string>(args);
            if (files.Count == 0)
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Multiselect = true;
                dlg.Filter = "Outlook stores (*.ost;*.pst)|*.ost;*.pst|All files (*.*)|*.*";
                // Cancelling the dialog ends the program before any window is built.
                if (dlg.ShowDialog() != DialogResult.OK)
                    return;
                files.AddRange(dlg.FileNames);
            }
            frmMainControl form = CreateMainForm(files);
            // With blDemo set, ReadFolderStructure stops each folder after 25 items.
            form.blDemo = true;
            form.blProfessionalEd = false;
            Application.Run(form);
        }

        /// <summary>
        /// The window on these sources: each source with '\' separators, and every folder of it in
        /// ListSelectedPath as ReadFolderStructure names it.
        /// </summary>
        public static frmMainControl CreateMainForm(IEnumerable<string> files)
        {
            frmMainControl form = new frmMainControl();
            form.ListSelectedPath = new List<string>();
            foreach (string file in files)
            {
                // Slashes become backslashes because every path compared later is joined with
                // backslashes; C:/mail/a.pst becomes C:\mail\a.pst.
                string source = Path.GetFullPath(file).Replace('/', '\\');
                form.srcMboxFiles.Add(source);
                // The store stays open only while its folder tree is walked.
                using (PersonalStorage pst = PersonalStorage.FromFile(source))
                    AddFolderPaths(form.ListSelectedPath, source, pst.RootFolder);
            }
            form.strApplicationTitle = "OST and PST Converter";
            form.strMessageBoxCaption = form.strApplicationTitle;
            form.Text = form.strApplicationTitle;
            return form;
        }

        private static void AddFolderPaths(List<string> paths, string parent, FolderInfo folder)
        {
            // Example: a root with an empty display name and 3 items under C:\m\a.pst gives
            // C:\m\a.pst\Sub-folder(3), and its child Inbox with 10 items gives
            // C:\m\a.pst\Sub-folder(3)\Inbox(10).
            string name = folder.DisplayName.Length == 0 ? "Sub-folder" : folder.DisplayName;
            string path = parent + "\\" + name + "(" + folder.ContentCount + ")";
            paths.Add(path);
            foreach (FolderInfo sub in folder.GetSubFolders())
                AddFolderPaths(paths, path, sub);
        }
    }
}
