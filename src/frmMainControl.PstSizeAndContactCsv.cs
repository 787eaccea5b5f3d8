/*
 * Keeps a PST export going past a size limit and turns a MAPI contact into one CSV row.
 * CheckPstSize runs during a write: once the current output file passes the limit chosen by
 * intPstSizeLimitIndex, it closes GlobalPST, creates the next numbered file, and rebuilds the
 * folder path being written. It updates shared form fields (GlobalPST, GlobalPSTfileName,
 * intPstSplitCount, blPstSplit, folderInfo_Write_Original) and hands the new leaf folder back
 * through the ref parameter. GetContactCsvLine writes quoted values at fixed column positions,
 * with empty values and bare commas holding the places of columns it does not fill. CsvText
 * escapes each text value for those quoted columns.
 */
using System;
using System.Windows.Forms;
using Aspose.Email.Storage;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Mapi;

namespace NorreRen
{
    public partial class frmMainControl : System.Windows.Forms.Form
    {
        /// <summary>
        /// When the output file has grown past the selected limit, closes it, creates the next
        /// numbered file, rebuilds the current folder path inside it and hands the leaf back
        /// through folderInfo_Write so the caller keeps writing there. Below the limit nothing
        /// changes. An exception in the size check is swallowed here; one after the open file
        /// was closed passes to the caller, as nothing can be written then.
        /// </summary>
        public void CheckPstSize(ref FolderInfo folderInfo_Write, string strTreePath, string strCurrentFolder, FolderInfo folderInfo)
        {
            // Marks whether the open file has already been disposed. The outer catch uses it to
            // swallow only failures that come before that point.
            bool blRollover = false;
            try
            {

                // The size is read from disk on every call, so it is whatever has been flushed to
                // the file at that moment.
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(GlobalPSTfileName);
                long pstSizeCheck = fileInfo.Length;
                // 2147483648 is 2^31 bytes, or 2 GiB. It is the fallback for any index other than
                // 0, 1 or 2, so an unknown selection still gets a limit.
                long pstSizeMaxCurrent = 2147483648; /* 2G */

                if (intPstSizeLimitIndex == 0)
                {
                    pstSizeMaxCurrent = 2147483648; /* 2G */
                }
                else if (intPstSizeLimitIndex == 1)
                {
                    // 5368709120 is 5 × 2^30 bytes and 10737418240 is 10 × 2^30 bytes, so all
                    // three limits use binary gigabytes.
                    pstSizeMaxCurrent = 5368709120; /* 5G */
                }
                else if (intPstSizeLimitIndex == 2)
                {
                    pstSizeMaxCurrent = 10737418240; /* 10G */
                }

                // The test is strict, so a file of exactly 2147483648 bytes under the 2 GiB limit
                // stays open and the next call checks it again.
                if (pstSizeCheck > pstSizeMaxCurrent)
                {
                    blPstSplit = true;
                    // The counter is raised before it is used, so the file name and display name
                    // below both carry the new number. After two rollovers, both end in 2.
                    intPstSplitCount++;

                    // The current storage must be closed before its name is replaced. From here on
                    // the old file can't be written, so blRollover is set at once and any later
                    // failure is rethrown.
                    GlobalPST.Dispose();
                    blRollover = true;

                    string newFilePath = GlobalPSTBaseFileName;
                    // Drops the last four characters of the base name. For C:\out\mail.pst this
                    // leaves C:\out\mail, and the number and the suffix from A are then added
                    // back.
                    newFilePath = newFilePath.Remove(newFilePath.Length - 4, 4);
                    newFilePath = newFilePath + A.cd6902a546ede1909a9c580067fafeed7.c87d510cb08e608de64c6b52d25460f88(7121) + intPstSplitCount.ToString() + A.cd6902a546ede1909a9c580067fafeed7.c87d510cb08e608de64c6b52d25460f88(7626);
                    GlobalPSTfileName = newFilePath;

                    // The new file is always created in the Unicode PST format, whatever format
                    // the earlier file had.
                    GlobalPST = PersonalStorage.Create(newFilePath, FileFormatVersion.Unicode);

                    string displayName = GlobalPSTDisplayName + A.cd6902a546ede1909a9c580067fafeed7.c87d510cb08e608de64c6b52d25460f88(7121) + intPstSplitCount.ToString();
                    GlobalPST.Store.ChangeDisplayName(displayName);

                    string newFolderName = string.Empty;
                    // The source file's name, without its directory and last four characters,
                    // becomes the top folder under the new root. With no backslash in the source
                    // path, newFolderName stays empty.
                    int lastIndexF = GlobalSrcPSTfileName.LastIndexOf('\\');
                    if (lastIndexF != -1)
                    {
                        newFolderName = GlobalSrcPSTfileName.Substring(lastIndexF + 1);
                        newFolderName = newFolderName.Substring(0, newFolderName.Length - 4);
                    }

                    try
                    {
                        FolderInfo newFolder = GlobalPST.RootFolder.AddSubFolder(newFolderName);

                        folderInfo_Write = newFolder;
                        // folderInfo_Write_Original is moved to the new top folder, so no shared
                        // reference is left pointing into the disposed storage.
                        folderInfo_Write_Original = folderInfo_Write;
                    }
                    catch { throw; }

                    try
                    {
                        string strPathTemp = string.Empty;

                        // Everything up to the marker from A, plus 12 characters counted from
                        // where the marker starts, is cut off. What remains is the relative folder
                        // path. With no marker, the whole string is used as the path.
                        int lastIndex = strCurrentFolder.LastIndexOf(A.cd6902a546ede1909a9c580067fafeed7.c87d510cb08e608de64c6b52d25460f88(7742));
                        if (lastIndex != -1)
                            strPathTemp = strCurrentFolder.Substring(lastIndex + 12);
                        else strPathTemp = strCurrentFolder;

                        string strPath = strPathTemp;

                        // The loop walks the path one backslash-separated segment at a time. It
                        // ends only through a break in the last-segment branch. For
                        // Inbox\Work\Done, Inbox and Work are handled here, and Done is handled
                        // below.
                        while (true)
                        {
                            int splitIndex = strPath.IndexOf('\\');
                            if (splitIndex != -1)
                            {
                                string folder = strPath.Substring(0, splitIndex);

                                // An existing subfolder is reused and a missing one is added, so
                                // repeated rollovers don't create duplicate folders.
                                FolderInfo folderGet = folderInfo_Write.GetSubFolder(folder);
                                if (folderGet == null)
                                    folderInfo_Write = folderInfo_Write.AddSubFolder(folder);
                                else folderInfo_Write = folderGet;

                                // Removes the segment just handled along with its backslash, so
                                // the next pass starts at the following segment.
                                strPath = strPath.Remove(0, splitIndex + 1);
                            }
                            else
                            {
                                // Only the leaf folder gets a container class, taken from the
                                // source folder in folderInfo. The intermediate folders above are
                                // always created without a class.
                                FolderInfo folderGet = folderInfo_Write.GetSubFolder(strPath);
                                if (folderGet == null)
                                {
                                    // This is a prefix test, so any class starting with
                                    // "IPF.Appointment" gets a plain appointment folder. A null
                                    // ContainerClass gets a folder without a class.
                                    if (folderInfo.ContainerClass != null && folderInfo.ContainerClass.IndexOf("IPF.Appointment", 0) == 0)
                                    {
                                        FolderInfo folderNew = folderInfo_Write.AddSubFolder(strPath, "IPF.Appointment");
                                        folderInfo_Write = folderNew;
                                        break;
                                    }
                                    else if (folderInfo.ContainerClass == "IPF.Note")
                                    {
                                        FolderInfo folderNew = folderInfo_Write.AddSubFolder(strPath, "IPF.Note");
                                        folderInfo_Write = folderNew;
                                        break;
                                    }
                                    else
                                    {
                                        FolderInfo folderNew = folderInfo_Write.AddSubFolder(strPath);
                                        folderInfo_Write = folderNew;
                                        break;
                                    }
                                }
                                else
                                {
                                    // If the leaf already exists, it is reused as is, whatever its
                                    // class.
                                    folderInfo_Write = folderGet;
                                    break;
                                }
                            }
                        }
                    }
                    catch { throw; }
                }
            }
            catch
            {
                // Before the rollover, a failure such as a missing file leaves everything
                // unchanged, so it is ignored and writing goes on. After the rollover, it is
                // rethrown.
                if (blRollover)
                    throw;
            }
        }

