/*
 * Walks one mail store's folder tree depth first and writes the items of selected folders in the
 * format iSavingType picks: 0 another store, 1 MSG, 2 EML or EMLX, 3 HTML or MHTML, 4 MBOX, 5 PDF,
 * 6 XPS, 7 DOC, 8 RTF, 9 EML with calendars as ICS, 10 vCard, 11 Office 365. Each call extends the
 * parent's paths with this folder and checks ListSelectedPath for a selected branch and an exact
 * selection. It then prepares the target, converts items in pages of 100 and recurses with the
 * updated target.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

using Aspose.Email.Storage.Pst;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Printing;
using Aspose.Email.Mapi;
using Aspose.Email.Calendar;
using Aspose.Email.Clients.Exchange;
using Aspose.Email;
using System.Linq;

using static SautinSoft.UseOffice;

using NReco.PdfGenerator;

using iTextSharp.text;
using iTextSharp.text.pdf;

namespace NorreRen
{
    public partial class frmMainControl : Form
    {
        /// <summary>
        /// READ FOLDER STRUCTURE WITH ITS SUBFOLDER AND ITS SELECTED ITEMS
        /// </summary>
        /// <param name="folderInfo"></param>
        /// <param name="folderPath"></param>
        public void ReadFolderStructure(int iSavingType, FolderInfo folderInfo, PersonalStorage pst, FolderInfo folderInfo_Write, string folderPath, string strTreePath, string strCurrentFolder, ExchangeFolderInfo parentOffice365Folder)
        {
            // folderInfo is the source folder, pst the store it is read from, folderInfo_Write the
            // target folder for type 0, folderPath the parent's disk directory, strTreePath the
            // parent's selection key and strCurrentFolder the parent's path from the walk's start.
            // Each is extended with this folder and handed on to the children;
            // parentOffice365Folder is only passed on. Any exception that reaches the outer catch
            // ends the whole walk, so only the inner catches let a bad item be skipped.
            try
            {
                // Stays a fresh, empty folder info unless type 11 creates a folder below; uploaded
                // messages and appointments of this folder go to its Uri.
                ExchangeFolderInfo subfolder_Exchange = new ExchangeFolderInfo();
                bool blIsCalendar = false;
                // strFolderPath and blIsCalendar are set only for type 9 calendar folders, which
                // write to a separate Calendar directory.
                string strFolderPath = "";
                // Opened only for type 4 when the folder is selected and has items, and disposed
                // once those items are written.
                MboxrdStorageWriter mbox = null;
                string strFolderName = folderInfo.DisplayName;
                // An empty display name becomes Sub-folder, the same rule AddFolderPaths uses when
                // the window is built, so both sides form identical tree paths.
                if (strFolderName.Length == 0)
                    strFolderName = "Sub-folder";
                // The separator goes in only when a parent part exists, so a call with an empty
                // strCurrentFolder yields just the folder name.
                if (strCurrentFolder.Length > 0)
                    strCurrentFolder += @"\";
                strCurrentFolder += strFolderName;
                string strDisplayPath = strCurrentFolder;
                // Paths over 40 characters keep their last 40 behind '...': a 50-character path
                // drops its first 10 and becomes 43 characters long.
                if (strDisplayPath.Length > 40)
                {
                    strDisplayPath = strDisplayPath.Remove(0, strDisplayPath.Length - 40);
                    strDisplayPath = "..." + strDisplayPath;
                }
                strMainProgress = strDisplayPath;
                // The tree path is the selection key, parent\name(item count), e.g.
                // C:\m\a.pst\Sub-folder(3)\Inbox(10). Because the count is part of the key, a
                // folder whose count differs from the one in the list entry does not match.
                strTreePath = strTreePath + @"\" + strFolderName + @"(" + folderInfo.ContentCount + @")";
                bool blIsComeInSelectedTree = false;
                //ITERATE THROUGH SELECTED LIST
                for (int i = 0; i < ListSelectedPath.Count; i++)
                {
                    // Contains makes this true for a selected folder and also for each of its
                    // ancestors, since a selected entry contains every ancestor's tree path; case
                    // is ignored.
                    blIsComeInSelectedTree = ListSelectedPath.ElementAt(i).ToLower().Contains(strTreePath.ToLower());
                    if (blIsComeInSelectedTree == true)
                    {
                        // Only types 0 and 11 test the root names below; every other type takes
                        // the first containing entry as a match.
                        if (iSavingType != 0 && iSavingType != 11)
                        {
                            break;
                        }
                        // For store and Office 365 targets the three top-level root names never
                        // get a target folder, so their children are created directly under the
                        // write root; the loop stops at the first containing entry either way.
                        if (strFolderName.ToLower() != "top of outlook data file" &&
                            strFolderName.ToLower() != "top of public folder" &&
                            strFolderName.ToLower() != "top of exchange private store")
                        {
                            break;
                        }
                        else
                        {
                            blIsComeInSelectedTree = false;
                            break;
                        }
                    }
                }
                // Store target: on a selected branch a target folder is found or made and becomes
                // folderInfo_Write for this folder's items and its children. Off the branch
                // folderInfo_Write stays the parent's, so unselected folders add no level.
                if (iSavingType == 0)
                {
                    //PST
                    if (blIsComeInSelectedTree == true)
                    {
                        // Merge mode rebuilds the folder's relative path from
                        // folderInfo_Write_Original on every call instead of nesting under the
                        // parent, reusing folders that already exist, so same-named folders from
                        // several sources share one target folder.
                        if (blMergeFolders)
                        {
                            try
                            {
                                folderInfo_Write = folderInfo_Write_Original;
                                string strCurrentFolder2 = string.Empty;
                                // Everything up to and including the last IPM_SUBTREE\ is cut off,
                                // and without the marker the whole current path is kept;
                                // Root\IPM_SUBTREE\Inbox\Work gives Inbox\Work.
                                int i2 = strCurrentFolder.LastIndexOf(compoGlobalVar.c_struTreeSplit);
                                if (i2 != -1)
                                    strCurrentFolder2 = strCurrentFolder.Substring(i2 + compoGlobalVar.c_struTreeSplit.Length);
                                else
                                    strCurrentFolder2 = strCurrentFolder;
                                string struFolderPath = strCurrentFolder2;
                                int ii = 1;
                                // ii starts at 1 only to enter the loop. Each pass takes the text
                                // before the next backslash, moves into that folder (adding it
                                // when GetSubFolder returns null) and removes it with its
                                // backslash, until one segment is left. For Inbox\Work, pass one
                                // moves into Inbox and pass two handles Work and breaks.
                                while (ii != -1)
                                {
                                    ii = struFolderPath.IndexOf('\\');
                                    if (ii != -1)
                                    {
                                        string strupperfolder = struFolderPath.Substring(0, ii);
                                        FolderInfo finfo = folderInfo_Write.GetSubFolder(strupperfolder);
                                        if (finfo == null)
                                            folderInfo_Write = folderInfo_Write.AddSubFolder(strupperfolder);
                                        else
                                            folderInfo_Write = finfo;
                                        struFolderPath = struFolderPath.Remove(0, ii + 1);
                                    }
                                    else
                                    {
                                        // Only the last segment gets the source folder's container
                                        // class; folders added for earlier segments are plain.
                                        FolderInfo fif = folderInfo_Write.GetSubFolder(struFolderPath);
                                        if (fif == null)
                                        {
                                            // A ContainerClass that starts with IPF.Contact counts
                                            // as a contact folder, so derived classes match too;
                                            // appointments must equal IPF.Appointment exactly. An
                                            // exception anywhere in this walk is swallowed,
                                            // leaving folderInfo_Write at the folder reached so
                                            // far.
                                            if (folderInfo.ContainerClass.IndexOf(compoGlobalVar.c_ContactClass, 0) == 0)
                                            {
                                                //CONTACT
                                                FolderInfo f = folderInfo_Write.AddSubFolder(struFolderPath, compoGlobalVar.c_ContactClass);
                                                folderInfo_Write = f;
                                            }
                                            else if (folderInfo.ContainerClass == compoGlobalVar.c_AppointmentClass)
                                            {
                                                //CALENDER
                                                FolderInfo f = folderInfo_Write.AddSubFolder(struFolderPath, compoGlobalVar.c_AppointmentClass);
                                                folderInfo_Write = f;
                                            }
                                            else
                                            {
                                                FolderInfo f = folderInfo_Write.AddSubFolder(struFolderPath);
                                                folderInfo_Write = f;
                                            }
                                        }
                                        else
                                            folderInfo_Write = fif;
                                        break;
                                    }
                                }
                            }
                            catch { }
                        }
                        else
                        {
                            // Without merging, a new subfolder named after the source folder is
                            // added under the parent's target on every call, with a contact or
                            // appointment class when the source has one. A null ContainerClass
                            // fails both tests and takes the plain branch.
                            if (folderInfo.ContainerClass != null && folderInfo.ContainerClass.IndexOf(compoGlobalVar.c_ContactClass, 0) == 0)
                            {
                                //CONTACT
                                FolderInfo f = folderInfo_Write.AddSubFolder(strFolderName, compoGlobalVar.c_ContactClass);
                                folderInfo_Write = f;
                            }
                            else if (folderInfo.ContainerClass == compoGlobalVar.c_AppointmentClass)
                            {
                                //CALENDER
                                FolderInfo f = folderInfo_Write.AddSubFolder(strFolderName, compoGlobalVar.c_AppointmentClass);
                                folderInfo_Write = f;
                            }
                            else
                            {
                                FolderInfo f = folderInfo_Write.AddSubFolder(strFolderName);
                                folderInfo_Write = f;
                            }
                        }
                    }
                }
                else if (iSavingType == 11)
                {
                    // Office 365: on a selected branch, the folder's path below IPM_SUBTREE is
                    // created beneath GlobalOffice365FolderPath in the chosen mailbox, and the
                    // returned folder becomes the upload target for this folder's items.
                    if (blIsComeInSelectedTree == true)
                    {
                        try
                        {
                            string strCurrentFolder2 = string.Empty;
                            int i2 = strCurrentFolder.LastIndexOf(compoGlobalVar.c_struTreeSplit);
                            if (i2 != -1)
                                strCurrentFolder2 = strCurrentFolder.Substring(i2 + compoGlobalVar.c_struTreeSplit.Length);
                            else
                                strCurrentFolder2 = strCurrentFolder;
                            // Contact folders get no folder here, because their items are sent
                            // with CreateContact below; calendar folders are created with the
                            // appointment class.
                            if (folderInfo.ContainerClass.IndexOf(compoGlobalVar.c_ContactClass, 0) != 0)
                            {
                                if (folderInfo.ContainerClass == compoGlobalVar.c_AppointmentClass)
                                {
                                    string strNewPath = GlobalOffice365FolderPath + @"\" + strCurrentFolder2;
                                    subfolder_Exchange = Client.CreateFolder(GlobalSelectedMailBox.RootUri, strNewPath, null, compoGlobalVar.c_AppointmentClass);
                                }
                                else
                                {
                                    string strNewPath = GlobalOffice365FolderPath + @"\" + strCurrentFolder2;
                                    subfolder_Exchange = Client.CreateFolder(GlobalSelectedMailBox.RootUri, strNewPath);
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // Unlike the per-item catches, a failed folder creation is rethrown
                            // and ends the whole walk.
                            throw;
                        }
                    }
                }
                else
                {
                    // File formats: the disk path grows for every folder, selected or not, so the
                    // output tree mirrors the full source tree, but a directory is made only on a
                    // selected branch.
                    folderPath = folderPath + @"\" + strFolderName;
                    if (blIsComeInSelectedTree == true)
                    {
                        try
                        {
                            // Type 9 sends calendar folders to a Calendar directory at the output
                            // root instead of their place in the tree.
                            if (iSavingType == 9)
                                if (folderInfo.ContainerClass == compoGlobalVar.c_AppointmentClass)
                                {
                                    blIsCalendar = true;
                                    strFolderPath = folderPath;
                                    // Replace removes every occurrence of the relative path, and
                                    // dropping the last character removes the trailing backslash.
                                    // folderPath D:\out\Root\Calendar with strCurrentFolder
                                    // Root\Calendar gives D:\out\, then D:\out, then
                                    // D:\out\Calendar.
                                    strFolderPath = strFolderPath.Replace(strCurrentFolder, "");
                                    strFolderPath = strFolderPath.Remove(strFolderPath.Length - 1, 1);
                                    strFolderPath += compoGlobalVar.c_StrCalendarFolderName;
                                    if (Directory.Exists(strFolderPath))
                                    {
                                        string strBaseFolderPath = strFolderPath;
                                        // A taken name is numbered Calendar1 up to Calendar199,
                                        // stopping at the first free one; if all are taken,
                                        // strFolderPath stays Calendar199 and that existing
                                        // directory is used.
                                        for (int i = 1; i < 200; i++)
                                        {
                                            strFolderPath = strBaseFolderPath + i.ToString();
                                            if (!Directory.Exists(strFolderPath))
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    if (Directory.Exists(strFolderPath) == false)
                                    {
                                        System.IO.Directory.CreateDirectory(strFolderPath);
                                    }
                                }
                        }
                        catch { throw; }
                        // Type 10 makes no directory here, because it builds its own directory
                        // path in the item section.
                        if (blIsCalendar == false)
                        {
                            if (iSavingType != 10)
                            {
                                System.IO.Directory.CreateDirectory(folderPath);
                            }
                        }
                    }
                }
                // Items are written only when the tree path equals a selected entry exactly (case
                // ignored), so ancestors on a selected branch get folders but not their items. A
                // folder whose display name contains favorite is never written.
                bool blCreateFolder = false;
                //Mapi Compare for UNSELECT
                for (int i = 0; i < ListSelectedPath.Count; i++)
                    if (ListSelectedPath.ElementAt(i).ToLower() == strTreePath.ToLower())
                    {
                        if (folderInfo.DisplayName.ToLower().Contains("favorite"))
                        {
                            break;
                        }
                        blCreateFolder = true;
                        break;
                    }
                // Type 10 writes only contact folders: any other class clears blCreateFolder,
                // while a null ContainerClass throws, is swallowed and leaves blCreateFolder as it
                // was.
                if (iSavingType == 10)
                {
                    try
                    {
                        LogConsole(0);
                        if (folderInfo.ContainerClass.IndexOf(compoGlobalVar.c_ContactClass, 0) != 0)
                            blCreateFolder = false;
                    }
                    catch { }
                }
                // Empty folders write nothing, so none of the per-folder files below are opened
                // for them.
                if (folderInfo.ContentCount > 0)
                {
                    if (blCreateFolder == true)
                    {
                        // One MBOX file per folder, named after the last path segment and placed
                        // inside that folder's directory: D:\out\Root\Inbox gives
                        // D:\out\Root\Inbox\Inbox.mbox.
                        if (iSavingType == 4)
                        {
                            if (folderInfo.ContentCount > 0)
                            {
                                string strMBoxfilename = string.Empty;
                                int nFolder = folderPath.LastIndexOf('\\');
                                if (nFolder != -1)
                                    strMBoxfilename = folderPath.Substring(nFolder + 1);
                                string strFilePath = folderPath + @"\" + strMBoxfilename + ".mbox";
                                mbox = new MboxrdStorageWriter(strFilePath, false);
                            }
                        }
                        else if (iSavingType == 10)
                        {
                            // Type 10 rebuilds the folder's directory from the output root: the
                            // relative path is cut from folderPath, the trailing backslash
                            // dropped, and each segment of strCurrentFolder is then created in
                            // turn.
                            string strFolderName2 = folderPath.Replace(strCurrentFolder, "");
                            strFolderName2 = strFolderName2.Remove(strFolderName2.Length - 1, 1);
                            int i = 1;
                            string strCommonFolder = strCurrentFolder;
                            // i starts at 1 only to enter the loop. Each pass adds the next
                            // segment under strFolderName2, creating it if missing, and the last
                            // segment ends the loop. When no segment holds ' - ' or '!',
                            // strFolderName2 ends equal to folderPath, the directory the vCard
                            // file is written into.
                            while (i != -1)
                            {
                                i = strCommonFolder.IndexOf('\\');
                                if (i != -1)
                                {
                                    string strcommon = strCommonFolder.Substring(0, i);
                                    try
                                    {
                                        // Inner segments are cut before their last ' - ', so
                                        // 'Store - Copy' becomes 'Store'; without ' - ',
                                        // LastIndexOf gives -1, Substring throws and the catch
                                        // keeps the segment whole.
                                        strcommon = strcommon.Substring(0, strcommon.LastIndexOf(" - "));
                                    }
                                    catch { }
                                    // Everything from the first '!' on is dropped: 'Name!x'
                                    // becomes 'Name'. The last segment gets only this cut, not the
                                    // ' - ' one.
                                    int i1 = strcommon.IndexOf('!', 0);
                                    if (i1 != -1)
                                        strcommon = strcommon.Remove(i1, strcommon.Length - i1);
                                    if (!Directory.Exists(strFolderName2 + @"\" + strcommon))
                                    {
                                        //create a folder
                                        strFolderName2 = strFolderName2 + @"\" + strcommon;
                                        System.IO.Directory.CreateDirectory(strFolderName2);
                                    }
                                    else strFolderName2 = strFolderName2 + @"\" + strcommon;
                                    strCommonFolder = strCommonFolder.Remove(0, i + 1);
                                }
                                else
                                {
                                    int i1 = strCommonFolder.IndexOf('!', 0);
                                    if (i1 != -1)
                                        strCommonFolder = strCommonFolder.Remove(i1, strCommonFolder.Length - i1);
                                    string strFolder = strCommonFolder;
                                    if (!Directory.Exists(strFolderName2 + @"\" + strFolder))
                                    {
                                        strFolderName2 = strFolderName2 + @"\" + strFolder;
                                        System.IO.Directory.CreateDirectory(strFolderName2);
                                        break;
                                    }
                                    else strFolderName2 = strFolderName2 + @"\" + strFolder;
                                    break;
                                }
                            }
                        }
                        //write
                        int nMsgCount = folderInfo.ContentCount;
                        int nIt = 0;
                        int nExtract = 0;
                        // The loop ends when stopping is requested, when every page is read, or in
                        // demo mode after 25 items; the checks inside the page end it at the same
                        // points.
                        while (GlobalChkStop == false && nIt < nMsgCount && (blDemo == false || nExtract < 25))
                        {
                            // With splitting on, CheckPstSize runs before each page and may
                            // replace folderInfo_Write through ref, so later pages of the same
                            // folder can go to a different target.
                            if (chk_maxfilesize.Checked == true)
                            {
                                CheckPstSize(ref folderInfo_Write, strTreePath, strCurrentFolder, folderInfo);
                            }
                            MessageInfoCollection messageInfos = folderInfo.GetContents(nIt, 100);
                            nIt = nIt + 100;
                            foreach (MessageInfo messageInfo in messageInfos)
                            {
                                // Each item has its own try, so a failing message is skipped
                                // without ending the folder.
                                try
                                {
                                    if (GlobalChkStop == true)
                                    {
                                        break;
                                    }
                                    if (blDemo == true)
                                        if (nExtract >= 25)
                                        {
                                            break;
                                        }
                                    // The counter goes up before extraction, so an item that fails
                                    // still uses up its number.
                                    nExtract++;
                                    LogConsole(nExtract);
                                    // Every item is extracted as a MapiMessage and converted to a
                                    // MailMessage with TNEF conversion on. Most formats save the
                                    // MailMessage, while the store target, type 9 calendars, type
                                    // 10, and Office 365 contacts and calendars use the
                                    // MapiMessage.
                                    MapiMessage msgmessage = pst.ExtractMessage(messageInfo);
                                    MailConversionOptions conversionOptions = new MailConversionOptions();
                                    conversionOptions.ConvertAsTnef = true;
                                    MailMessage mailmsg = msgmessage.ToMailMessage(conversionOptions);
                                    if (iSavingType == 0)
                                    {
                                        //PST
                                        try
                                        {
                                            // The message goes into the target folder chosen
                                            // above; a failure is swallowed.
                                            folderInfo_Write.AddMessage(msgmessage);
                                            continue;
                                        }
                                        catch { }
                                    }
                                    else if (iSavingType == 1)
                                    {
                                        //MSG
                                        string strActualFileName = string.Empty, strNewFilePath = string.Empty;

                                        // SetName gives the base name. If that file exists, the
                                        // name becomes the base, '(' and the item number: with
                                        // Report.msg taken, item 7 gives Report(7.msg.
                                        strActualFileName = SetName(mailmsg, nExtract);
                                        strNewFilePath = folderPath + @"\" + strActualFileName + ".msg";
                                        if (File.Exists(strNewFilePath))
                                        {
                                            strNewFilePath = folderPath + @"\" + strActualFileName + "(" + nExtract + ".msg";
                                        }
                                        // The create-and-delete probe tests whether the built name
                                        // can exist as a file: if the file exists afterwards it is
                                        // deleted and the name kept, otherwise the plain item
                                        // number is used, e.g. 7.msg. Errors inside the probe are
                                        // swallowed.
                                        try
                                        {
                                            using (FileStream f1 = File.Create(strNewFilePath))
                                            {
                                                File.Create(strNewFilePath).Close();
                                            }
                                        }
                                        catch { }
                                        if (File.Exists(strNewFilePath))
                                            File.Delete(strNewFilePath);
                                        else
                                            strNewFilePath = folderPath + @"\" + nExtract.ToString() + ".msg";
                                        mailmsg.Save(strNewFilePath, SaveOptions.DefaultMsgUnicode);
                                    }
                                    else if (iSavingType == 3)
                                    {
                                        // Type 3 covers both web formats: combo index 8 (MHTML)
                                        // saves the message directly, and any other index takes
                                        // the HTML path below.
                                        if (GlobalDestFormatIndex == 8)
                                        {
                                            //MHTML
                                            string strActualFileName = string.Empty, strNewMailFilePath = string.Empty;

                                            strActualFileName = SetName(mailmsg, nExtract);
                                            strNewMailFilePath = folderPath + @"\" + strActualFileName + ".mhtml";
                                            if (File.Exists(strNewMailFilePath))
                                            {
                                                strNewMailFilePath = folderPath + @"\" + strActualFileName + "(" + nExtract + ".mhtml";
                                            }
                                            try
                                            {
                                                using (FileStream f1 = File.Create(strNewMailFilePath))
                                                {
                                                    File.Create(strNewMailFilePath).Close();
                                                }
                                            }
                                            catch { }
                                            if (File.Exists(strNewMailFilePath))
                                                File.Delete(strNewMailFilePath);
                                            else
                                                strNewMailFilePath = folderPath + @"\" + nExtract.ToString() + ".mhtml";
                                            // MHTML uses the same naming steps as the other
                                            // formats and saves the MailMessage as it is, with no
                                            // header block.
                                            mailmsg.Save(strNewMailFilePath, SaveOptions.DefaultMhtml);
                                            continue;
                                        }
                                        else
                                        {
                                            // HTML is built in steps: the message is saved as a
                                            // temporary MSG named by item number, loaded back,
                                            // saved as HTML, and the MSG deleted; the HTML body is
                                            // then wrapped with a header block.
                                            string strDefaultFilePath = folderPath + @"\" + nExtract.ToString() + ".msg";
                                            mailmsg.Save(strDefaultFilePath, SaveOptions.DefaultMsgUnicode);
                                            //ONLY FOR HTML
                                            try
                                            {
                                                MailMessage oMessage1 = MailMessage.Load(strDefaultFilePath);
                                                string strActualFileName = string.Empty, strNewFilePath = string.Empty;

                                                strActualFileName = SetName(mailmsg, nExtract);
                                                strNewFilePath = folderPath + @"\" + strActualFileName + ".html";
                                                if (File.Exists(strNewFilePath))
                                                {
                                                    strNewFilePath = folderPath + @"\" + strActualFileName + "(" + nExtract + ".html";
                                                }
                                                try
                                                {
                                                    using (FileStream f1 = File.Create(strNewFilePath))
                                                    {
                                                        File.Create(strNewFilePath).Close();
                                                    }
                                                }
                                                catch { }
                                                if (File.Exists(strNewFilePath))
                                                    File.Delete(strNewFilePath);
                                                else
                                                    strNewFilePath = folderPath + @"\" + nExtract.ToString() + ".html";
                                                oMessage1.Save(strNewFilePath, SaveOptions.DefaultHtml);
                                                if (File.Exists(strDefaultFilePath))
                                                    File.Delete(strDefaultFilePath);

                                                // The HTML bytes are read here so the body can later
                                                // be placed after the header.
                                                byte[] arrbyte = File.ReadAllBytes(strNewFilePath);
                                                // Converted back to a MapiMessage only to list its
                                                // attachments.
                                                MapiMessage msgToWrite = MapiMessage.FromMailMessage(oMessage1);

                                                string strAttachment = string.Empty;
                                                // Attachment names take LongFileName first, then
                                                // DisplayName, then FileName. Empty names are left
                                                // out and each other name ends with ';', e.g.
                                                // a.pdf;b.png;.
                                                foreach (MapiAttachment attachment in msgToWrite.Attachments)
                                                {
                                                    string strFileName = string.Empty;
                                                    if (attachment.LongFileName != null)
                                                        strFileName = attachment.LongFileName;
                                                    else if (attachment.DisplayName != null)
                                                        strFileName = attachment.DisplayName;
                                                    else if (attachment.FileName != null)
                                                        strFileName = attachment.FileName;

                                                    if (strFileName.Length > 0)
                                                    {
                                                        strAttachment = strAttachment + strFileName;
                                                        strAttachment = strAttachment + ";";
                                                    }
                                                }

                                                // The header lists Date, From, To, CC, Bcc and
                                                // Subject when present, each in its own try so a
                                                // missing field is simply left out. Addresses and
                                                // subject are HTML-encoded; the date and attachment
                                                // names go in as they are.
                                                string strData = "<HTML><HEAD><META http-equiv=Content-Type content=\"text/html; charset=utf-8\"></HEAD><BODY>";
                                                //MESSAGE INFORMATION
                                                try
                                                {
                                                    if (oMessage1.Date.ToString().Length > 0)
                                                        strData = strData + "Date: " + oMessage1.Date.ToString() + "<BR>";
                                                }
                                                catch { }
                                                try
                                                {
                                                    if (oMessage1.From.ToString().Length > 0)
                                                        strData = strData + "From: " + System.Net.WebUtility.HtmlEncode(oMessage1.From.ToString()) + "<BR>";
                                                }
                                                catch { }
                                                try
                                                {
                                                    if (oMessage1.To.ToString().Length > 0)
                                                        strData = strData + "To: " + System.Net.WebUtility.HtmlEncode(oMessage1.To.ToString()) + "<BR>";
                                                }
                                                catch { }
                                                try
                                                {
                                                    if (oMessage1.CC.Count > 0)
                                                        strData = strData + "CC: " + System.Net.WebUtility.HtmlEncode(oMessage1.CC.ToString()) + "<BR>";
                                                }
                                                catch { }
                                                try
                                                {
                                                    if (oMessage1.Bcc.Count > 0)
                                                        strData = strData + "Bcc: " + System.Net.WebUtility.HtmlEncode(oMessage1.Bcc.ToString()) + "<BR>";
                                                }
                                                catch { }
                                                try
                                                {
                                                    if (oMessage1.Subject.Length > 0)
                                                        strData = strData + "Subject: " + System.Net.WebUtility.HtmlEncode(oMessage1.Subject) + "<BR>";
                                                }
                                                catch { }
                                                if (strAttachment.Length > 0)
                                                    strData = strData + "Attachment: " + strAttachment + "<BR>";
                                                strData += Environment.NewLine;
                                                // The saved HTML file is decoded as UTF-8, placed
                                                // after the header inside the new BODY, and written
                                                // back over the same file as UTF-8, matching the
                                                // meta tag.
                                                strData += System.Text.Encoding.UTF8.GetString(arrbyte);
                                                strData += "</BODY></HTML>";
                                                File.WriteAllBytes(strNewFilePath, System.Text.Encoding.UTF8.GetBytes(strData));
                                                continue;
                                            }
                                            catch
                                            {
                                                // If any step fails the temporary MSG is removed; an
                                                // HTML file saved before the failure stays.
                                                if (File.Exists(strDefaultFilePath))
                                                    File.Delete(strDefaultFilePath);
                                            }
                                        }
                                    }
                                    else if (iSavingType == 2)
                                    {
                                        //EML
                                        string strActualFileName = string.Empty, strNewFilePath = string.Empty;
                                        strActualFileName = SetName(mailmsg, nExtract);
                                        strNewFilePath = folderPath + @"\" + strActualFileName + ".eml";
                                        // For EMLX (combo index 4) the collision test looks at the
                                        // .emlx name, but the fallback name and the probe use
                                        // .eml; the x is added just before saving, so Report(7.eml
                                        // becomes Report(7.emlx.
                                        if (File.Exists(strNewFilePath + (GlobalDestFormatIndex == 4 ? "x" : "")))
                                        {
                                            strNewFilePath = folderPath + @"\" + strActualFileName + "(" + nExtract + ".eml";
                                        }
                                        try
                                        {
                                            using (FileStream f1 = File.Create(strNewFilePath))
                                            {
                                                File.Create(strNewFilePath).Close();
                                            }
                                        }
                                        catch { }
                                        if (File.Exists(strNewFilePath))
                                            File.Delete(strNewFilePath);
                                        else
                                            strNewFilePath = folderPath + @"\" + nExtract.ToString() + ".eml";
                                        if (GlobalDestFormatIndex == 4)
                                            strNewFilePath += "x";
                                        // The content is saved as EML whichever extension the name
                                        // ends with.
                                        mailmsg.Save(strNewFilePath, SaveOptions.DefaultEml);
                                    }
                                    else if (iSavingType == 4)
                                    {
                                        //MBOX
                                        mbox.WriteMessage(mailmsg);
                                    }
                                    else if (iSavingType == 5)
                                    {
                                        // PDF: the message goes through a temporary MSG to HTML
                                        // with the header block, the HTML is rendered to PDF, and
                                        // the attachments are embedded into it. The intermediate
                                        // files are named by item number, e.g. 7.msg and 7.html.
                                        string strMsgName = folderPath + @"\" + nExtract.ToString() + ".msg";
                                        mailmsg.Save(strMsgName, SaveOptions.DefaultMsgUnicode);
                                        //HTML HEADER
                                        try
                                        {
                                            MailMessage oMessage1 = MailMessage.Load(strMsgName);
                                            string strHtmlName = folderPath + @"\" + nExtract.ToString() + ".html";
                                            oMessage1.Save(strHtmlName, SaveOptions.DefaultHtml);
                                            if (File.Exists(strMsgName))
                                                File.Delete(strMsgName);

                                            byte[] arrbyte = File.ReadAllBytes(strHtmlName);

                                            // Converted back to a MapiMessage to read the
                                            // attachments, both for the header list and for
                                            // embedding.
                                            MapiMessage message = MapiMessage.FromMailMessage(oMessage1);

                                            string strAttachment = string.Empty;
                                            foreach (MapiAttachment attachment in message.Attachments)
                                            {
                                                string strFileName = string.Empty;
                                                if (attachment.LongFileName != null)
                                                    strFileName = attachment.LongFileName;
                                                else if (attachment.DisplayName != null)
                                                    strFileName = attachment.DisplayName;
                                                else if (attachment.FileName != null)
                                                    strFileName = attachment.FileName;

                                                if (strFileName.Length > 0)
                                                {
                                                    strAttachment = strAttachment + strFileName;
                                                    strAttachment = strAttachment + ";";
                                                }
                                            }

                                            string strData = "<HTML><HEAD><META http-equiv=Content-Type content=\"text/html; charset=utf-8\"></HEAD><BODY>";
                                            try
                                            {
                                                if (oMessage1.Date.ToString().Length > 0)
                                                    strData = strData + "Date: " + oMessage1.Date.ToString() + "<BR>";
                                            }
                                            catch { }
                                            try
                                            {
                                                if (oMessage1.From.ToString().Length > 0)
                                                    strData = strData + "From: " + System.Net.WebUtility.HtmlEncode(oMessage1.From.ToString()) + "<BR>";
                                            }
                                            catch { }
                                            try
                                            {
                                                if (oMessage1.To.ToString().Length > 0)
                                                    strData = strData + "To: " + System.Net.WebUtility.HtmlEncode(oMessage1.To.ToString()) + "<BR>";
                                            }
                                            catch { }
                                            try
                                            {
                                                if (oMessage1.CC.Count > 0)
                                                    strData = strData + "CC: " + System.Net.WebUtility.HtmlEncode(oMessage1.CC.ToString()) + "<BR>";
                                            }
                                            catch { }
                                            try
                                            {
                                                if (oMessage1.Bcc.Count > 0)
                                                    strData = strData + "Bcc: " + System.Net.WebUtility.HtmlEncode(oMessage1.Bcc.ToString()) + "<BR>";
                                            }
                                            catch { }
                                            try
                                            {
                                                if (oMessage1.Subject.Length > 0)
                                                    strData = strData + "Subject: " + System.Net.WebUtility.HtmlEncode(oMessage1.Subject) + "<BR>";
                                            }
                                            catch { }
                                            if (strAttachment.Length > 0)
                                                strData = strData + "Attachment: " + strAttachment + "<BR>";
                                            strData += Environment.NewLine;
                                            strData += System.Text.Encoding.UTF8.GetString(arrbyte);
                                            strData += "</BODY></HTML>";
                                            File.WriteAllBytes(strHtmlName, System.Text.Encoding.UTF8.GetBytes(strData));

                                            string strActualFileName = string.Empty, strNewFilePath = string.Empty;

                                            // Naming uses the reloaded message here, with the same
                                            // collision and probe steps as the other formats.
                                            strActualFileName = SetName(oMessage1, nExtract);
                                            strNewFilePath = folderPath + @"\" + strActualFileName + ".pdf";
                                            if (File.Exists(strNewFilePath))
                                            {
                                                strNewFilePath = folderPath + @"\" + strActualFileName + "(" + nExtract + ".pdf";
                                            }
                                            try
                                            {
                                                using (FileStream f1 = File.Create(strNewFilePath))
                                                {
                                                    File.Create(strNewFilePath).Close();
                                                }
                                            }
                                            catch { }
                                            if (File.Exists(strNewFilePath))
                                                File.Delete(strNewFilePath);
                                            else
                                                strNewFilePath = folderPath + '\\' + nExtract.ToString() + ".pdf";

                                            // With attachments, the first render goes to
                                            // converted_.pdf in the output folder, because the
                                            // stamped copy with embedded files is the one that
                                            // takes the final name; without attachments it renders
                                            // straight to the final name.
                                            String strPdfName = strNewFilePath;
                                            if (message.Attachments.Count > 0)
                                                strPdfName = folderPath + @"\" + "converted_" + ".pdf";
                                            var htmlToPdf = new NReco.PdfGenerator.HtmlToPdfConverter();
                                            // A failed render is swallowed and retried once: the
                                            // HTML is copied to converted_.html in the temp
                                            // folder, rendered to converted_.pdf there, copied
                                            // back to strPdfName, and both temp files deleted. An
                                            // error in this retry ends the item's try.
                                            try
                                            {
                                                htmlToPdf.GeneratePdfFromFile(strHtmlName, null, strPdfName);
                                            }
                                            catch
                                            { }
                                            if (File.Exists(strPdfName) == false)
                                            {
                                                // Path.GetTempPath ends with a separator, so the
                                                // names can be appended directly.
                                                string strTempHtmlName = System.IO.Path.GetTempPath() + "converted_" + ".html";
                                                string strTempPdfName = System.IO.Path.GetTempPath() + "converted_" + ".pdf";
                                                if (File.Exists(strHtmlName) == true)
                                                    File.Copy(strHtmlName, strTempHtmlName, true);
                                                htmlToPdf.GeneratePdfFromFile(strTempHtmlName, null, strTempPdfName);
                                                if (File.Exists(strTempPdfName) == true)
                                                    File.Copy(strTempPdfName, strPdfName, true);
                                                File.Delete(strTempHtmlName);
                                                File.Delete(strTempPdfName);
                                            }

                                            // Stamping reads the rendered PDF and writes a copy to
                                            // TempPdf.pdf in the output folder; FileMode.Create
                                            // overwrites the copy left by an earlier item.
                                            string strStampedPdfName = folderPath + @"\" + "TempPdf" + ".pdf";
                                            PdfReader reader = new PdfReader(strPdfName);
                                            FileStream stream = new FileStream(strStampedPdfName, FileMode.Create);
                                            PdfStamper stamper = new PdfStamper(reader, stream);
                                            PdfWriter writer = stamper.Writer;
                                            foreach (MapiAttachment attachment in message.Attachments)
                                            {
                                                string strFileName = string.Empty;
                                                if (attachment.LongFileName != null)
                                                    strFileName = attachment.LongFileName;
                                                else if (attachment.DisplayName != null)
                                                    strFileName = attachment.DisplayName;
                                                else if (attachment.FileName != null)
                                                    strFileName = attachment.FileName;
                                                // Only the part after the last backslash, slash or
                                                // colon is kept; a null name skips the attachment.
                                                strFileName = GetAttachmentFileName(strFileName);

                                                try
                                                {
                                                    if (strFileName != null)
                                                    {
                                                        // Each attachment is saved beside the PDF, embedded
                                                        // from that file (no byte array is passed), then
                                                        // deleted, so the file must exist on disk while it
                                                        // is embedded. A failure skips only that attachment.
                                                        attachment.Save(folderPath + @"\" + strFileName);
                                                        String fileName = folderPath + @"\" + strFileName;
                                                        PdfFileSpecification fileSpec = PdfFileSpecification.FileEmbedded(writer, fileName, fileName, null);
                                                        writer.AddFileAttachment(fileName, fileSpec);
                                                        if (File.Exists(fileName))
                                                            File.Delete(fileName);
                                                    }
                                                }
                                                catch { }
                                            }
                                            // The stamper is closed first so the stamped file is
                                            // complete before its reader and stream are closed.
                                            stamper.Close();
                                            reader.Close();
                                            stream.Close();
                                            // With attachments, the intermediate converted_.pdf is
                                            // deleted and the stamped copy becomes the final file.
                                            // Without them the stamped copy is dropped and the
                                            // direct render stays as the result.
                                            if (File.Exists(strStampedPdfName))
                                                if (message.Attachments.Count > 0)
                                                {
                                                    if (File.Exists(strPdfName))
                                                        File.Delete(strPdfName);
                                                    File.Copy(strStampedPdfName, strNewFilePath);
                                                    File.Delete(strStampedPdfName);
                                                }
                                                else
                                                {
                                                    if (File.Exists(strStampedPdfName))
                                                        File.Delete(strStampedPdfName);
                                                }
                                            // The wrapped HTML is removed only after the PDF
                                            // steps, since both render attempts read it.
                                            if (File.Exists(strHtmlName))
                                                File.Delete(strHtmlName);
                                            continue;
                                        }
                                        catch { }
                                    }
                                    else if (iSavingType == 6)
                                    {
                                        //PRINTED DOCUMENT
                                        string strEmlName = folderPath + @"\" + nExtract.ToString() + ".eml";
                                        // XPS: the message goes through a temporary EML to HTML.
                                        // Attachments are saved to an Attachments folder inside
                                        // the output folder, where a name already taken gets the
                                        // item number and '(' in front, e.g. 7(a.pdf.
                                        mailmsg.Save(strEmlName, SaveOptions.DefaultEml);
                                        try
                                        {
                                            MailMessage oMessage1 = MailMessage.Load(strEmlName);
                                            string strHtmlName = folderPath + @"\" + nExtract.ToString() + ".html";
                                            oMessage1.Save(strHtmlName, SaveOptions.DefaultHtml);
                                            if (File.Exists(strEmlName))
                                                File.Delete(strEmlName);

                                            byte[] arrbyte = File.ReadAllBytes(strHtmlName);
                                            MapiMessage message = MapiMessage.FromMailMessage(oMessage1);

                                            string strAttachment = string.Empty;
                                            foreach (MapiAttachment attachment in message.Attachments)
                                            {
                                                string strFileName = string.Empty;
                                                if (attachment.LongFileName != null)
                                                    strFileName = attachment.LongFileName;
                                                else if (attachment.DisplayName != null)
                                                    strFileName = attachment.DisplayName;
                                                else if (attachment.FileName != null)
                                                    strFileName = attachment.FileName;
                                                strFileName = GetAttachmentFileName(strFileName);

                                                string strAttachmentFolder = folderPath + @"\Attachments";
                                                if (!Directory.Exists(strAttachmentFolder))
                                                    Directory.CreateDirectory(strAttachmentFolder);
                                                string strAttachmentPath = strAttachmentFolder + @"\" + strFileName;
                                                if (File.Exists(strAttachmentPath))
                                                {
                                                    strFileName = nExtract.ToString() + "(" + strFileName;
                                                    strAttachmentPath = strAttachmentFolder + @"\" + strFileName;
                                                }
                                                attachment.Save(strAttachmentPath);

                                                // The header lists attachments under the names they
                                                // were saved with, including any numbered prefix.
                                                if (strFileName.Length > 0)
                                                {
                                                    strAttachment = strAttachment + strFileName;
                                                    strAttachment = strAttachment + ";";
                                                }
                                            }

                                            string strData = "<HTML><HEAD><META http-equiv=Content-Type content=\"text/html; charset=utf-8\"></HEAD><BODY>";
                                            try
                                            {
                                                if (oMessage1.Date.ToString().Length > 0)
                                                    strData = strData + "Date: " + oMessage1.Date.ToString() + "<BR>";
                                            }
                                            catch { }
                                            try
                                            {
                                                if (oMessage1.From.ToString().Length > 0)
                                                    strData = strData + "From: " + System.Net.WebUtility.HtmlEncode(oMessage1.From.ToString()) + "<BR>";
                                            }
                                            catch { }
                                            try
                                            {
                                                if (oMessage1.To.ToString().Length > 0)
                                                    strData = strData + "To: " + System.Net.WebUtility.HtmlEncode(oMessage1.To.ToString()) + "<BR>";
                                            }
                                            catch { }
                                            try
                                            {
                                                if (oMessage1.CC.Count > 0)
                                                    strData = strData + "CC: " + System.Net.WebUtility.HtmlEncode(oMessage1.CC.ToString()) + "<BR>";
                                            }
                                            catch { }
                                            try
                                            {
                                                if (oMessage1.Bcc.Count > 0)
                                                    strData = strData + "Bcc: " + System.Net.WebUtility.HtmlEncode(oMessage1.Bcc.ToString()) + "<BR>";
                                            }
                                            catch { }
                                            try
                                            {
                                                if (oMessage1.Subject.Length > 0)
                                                    strData = strData + "Subject: " + System.Net.WebUtility.HtmlEncode(oMessage1.Subject) + "<BR>";
                                            }
                                            catch { }
                                            if (strAttachment.Length > 0)
                                                strData = strData + "Attachment: " + strAttachment + "<BR>";
                                            strData += Environment.NewLine;
                                            strData += System.Text.Encoding.UTF8.GetString(arrbyte);
                                            strData += "</BODY></HTML>";
                                            // The wrapped HTML is also set as the message's
                                            // HtmlBody because the printer below renders the
                                            // message object; the HTML file is deleted only
                                            // afterwards.
                                            oMessage1.HtmlBody = strData;
                                            File.WriteAllBytes(strHtmlName, System.Text.Encoding.UTF8.GetBytes(strData));

                                            string strActualFileName = string.Empty, strNewFilePath = string.Empty;

                                            strActualFileName = SetName(oMessage1, nExtract);
                                            strNewFilePath = folderPath + @"\" + strActualFileName + ".xps";
                                            if (File.Exists(strNewFilePath))
                                            {
                                                strNewFilePath = folderPath + @"\" + strActualFileName + "(" + nExtract + ".xps";
                                            }
                                            try
                                            {
                                                using (FileStream f1 = File.Create(strNewFilePath))
                                                {
                                                    File.Create(strNewFilePath).Close();
                                                }
                                            }
                                            catch { }
                                            if (File.Exists(strNewFilePath))
                                                File.Delete(strNewFilePath);
                                            else
                                                strNewFilePath = folderPath + @"\" + nExtract.ToString() + ".xps";

                                            MailPrinter printer = new MailPrinter();
                                            printer.FormattingFlags = MessageFormattingFlags.None;
                                            printer.Print(oMessage1, strNewFilePath, PrintFormat.Xps);
                                            if (File.Exists(strHtmlName))
                                                File.Delete(strHtmlName);
                                            continue;
                                        }
                                        catch { }
                                    }
                                    else if (iSavingType == 7)
                                    {
                                        //DOC
                                        string strEmlName = folderPath + @"\" + nExtract.ToString() + ".eml";
                                        // DOC follows the XPS steps up to the wrapped HTML file.
                                        // That file is the conversion's input, so it must be
                                        // written before the call and is deleted only after it.
                                        mailmsg.Save(strEmlName, SaveOptions.DefaultEml);
                                        try
                                        {
                                            MailMessage oMessage1 = MailMessage.Load(strEmlName);
                                            string strHtmlName = folderPath + @"\" + nExtract.ToString() + ".html";
                                            oMessage1.Save(strHtmlName, SaveOptions.DefaultHtml);
                                            if (File.Exists(strEmlName))
                                                File.Delete(strEmlName);

                                            byte[] arrbyte = File.ReadAllBytes(strHtmlName);
                                            MapiMessage message = MapiMessage.FromMailMessage(oMessage1);

                                            string strAttachment = string.Empty;
                                            foreach (MapiAttachment attachment in message.Attachments)
                                            {
                                                string strFileName = string.Empty;
                                                if (attachment.LongFileName != null)
                                                    strFileName = attachment.LongFileName;
                                                else if (attachment.DisplayName != null)
                                                    strFileName = attachment.DisplayName;
                                                else if (attachment.FileName != null)
                                                    strFileName = attachment.FileName;
                                                strFileName = GetAttachmentFileName(strFileName);

                                                // Attachments are kept on disk in the Attachments
                                                // folder beside the document, as in the XPS branch.
                                                string strAttachmentFolder = folderPath + @"\Attachments";
                                                if (!Directory.Exists(strAttachmentFolder))
                                                {
                                                    Directory.CreateDirectory(strAttachmentFolder);
                                                }
                                                string strAttachmentPath = strAttachmentFolder + @"\" + strFileName;
                                                if (File.Exists(strAttachmentPath))
                                                {
                                                    strFileName = nExtract.ToString() + "(" + strFileName;
                                                    strAttachmentPath = strAttachmentFolder + @"\" + strFileName;
                                                }
                                                attachment.Save(strAttachmentPath);

                                                if (strFileName.Length > 0)
                                                {
                                                    strAttachment = strAttachment + strFileName;
                                                    strAttachment = strAttachment + ";";
                                                }
                                            }

                                            string strData = "<HTML><HEAD><META http-equiv=Content-Type content=\"text/html; charset=utf-8\"></HEAD><BODY>";
                                            try
                                            {
                                                if (oMessage1.Date.ToString().Length > 0)
                                                    strData = strData + "Date: " + oMessage1.Date.ToString() + "<BR>";
                                            }
                                            catch { }
                                            try
                                            {
                                                if (oMessage1.From.ToString().Length > 0)
                                                    strData = strData + "From: " + System.Net.WebUtility.HtmlEncode(oMessage1.From.ToString()) + "<BR>";
                                            }
                                            catch { }
                                            try
                                            {
                                                if (oMessage1.To.ToString().Length > 0)
                                                    strData = strData + "To: " + System.Net.WebUtility.HtmlEncode(oMessage1.To.ToString()) + "<BR>";
                                            }
                                            catch { }
                                            try
                                            {
                                                if (oMessage1.CC.Count > 0)
                                                    strData = strData + "CC: " + System.Net.WebUtility.HtmlEncode(oMessage1.CC.ToString()) + "<BR>";
                                            }
                                            catch { }
                                            try
                                            {
                                                if (oMessage1.Bcc.Count > 0)
                                                    strData = strData + "Bcc: " + System.Net.WebUtility.HtmlEncode(oMessage1.Bcc.ToString()) + "<BR>";
                                            }
                                            catch { }
                                            try
                                            {
                                                if (oMessage1.Subject.Length > 0)
                                                    strData = strData + "Subject: " + System.Net.WebUtility.HtmlEncode(oMessage1.Subject) + "<BR>";
                                            }
                                            catch { }
                                            if (strAttachment.Length > 0)
                                                strData = strData + "Attachment: " + strAttachment + "<BR>";
                                            strData += Environment.NewLine;
                                            strData += System.Text.Encoding.UTF8.GetString(arrbyte);
                                            strData += "</BODY></HTML>";
                                            oMessage1.HtmlBody = strData;
                                            File.WriteAllBytes(strHtmlName, System.Text.Encoding.UTF8.GetBytes(strData));

                                            string strActualFileName = string.Empty, strNewFilePath = string.Empty;

                                            strActualFileName = SetName(oMessage1, nExtract);
                                            strNewFilePath = folderPath + @"\" + strActualFileName + ".doc";
                                            if (File.Exists(strNewFilePath))
                                            {
                                                strNewFilePath = folderPath + @"\" + strActualFileName + "(" + nExtract + ".doc";
                                            }
                                            try
                                            {
                                                using (FileStream f1 = File.Create(strNewFilePath))
                                                {
                                                    File.Create(strNewFilePath).Close();
                                                }
                                            }
                                            catch { }
                                            if (File.Exists(strNewFilePath))
                                                File.Delete(strNewFilePath);
                                            else
                                                strNewFilePath = folderPath + @"\" + nExtract.ToString() + ".doc";

                                            // HTML_to_DOC picks the direction; the RTF branch
                                            // below differs only in this value and in the
                                            // extension.
                                            uo.ConvertFile(strHtmlName, strNewFilePath, eDirection.HTML_to_DOC);
                                            if (File.Exists(strHtmlName))
                                                File.Delete(strHtmlName);
                                            continue;
                                        }
                                        catch { }
                                    }
                                    else if (iSavingType == 8)
                                    {
                                        //RTF
                                        string strEmlName = folderPath + @"\" + nExtract.ToString() + ".eml";
                                        // RTF repeats the DOC steps: temporary EML, HTML with
                                        // header, attachments in the Attachments folder, then
                                        // conversion of the HTML file, which is deleted
                                        // afterwards.
                                        mailmsg.Save(strEmlName, SaveOptions.DefaultEml);
                                        try
                                        {
                                            MailMessage oMessage1 = MailMessage.Load(strEmlName);
                                            string strHtmlName = folderPath + @"\" + nExtract.ToString() + ".html";
                                            oMessage1.Save(strHtmlName, SaveOptions.DefaultHtml);
                                            if (File.Exists(strEmlName))
                                                File.Delete(strEmlName);

                                            byte[] arrbyte = File.ReadAllBytes(strHtmlName);
                                            MapiMessage message = MapiMessage.FromMailMessage(oMessage1);

                                            string strAttachment = string.Empty;
                                            foreach (MapiAttachment attachment in message.Attachments)
                                            {
                                                string strFileName = string.Empty;
                                                if (attachment.LongFileName != null)
                                                    strFileName = attachment.LongFileName;
                                                else if (attachment.DisplayName != null)
                                                    strFileName = attachment.DisplayName;
                                                else if (attachment.FileName != null)
                                                    strFileName = attachment.FileName;
                                                strFileName = GetAttachmentFileName(strFileName);

                                                string strAttachmentFolder = folderPath + @"\Attachments";
                                                if (!Directory.Exists(strAttachmentFolder))
                                                    Directory.CreateDirectory(strAttachmentFolder);
                                                string strAttachmentPath = strAttachmentFolder + @"\" + strFileName;
                                                if (File.Exists(strAttachmentPath))
                                                {
                                                    strFileName = nExtract.ToString() + "(" + strFileName;
                                                    strAttachmentPath = strAttachmentFolder + @"\" + strFileName;
                                                }
                                                attachment.Save(strAttachmentPath);

                                                if (strFileName.Length > 0)
                                                {
                                                    strAttachment = strAttachment + strFileName;
                                                    strAttachment = strAttachment + ";";
                                                }
                                            }

                                            string strData = "<HTML><HEAD><META http-equiv=Content-Type content=\"text/html; charset=utf-8\"></HEAD><BODY>";
                                            try
                                            {
                                                if (oMessage1.Date.ToString().Length > 0)
                                                    strData = strData + "Date: " + oMessage1.Date.ToString() + "<BR>";
                                            }
                                            catch { }
                                            try
                                            {
                                                if (oMessage1.From.ToString().Length > 0)
                                                    strData = strData + "From: " + System.Net.WebUtility.HtmlEncode(oMessage1.From.ToString()) + "<BR>";
                                            }
                                            catch { }
                                            try
                                            {
                                                if (oMessage1.To.ToString().Length > 0)
                                                    strData = strData + "To: " + System.Net.WebUtility.HtmlEncode(oMessage1.To.ToString()) + "<BR>";
                                            }
                                            catch { }
                                            try
                                            {
                                                if (oMessage1.CC.Count > 0)
                                                    strData = strData + "CC: " + System.Net.WebUtility.HtmlEncode(oMessage1.CC.ToString()) + "<BR>";
                                            }
                                            catch { }
                                            try
                                            {
                                                if (oMessage1.Bcc.Count > 0)
                                                    strData = strData + "Bcc: " + System.Net.WebUtility.HtmlEncode(oMessage1.Bcc.ToString()) + "<BR>";
                                            }
                                            catch { }
                                            try
                                            {
                                                if (oMessage1.Subject.Length > 0)
                                                    strData = strData + "Subject: " + System.Net.WebUtility.HtmlEncode(oMessage1.Subject) + "<BR>";
                                            }
                                            catch { }
                                            if (strAttachment.Length > 0)
                                                strData = strData + "Attachment: " + strAttachment + "<BR>";
                                            strData += Environment.NewLine;
                                            strData += System.Text.Encoding.UTF8.GetString(arrbyte);
                                            strData += "</BODY></HTML>";
                                            oMessage1.HtmlBody = strData;
                                            File.WriteAllBytes(strHtmlName, System.Text.Encoding.UTF8.GetBytes(strData));

                                            string strActualFileName = string.Empty, strNewFilePath = string.Empty;

                                            strActualFileName = SetName(oMessage1, nExtract);
                                            strNewFilePath = folderPath + @"\" + strActualFileName + ".rtf";
                                            if (File.Exists(strNewFilePath))
                                            {
                                                strNewFilePath = folderPath + @"\" + strActualFileName + "(" + nExtract + ".rtf";
                                            }
                                            try
                                            {
                                                using (FileStream f1 = File.Create(strNewFilePath))
                                                {
                                                    File.Create(strNewFilePath).Close();
                                                }
                                            }
                                            catch { }
                                            if (File.Exists(strNewFilePath))
                                                File.Delete(strNewFilePath);
                                            else
                                                strNewFilePath = folderPath + @"\" + nExtract.ToString() + ".rtf";

                                            // The HTML file must still exist here; it is removed
                                            // only after the RTF file is written.
                                            uo.ConvertFile(strHtmlName, strNewFilePath, eDirection.HTML_to_RTF);
                                            if (File.Exists(strHtmlName))
                                                File.Delete(strHtmlName);
                                            continue;
                                        }
                                        catch { }
                                    }
                                    else if (iSavingType == 9)
                                    {
                                        string strActualFileName = string.Empty, strNewFilePath = string.Empty;

                                        // Type 9 calendar folders: each appointment is saved to
                                        // its own calendar_n.ics in the Calendar directory chosen
                                        // above, its text is appended to Calendar.ics there, and
                                        // the single file is deleted, so one file gathers the
                                        // folder's appointments. Any failure skips the item.
                                        if (blIsCalendar)
                                        {
                                            try
                                            {
                                                strNewFilePath = strFolderPath + @"\" + "calendar_" + nExtract.ToString() + ".ics";
                                                string strCalendarFile = strFolderPath + @"\" + compoGlobalVar.c_StrCalendarFileName + ".ics";
                                                // A null result saves nothing, and an item that is
                                                // not a calendar fails the cast and is skipped by
                                                // the catch.
                                                MapiCalendar calendarmsg = (MapiCalendar)msgmessage.ToMapiMessageItem();
                                                if (calendarmsg != null)
                                                {
                                                    calendarmsg.Save(strNewFilePath, AppointmentSaveFormat.Ics);
                                                    try
                                                    {
                                                        byte[] arrayByte = File.ReadAllBytes(strNewFilePath);
                                                        string strEmlData = System.Text.Encoding.UTF8.GetString(arrayByte);
                                                        // A newline goes in only when Calendar.ics already
                                                        // exists, so the first entry starts at the top of
                                                        // the file.
                                                        if (File.Exists(strCalendarFile))
                                                            File.AppendAllText(strCalendarFile, Environment.NewLine);
                                                        File.AppendAllText(strCalendarFile, strEmlData);
                                                        File.Delete(strNewFilePath);
                                                    }
                                                    catch { }
                                                }
                                                continue;
                                            }
                                            catch { continue; }
                                        }

                                        // Other type 9 items are saved as EML with the usual
                                        // naming steps, and the file's last-write time is set to
                                        // the message date.
                                        strActualFileName = SetName(mailmsg, nExtract);
                                        strNewFilePath = folderPath + @"\" + strActualFileName + ".eml";
                                        if (File.Exists(strNewFilePath))
                                        {
                                            strNewFilePath = folderPath + @"\" + strActualFileName + "(" + nExtract + ".eml";
                                        }
                                        try
                                        {
                                            using (FileStream f1 = File.Create(strNewFilePath))
                                            {
                                                File.Create(strNewFilePath).Close();
                                            }
                                        }
                                        catch { }
                                        if (File.Exists(strNewFilePath))
                                            File.Delete(strNewFilePath);
                                        else
                                            strNewFilePath = folderPath + @"\" + nExtract.ToString() + ".eml";
                                        mailmsg.Save(strNewFilePath, SaveOptions.DefaultEml);
                                        DateTime dt1 = mailmsg.Date;
                                        File.SetLastWriteTime(strNewFilePath, dt1);
                                    }
                                    else if (iSavingType == 10)
                                    {
                                        // Each contact is appended as its own card to Contacts.vcf
                                        // in folderPath. The file is created with the header card
                                        // only when absent, so writing the same folder again
                                        // appends to the existing file.
                                        if (folderInfo.ContainerClass.IndexOf(compoGlobalVar.c_ContactClass, 0) == 0)
                                        {
                                            MapiContact contactmsg = (MapiContact)msgmessage.ToMapiMessageItem();
                                            string strFilePath = string.Empty;
                                            strFilePath = folderPath + @"\" + compoGlobalVar.c_StrContactFileName + compoGlobalVar.c_StrvCardExt;
                                            if (File.Exists(strFilePath) == false)
                                            {
                                                // WriteAllText leaves no trailing newline; the
                                                // newline appended before each card keeps the cards
                                                // apart.
                                                string strHeader = compoGlobalVar.c_StrBeginTag + Environment.NewLine + compoGlobalVar.c_StrVersionTag + Environment.NewLine + compoGlobalVar.c_StrEndTag;
                                                File.WriteAllText(strFilePath, strHeader);
                                            }
                                            string strContactData = string.Empty;
                                            //read contact properties and insert into vCard file
                                            strContactData = GetvCardProperties(contactmsg);
                                            File.AppendAllText(strFilePath, Environment.NewLine);
                                            File.AppendAllText(strFilePath, strContactData);
                                        }
                                    }
                                    else if (iSavingType == 11)
                                    {
                                        //TO OFFICE 365
                                        try
                                        {
                                            // Office 365 uploads by kind: contacts go through
                                            // CreateContact, appointments through a temp ICS file
                                            // loaded as an Appointment and added to the folder
                                            // created above, and every other item is appended to
                                            // that folder as a message. Failures are swallowed per
                                            // item.
                                            if (folderInfo.ContainerClass.IndexOf(compoGlobalVar.c_ContactClass, 0) == 0)
                                            {
                                                MapiContact contactmsg = (MapiContact)msgmessage.ToMapiMessageItem();
                                                Client.CreateContact(contactmsg);
                                            }
                                            else if (folderInfo.ContainerClass == compoGlobalVar.c_AppointmentClass)
                                            {
                                                MapiCalendar calendarmsg = (MapiCalendar)msgmessage.ToMapiMessageItem();
                                                string struFilePath = Path.GetTempPath();
                                                struFilePath = struFilePath + @"temp" + ".ics";
                                                // The old temp file is deleted before saving; the
                                                // file stays in the temp folder afterwards, and
                                                // CleanTemp deletes this same name.
                                                if (File.Exists(struFilePath))
                                                    File.Delete(struFilePath);
                                                calendarmsg.Save(struFilePath, AppointmentSaveFormat.Ics);
                                                Appointment appointment_o = Appointment.Load(struFilePath);
                                                Client.CreateAppointment(appointment_o, subfolder_Exchange.Uri);
                                            }
                                            else
                                            {
                                                Client.AppendMessage(subfolder_Exchange.Uri, mailmsg);
                                            }
                                        }
                                        catch
                                        { }
                                    }
                                }
                                catch
                                { }
                            }
                        }
                        // The MBOX writer opened for this folder is disposed before the children
                        // are walked, so each folder's file is closed before the next one opens.
                        if (iSavingType == 4 && mbox != null)
                            mbox.Dispose();
                    }
                }
                // Children receive this call's updated target, disk path, tree path and relative
                // path, so their paths extend this folder's. strLastFolderName holds this name
                // before the children run, and each child sets it again.
                if (folderInfo.HasSubFolders)
                {
                    strLastFolderName = strFolderName;
                    // Search Root clears the name first; both branches then recurse the same way.
                    if (strLastFolderName == "Search Root")
                    {
                        strLastFolderName = string.Empty;
                        foreach (FolderInfo fi in folderInfo.GetSubFolders())
                        {
                            ReadFolderStructure(iSavingType, fi, pst, folderInfo_Write, folderPath, strTreePath, strCurrentFolder, parentOffice365Folder);
                        }
                    }
                    else
                    {
                        foreach (FolderInfo fi in folderInfo.GetSubFolders())
                        {
                            ReadFolderStructure(iSavingType, fi, pst, folderInfo_Write, folderPath, strTreePath, strCurrentFolder, parentOffice365Folder);
                        }
                    }
                }
                else
                    strLastFolderName = string.Empty;
            }
            catch
            {
                // A folder that fails passes its error to the worker, which reports it.
                throw;
            }
        }

        /// <summary>
        /// Keeps only the text after the last backslash, slash or colon, so a name carrying a path
        /// is saved as a bare file name: C:\docs\a.pdf gives a.pdf. Null comes back as null, and a
        /// name ending in a separator gives an empty string.
        /// </summary>
        private static string GetAttachmentFileName(string strName)
        {
            if (strName == null)
                return strName;
            int n = strName.LastIndexOfAny(new char[] { '\\', '/', ':' });
            return n == -1 ? strName : strName.Substring(n + 1);
        }
    }
}