        /// <summary>
        /// Builds one CSV row for a contact. Each value is wrapped in quotes and followed by a
        /// comma, so the row ends with a trailing comma. Each property group is read inside its own
        /// try. If reading a group throws, for example when NameInfo is null, the catch adds empty
        /// quoted columns to match that group's count. This keeps every later column in the same
        /// position. A failure outside the groups stops the build, and whatever was built so far is
        /// returned.
        /// </summary>
        string GetContactCsvLine(MapiContact mapiContact)
        {
            string strSet = string.Empty;

            try
            {
                char chSplitComma = ',';
                char ch = '\"';

                try
                {
                    // Five name columns, in this order: prefix, given name, middle name, surname,
                    // generation.
                    strSet += ch + CsvText(mapiContact.NameInfo.DisplayNamePrefix) + ch + chSplitComma;
                    strSet += ch + CsvText(mapiContact.NameInfo.GivenName) + ch + chSplitComma;
                    strSet += ch + CsvText(mapiContact.NameInfo.MiddleName) + ch + chSplitComma;
                    strSet += ch + CsvText(mapiContact.NameInfo.Surname) + ch + chSplitComma;
                    strSet += ch + CsvText(mapiContact.NameInfo.Generation) + ch + chSplitComma;
                }
                catch
                {
                    strSet += ch + "" + ch + chSplitComma;
                    strSet += ch + "" + ch + chSplitComma;
                    strSet += ch + "" + ch + chSplitComma;
                    strSet += ch + "" + ch + chSplitComma;
                    strSet += ch + "" + ch + chSplitComma;
                }

                try
                {
                    strSet += ch + CsvText(mapiContact.ProfessionalInfo.CompanyName) + ch + chSplitComma;
                    strSet += ch + CsvText(mapiContact.ProfessionalInfo.DepartmentName) + ch + chSplitComma;
                    strSet += ch + CsvText(mapiContact.ProfessionalInfo.Title) + ch + chSplitComma;
                }
                catch
                {
                    strSet += ch + "" + ch + chSplitComma;
                    strSet += ch + "" + ch + chSplitComma;
                    strSet += ch + "" + ch + chSplitComma;
                }

                try
                {
                    strSet += ch + CsvText(mapiContact.PhysicalAddresses.WorkAddress.Street) + ch + chSplitComma;
                }
                catch
                {
                    strSet += ch + "" + ch + chSplitComma;
                }
                // Two bare commas stand for two columns with no value after the work street, so
                // city stays in its fixed position.
                strSet += chSplitComma;
                strSet += chSplitComma;

                try
                {
                    strSet += ch + CsvText(mapiContact.PhysicalAddresses.WorkAddress.City) + ch + chSplitComma;
                    strSet += ch + CsvText(mapiContact.PhysicalAddresses.WorkAddress.StateOrProvince) + ch + chSplitComma;
                    strSet += ch + CsvText(mapiContact.PhysicalAddresses.WorkAddress.PostalCode) + ch + chSplitComma;
                    strSet += ch + CsvText(mapiContact.PhysicalAddresses.WorkAddress.Country) + ch + chSplitComma;
                }
                catch
                {
                    strSet += ch + "" + ch + chSplitComma;
                    strSet += ch + "" + ch + chSplitComma;
                    strSet += ch + "" + ch + chSplitComma;
                    strSet += ch + "" + ch + chSplitComma;
                }

                try
                {
                    strSet += ch + CsvText(mapiContact.PhysicalAddresses.HomeAddress.Street) + ch + chSplitComma;
                }
                catch
                {
                    strSet += ch + "" + ch + chSplitComma;
                }
                strSet += chSplitComma;
                strSet += chSplitComma;

                try
                {
                    strSet += ch + CsvText(mapiContact.PhysicalAddresses.HomeAddress.City) + ch + chSplitComma;
                    strSet += ch + CsvText(mapiContact.PhysicalAddresses.HomeAddress.StateOrProvince) + ch + chSplitComma;
                    strSet += ch + CsvText(mapiContact.PhysicalAddresses.HomeAddress.PostalCode) + ch + chSplitComma;
                    strSet += ch + CsvText(mapiContact.PhysicalAddresses.HomeAddress.Country) + ch + chSplitComma;
                }
                catch
                {
                    strSet += ch + "" + ch + chSplitComma;
                    strSet += ch + "" + ch + chSplitComma;
                    strSet += ch + "" + ch + chSplitComma;
                    strSet += ch + "" + ch + chSplitComma;
                }

                // Eight unused columns sit between the home address and the business fax.
                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;

                try
                {
                    strSet += ch + CsvText(mapiContact.ElectronicAddresses.BusinessFax.FaxNumber) + ch + chSplitComma;
                }
                catch
                {
                    strSet += ch + "" + ch + chSplitComma;
                }

                try
                {
                    strSet += ch + CsvText(mapiContact.Telephones.BusinessTelephoneNumber) + ch + chSplitComma;
                }
                catch
                {
                    strSet += ch + "" + ch + chSplitComma;
                }
                // Five empty columns follow the business phone, and two follow the home phone, so
                // that mobile lands in its fixed column.
                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;

                try
                {
                    strSet += ch + CsvText(mapiContact.Telephones.HomeTelephoneNumber) + ch + chSplitComma;
                }
                catch
                {
                    strSet += ch + "" + ch + chSplitComma;
                }
                strSet += chSplitComma;
                strSet += chSplitComma;

                try
                {
                    strSet += ch + CsvText(mapiContact.Telephones.MobileTelephoneNumber) + ch + chSplitComma;
                }
                catch
                {
                    strSet += ch + "" + ch + chSplitComma;
                }
                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;

                // An empty quoted column comes first. "E-mail 1 Address" is then written as fixed
                // text in two columns, whatever the contact holds.
                strSet += ch + "" + ch + chSplitComma;
                strSet += ch + "E-mail 1 Address" + ch + chSplitComma;

                strSet += chSplitComma;
                strSet += chSplitComma;

                strSet += ch + "E-mail 1 Address" + ch + chSplitComma;

                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;

                try
                {
                    // Only Email1 is exported. Its address type is always written as the fixed
                    // text SMTP in the next column.
                    strSet += ch + CsvText(mapiContact.ElectronicAddresses.Email1.EmailAddress) + ch + chSplitComma;
                }
                catch
                {
                    strSet += ch + "" + ch + chSplitComma;
                }

                strSet += ch + "SMTP" + ch + chSplitComma;
                strSet += ch + "" + ch + chSplitComma;

                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;

                try
                {
                    // Gender is appended through concatenation without CsvText, so its text form
                    // is written as is. ch.ToString() makes the + operator string concatenation
                    // from the first operand.
                    strSet += ch.ToString() + mapiContact.PersonalInfo.Gender + ch + chSplitComma;
                }
                catch { strSet += ch + "" + ch + chSplitComma; }

                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;

                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;

                try
                {
                    // Notes go through CsvText, so embedded quotes are doubled. Line breaks are
                    // kept inside the quoted column.
                    strSet += ch + CsvText(mapiContact.PersonalInfo.Notes) + ch + chSplitComma;
                }
                catch { strSet += ch + "" + ch + chSplitComma; }

                strSet += chSplitComma;
                strSet += chSplitComma;
                strSet += chSplitComma;

                try
                {
                    // A fixed "0" is written here and again before the spouse name. Nothing from
                    // the contact is read for these two columns.
                    strSet += ch + "0" + ch + chSplitComma;
                }
                catch { strSet += ch + "" + ch + chSplitComma; }


                try
                {
                    // The Private flag is written through its text form, without CsvText.
                    strSet += ch.ToString() + mapiContact.OtherFields.Private + ch + chSplitComma;
                }
                catch { strSet += ch + "" + ch + chSplitComma; }

                strSet += chSplitComma;
                strSet += chSplitComma;

                try
                {
                    strSet += ch + "0" + ch + chSplitComma;
                }
                catch { strSet += ch + "" + ch + chSplitComma; }

                try
                {
                    // The spouse name is the last column of the row. The row still ends with a
                    // comma after it.
                    strSet += ch + CsvText(mapiContact.PersonalInfo.SpouseName) + ch + chSplitComma;
                }
                catch { strSet += ch + "" + ch + chSplitComma; }
            }
            catch { }

            // On an early failure the row can be shorter than usual. For a contact where every
            // group succeeds, all columns are present.
            return strSet;
        }

        /// <summary>
        /// A value for a quoted CSV column: each quote is doubled, as CSV escapes it.
        /// </summary>
        private static string CsvText(string value)
        {
            // A null value becomes an empty column, and other values have each quote doubled. For
            // example, He said "hi" becomes He said ""hi"", which the caller then wraps in quotes.
            return value == null ? string.Empty : value.Replace("\"", "\"\"");
        }
    }
}
