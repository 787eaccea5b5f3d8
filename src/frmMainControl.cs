/*
 * Converts a list of source PST files either into folders of an Exchange mailbox or into new PST
 * files, and drives the form controls around the conversion. When the form loads, PopulateControls
 * sets defaults and needs srcMboxFiles to hold at least one path. BulkConversion goes through each
 * source: it creates a mailbox folder named after the source, opens the source with
 * PersonalStorage.FromFile, and passes it to ReadFolderStructure with mode 11 and that folder.
 * BulkConversionPST writes either into one destination PST with a subfolder per source, or into
 * one numbered PST per source, and passes each source to ReadFolderStructure with mode 0. Both
 * loops share GlobalChkStop, GlobalPST, txtPST.Text and srcMboxFiles.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SautinSoft;
using WindowsFormsApplication1;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Collections.Generic;
using Aspose.Email;
using Aspose.Email.Clients;
using Aspose.Email.Storage;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Mapi;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using Encoding = System.Text.Encoding;

namespace NorreRen
{
    public partial class frmMainControl : System.Windows.Forms.Form
    {
        /// <summary>
        /// Destination PST path: txtPST.Text for a single output, or the numbered per-source path
        /// in append mode.
        /// </summary>
        private string GlobalPSTfileName;
        private string GlobalPSTBaseFileName;
        private ExchangeMailboxInfo GlobalSelectedMailBox;
        private ExchangeFolderInfo GlobalSelectedFolderInfo;
        private int GlobalDestFormatIndex;
        private FolderInfo PSTReaderfolder;
        /// <summary>
        /// Read at the start of every source iteration in both bulk loops; when true the loop
        /// breaks and the closing message reports an interruption.
        /// </summary>
        private bool GlobalChkStop;
        private string GlobalPSTDisplayName;
        private string GlobalSrcPSTfileName;
        private string GlobalMBoxSelectedFolderName2;
        private string GlobalMBoxSelectedFolderName3 = string.Empty;
        private int GlobalCalcPSTStrLen;
        /// <summary>
        /// Destination store that BulkConversionPST writes into. Both bulk methods dispose it at
        /// the end, and append mode also disposes it before creating each new file.
        /// </summary>
        private PersonalStorage GlobalPST;

        /// <summary>
        /// Picks the file-name pattern in SetName: 0 to 9 are handled, and any other value gives an
        /// empty name.
        /// </summary>
        private int GlobalDateFormatIndex;
        string strHTML;

        UseOffice uo;

        public System.Collections.Generic.List<string> ListSelectedPath;

        public bool blProfessionalEd;
        public string strApplicationTitle;
        public string strMessageBoxCaption;
      
        private string strFileExtConv = string.Empty;
        public bool blDemo;

        bool GlobalStopUnwantedFillSrc;

        System.Threading.Thread fillSrcThread;


        /// <summary>
        /// Full paths of the source files. PopulateControls reads element 0, so the list must be
        /// filled before the form loads.
        /// </summary>
        public ArrayList srcMboxFiles = new ArrayList();

        public string GlobalFolderName = string.Empty;

        string GlobalMBoxSelectedFileName;
        string GlobalOutLookVersion = string.Empty;
      
        string GlobalExchUserName;
        int GlobalExchTimeOut;
        int GlobalSrcFormatIndex;
        string GlobalOffice365FolderPath;

        private ProgressBar progMailBox;
        private OpenFileDialog ctlOpenFileDlg;
        private TextBox txtMBox;
        private System.Windows.Forms.SaveFileDialog ctlPSTSaveFile;
        private RadioButton radPSTFile;
        private System.ComponentModel.IContainer components;
        private TextBox txtPST;
        private Label lblPST;
        private Label lblMBox;
        private Label lblSelectedPath;
        private Button cmdPST;
        private System.Windows.Forms.FolderBrowserDialog ctlPSTFolderBrowserDlg;
        private ArrayList ArrListParentFolderName = new ArrayList();
        private ArrayList ArrListSubFolderName = new ArrayList();
        private int GlobalFolderLevel = 1;
        private Label lblPSTFolders;
        private ProgressBar progPSTReader;
        private Label lblMBoxFolders;
        private Label lblMessageCount;
        private DataGridView dataGridView1;
        private GroupBox grpMBox;
        private PictureBox pictureBox1;
        private PictureBox pictureBox2;
        private Button cmdConvert;
        private ComboBox cmbDestFormat;
        private ComboBox cmbPSTFormats;
        private Label lblHelp;
        private Label lblConvertTo;
        private Button cmdStop;
        private PictureBox pictureBox3;
        private CheckBox ChkbxAppend;
        private CheckBox chkbxCreateSingleMergeFile;
        private ComboBox cbNameConventionFormat;
        private Label lblPassword;
        private TextBox txtUserName;
        private TextBox txtPassword;
        private Label lblUserName;
        private BackgroundWorker imapBackgroundWorker;
        private Label lblFileFormat;
        private Label lblImportedMessages;
        private Button btnBrowse;
        private IEWSClient exchangeClient;
        /// <summary>
        /// Attaches the closing handler after InitializeComponent, once the form's controls exist.
        /// </summary>
        public frmMainControl()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

           this.FormClosing += new FormClosingEventHandler(frmMainControl_FormClosing);
        }

        /// <summary>
        /// Must be assigned before BulkConversion runs, because it calls CreateFolder on this
        /// client.
        /// </summary>
        public IEWSClient Client
        {
            get { return exchangeClient; }
            set { exchangeClient = value; }
        }

        #region Controls

        /// <summary>
        /// Pads the title with leading dashes so it appears roughly centred. Example: Width 400
        /// gives halfWidth 200 (integer division), title width 100 gives gap 150, and with a dash
        /// width of 5 the loop runs for x = 0 to 140, adding 29 dashes to the first one, so 30
        /// dashes in all.
        /// </summary>
        void CenterTitle()
        {
            Graphics gr = this.CreateGraphics();
            float halfWidth = this.Width / 2;
            SizeF textSize = gr.MeasureString(this.Text.Trim(), this.Font);
            double gap = halfWidth - (textSize.Width / 2);
            textSize = gr.MeasureString("-", this.Font);
            double dashWidth = textSize.Width;
            string dashes = "-";
            for (double x = 0; x + dashWidth < gap; x = x + dashWidth)
            {
                dashes = dashes + "-";
            }
            // The Graphics object from CreateGraphics holds a device context, so it is released
            // once measuring is done.
            gr.Dispose();
            this.Text = dashes + this.Text.Trim();
        }
        #endregion

       
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed components are disposed only on an explicit Dispose, not from the finalizer
            // path.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

 


        /// <summary>
        /// Sets defaults first, then applies control properties, then calls CleanTemp.
        /// </summary>
        private void frmMainControl_Load(object sender, System.EventArgs e)
        {
            this.PopulateControls();
            this.SetControlsProperty();
            this.CleanTemp();
        }

      

        
        /// <summary>
        /// Sets the default indexes, visibility and edition-specific options. It always returns
        /// true.
        /// </summary>
        private bool PopulateControls()
        {
            // The demo hides the Convert button; the full edition shows it and disables
            // pictureBox1.
            if (blDemo) { cmdConvert.Visible = false; }
            else { cmdConvert.Visible = true; pictureBox1.Enabled = false; }


            GlobalDateFormatIndex = 0;
            cmbPSTFormats.SelectedIndex = 0;

            cmbDestFormat.SelectedIndex = 0;
            GlobalDestFormatIndex = 0;
            cmbPSTFormats.Enabled = false;

            ChkbxAppend.Visible = false;
            chkbxCreateSingleMergeFile.Visible = false;
            cbNameConventionFormat.Visible = false;


            strFileExtConv = ".PST";

            lblFileFormat.Visible = false;
            cmbPSTFormats.Visible = false;
            lblHelp.Visible = false;
            txtPST.Visible = false;
            btnBrowse.Visible = false;
            lblUserName.Visible = true;
            txtUserName.Visible = true;
            lblPassword.Visible = true;
            txtPassword.Visible = true;
            txtUserName.Enabled = true;
            txtPassword.Enabled = true;

            // Each RemoveAt(4) shifts the later items down, so ten calls remove the entries at
            // original positions 4 to 13 and keep 0 to 3. The combo must hold at least 14 items or
            // this throws ArgumentOutOfRangeException.
            if (!blProfessionalEd)
            {
                cmbDestFormat.Items.RemoveAt(4); cmbDestFormat.Items.RemoveAt(4); cmbDestFormat.Items.RemoveAt(4);
                cmbDestFormat.Items.RemoveAt(4); cmbDestFormat.Items.RemoveAt(4); cmbDestFormat.Items.RemoveAt(4);
                cmbDestFormat.Items.RemoveAt(4); cmbDestFormat.Items.RemoveAt(4); cmbDestFormat.Items.RemoveAt(4);
                cmbDestFormat.Items.RemoveAt(4);

            }

            cbNameConventionFormat.SelectedIndex = 0;
            // Throws if srcMboxFiles is empty. For "C:\mail\box.pst" the label shows "box.pst"; a
            // path without a backslash leaves the label unchanged.
            int iLastBackslash = srcMboxFiles[0].ToString().LastIndexOf("\\");
            if (iLastBackslash != -1)
            {
                string strFileName = srcMboxFiles[0].ToString().Substring(iLastBackslash + 1);

                lblMBox.Text = strFileName;
            }
            return true;
        }

        /// <summary>
        /// Builds a name without an extension from the subject, sender and date, in the order
        /// chosen by GlobalDateFormatIndex. destination is used only by pattern 9.
        /// </summary>
        private string SetName(Aspose.Email.MailMessage message, int destination)
        {
            string strConvertedFileName = string.Empty;
            string strSubject = string.Empty;
            string strFrom = string.Empty;
            string strDay = string.Empty;
            string strMonth = string.Empty;
            string strYear = string.Empty;
            string strHour = string.Empty;
            string strMinute = string.Empty;
            string strSecond = string.Empty;

            try
            {
                // Replaces characters that Windows forbids in file names, plus tab and newline,
                // with underscores. A null subject throws into the empty catch, and the subject
                // part stays empty.
                if (message.Subject.Length > 0)
                {
                    strSubject = message.Subject;
                    strSubject = strSubject.Replace(':', '_');
                    strSubject = strSubject.Replace('*', '_');
                    strSubject = strSubject.Replace('?', '_');
                    strSubject = strSubject.Replace('>', '_');
                    strSubject = strSubject.Replace('<', '_');
                    strSubject = strSubject.Replace('|', '_');
                    strSubject = strSubject.Replace('"', '_');
                    strSubject = strSubject.Replace('\\', '_');
                    strSubject = strSubject.Replace('/', '_');
                    strSubject = strSubject.Replace('\t', '_');
                    strSubject = strSubject.Replace('\n', '_');
                }
            }
            catch { }
            try
            {
                // A null sender is caught the same way and leaves strFrom empty.
                if (message.From.ToString().Length > 0)
                {
                    strFrom = message.From.ToString();
                    strFrom = strFrom.Replace(':', '_');
                    strFrom = strFrom.Replace('*', '_');
                    strFrom = strFrom.Replace('?', '_');
                    strFrom = strFrom.Replace('>', '_');
                    strFrom = strFrom.Replace('<', '_');
                    strFrom = strFrom.Replace('|', '_');
                    strFrom = strFrom.Replace('"', '_');
                    strFrom = strFrom.Replace('\\', '_');
                    strFrom = strFrom.Replace('/', '_');
                    strFrom = strFrom.Replace('\t', '_');
                    strFrom = strFrom.Replace('\n', '_');
                }
            }
            catch { }
            try
            {
                // Date parts are not zero-padded: 5 March 2024 at 9:07:04 gives "5", "3", "2024",
                // "9", "7", "4".
                strDay = message.Date.Day.ToString();
                strMonth = message.Date.Month.ToString();
                strYear = message.Date.Year.ToString();
                strHour = message.Date.Hour.ToString();
                strMinute = message.Date.Minute.ToString();
                strSecond = message.Date.Second.ToString();
            }
            catch { }

            // With the example date and subject "Hi", pattern 0 gives "Hi_5_3_2024" and pattern 8
            // gives "2024_3_5_<from>_Hi".
            if (GlobalDateFormatIndex == 0)
            {
                strConvertedFileName = (strSubject + "_" + strDay + "_" + strMonth + "_" + strYear);
            }
            else if (GlobalDateFormatIndex == 1)
            {
                strConvertedFileName = (strFrom + "_" + strSubject + "_" + strYear + "_" + strMonth + "_" + strDay);
            }
            else if (GlobalDateFormatIndex == 2)
            {
                strConvertedFileName = (strFrom + "_" + strSubject + "_" + strDay + "_" + strMonth + "_" + strYear);
            }
            else if (GlobalDateFormatIndex == 3)
            {
                strConvertedFileName = (strDay + "_" + strMonth + "_" + strYear + "_" + strFrom + "_" + strSubject);
            }
            else if (GlobalDateFormatIndex == 4)
            {
                strConvertedFileName = (strYear + "_" + strMonth + "_" + strDay + "_" + strHour + "_" + strMinute + "_" + strSecond + "_" + strFrom + "_" + strSubject);
            }
            else if (GlobalDateFormatIndex == 5)
            {
                // Hour and minute are joined without a separator, so 9:07 becomes "97" and the
                // name is "2024_3_5_97".
                strConvertedFileName = (strYear + "_" + strMonth + "_" + strDay + "_" + strHour + strMinute);
            }
            else if (GlobalDateFormatIndex == 6)
            {
                strConvertedFileName = (strFrom + "_" + strYear + "_" + strMonth + "_" + strDay + "_" + strHour + strMinute);
            }
            else if (GlobalDateFormatIndex == 7)
            {
                strConvertedFileName = (strMonth + "_" + strDay + "_" + strYear + "_" + strSubject + "_" + strFrom);
            }
            else if (GlobalDateFormatIndex == 8)
            {
                strConvertedFileName = (strYear + "_" + strMonth + "_" + strDay + "_" + strFrom + "_" + strSubject);
            }
            else if (GlobalDateFormatIndex == 9)
                strConvertedFileName = destination.ToString();
            return strConvertedFileName;
        }

        /// <summary>
        /// Sends each source PST into the Exchange mailbox. Unlike BulkConversionPST, the first
        /// failing source shows its error, resets the controls and returns, so later sources are
        /// not processed.
        /// </summary>
        private void BulkConversion()
        {
            try
            {
                for (int v = 0; v < srcMboxFiles.Count; v++)
                {
                    PersonalStorage srcPST = null;
                    try
                    {
                        // Sources already converted stay in the mailbox when the loop stops.
                        if (GlobalChkStop)
                        {
                            break;
                        }

                        string strtempFileName = string.Empty;
                        // Takes the file name after the last backslash and drops its last four
                        // characters, so "C:\in\box.pst" gives "box". Without a backslash the stem
                        // stays empty, and a name shorter than four characters makes Substring
                        // throw into the per-file catch.
                        int iLastBackslash = srcMboxFiles[v].ToString().LastIndexOf("\\");
                        if (iLastBackslash != -1)
                        {
                            strtempFileName = srcMboxFiles[v].ToString().Substring(iLastBackslash + 1);
                            GlobalMBoxSelectedFileName = strtempFileName;
                            strtempFileName = strtempFileName.Substring(0, strtempFileName.Length - 4);
                        }

                            // In this path txtPST.Text is a folder-path prefix inside the mailbox,
                            // not a PST file.
                            string svRoot = txtPST.Text + "\\" + strtempFileName;
                            GlobalOffice365FolderPath = svRoot;                      

                            // Client and GlobalSelectedMailBox must both be set before a run,
                            // because the mailbox folder is created under the mailbox root.
                            GlobalSelectedFolderInfo = Client.CreateFolder(GlobalSelectedMailBox.RootUri, svRoot);                   

                        // Recorded before ReadFolderStructure runs, which receives the same path
                        // as an argument.
                        GlobalSrcPSTfileName = srcMboxFiles[v].ToString();
                        srcPST = PersonalStorage.FromFile(srcMboxFiles[v].ToString());
                        ReadFolderStructure(11, srcPST.RootFolder, srcPST, null, "", srcMboxFiles[v].ToString(),"", GlobalSelectedFolderInfo);
                        // Each source is disposed right after reading; the catch below disposes it
                        // when reading fails.
                        srcPST.Dispose();
                    }
                    catch (Exception ex)
                    {
                        if (srcPST != null)
                            srcPST.Dispose();
                        MessageBox.Show(ex.Message);
                        SetControlsProperty();
                        return;
                    }
                }
                // Releases any open destination store before the result is reported.
                if (GlobalPST != null)
                    GlobalPST.Dispose();

                string message; 
                if (GlobalChkStop)
                {
                    message = "Processing Interrupted.\r\n\r\n";
                }
                else
                {
                    message = "Process completed successfully and saved to:\r\n\r\n";
                }
                // The reported location is the mailbox path prefix the user entered.
                string strPgmLocation = txtPST.Text.Trim();

                message += "\t" + strPgmLocation;


                // Controls are reset before the modal message so the form is usable once it is
                // closed.
                SetControlsProperty();
                TopMostMessageBox.Show(message, this.strMessageBoxCaption);
                
                if (blDemo)
                {
                    message = "Buy Full version of the tool to use all the features of the converter";
                    

                    TopMostMessageBox.Show(message, this.strMessageBoxCaption);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                SetControlsProperty();
            }           

        }

        /// <summary>
        /// Sends sources into PST output. Without append, everything goes into one new Unicode PST
        /// at txtPST.Text with one subfolder per source. With append, each source gets its own
        /// numbered PST. A failing source is recorded and the loop moves on.
        /// </summary>
        private void BulkConversionPST()
        {
            try
            {
                string destMBox = string.Empty;

                // The single destination is created once, before the loop, and its display name
                // comes from the save dialog's FileName.
                if (!ChkbxAppend.Checked)
                {
                    GlobalPSTfileName = txtPST.Text;
                    GlobalPSTBaseFileName = GlobalPSTfileName;
                    GlobalPSTDisplayName = ctlPSTSaveFile.FileName;

                    GlobalPST = PersonalStorage.Create(txtPST.Text.Trim(), FileFormatVersion.Unicode);
                    GlobalPST.Store.ChangeDisplayName(GlobalPSTDisplayName);
                }


                // Each source that fails is named in the closing message.
                string strFailedSources = string.Empty;
                for (int v = 0; v < srcMboxFiles.Count; v++)
                {
                    PersonalStorage srcPST = null;
                    try
                    {
                        if (GlobalChkStop)
                        {
                            break;
                        }

                        string strtempFileName = string.Empty;
                        int iLastBackslash = srcMboxFiles[v].ToString().LastIndexOf("\\");
                        if (iLastBackslash != -1)
                        {
                            strtempFileName = srcMboxFiles[v].ToString().Substring(iLastBackslash + 1);
                            GlobalMBoxSelectedFileName = strtempFileName;
                            strtempFileName = strtempFileName.Substring(0, strtempFileName.Length - 4);
                        }

                        FolderInfo PSTWriterfolder = null;

                        if (ChkbxAppend.Checked)
                        {
                            if (GlobalPST != null)
                                GlobalPST.Dispose();

                            // Drops the last four characters of txtPST.Text, assuming a ".pst"
                            // extension.
                            string strWildCard = txtPST.Text.Substring(0, txtPST.Text.Length - 4);
                            destMBox = strWildCard + "_" + strtempFileName + ".pst";
                            // The stem gains a suffix on every pass: for "C:\out\all.pst" and
                            // source "box" the candidates are "all_box_0.pst", then
                            // "all_box_0_1.pst", and so on. The first free name wins; after 100
                            // taken names the last candidate is used.
                            for (int idx1 = 0; idx1 < 100; idx1++)
                            {
                                strWildCard = txtPST.Text.Substring(0, txtPST.Text.Length - 4);
                                strtempFileName = strtempFileName + "_" + idx1.ToString();
                                destMBox = strWildCard + "_" + strtempFileName + ".pst";

                                if (!File.Exists(destMBox))
                                { break; }
                            }

                            // The display name reuses the final suffixed stem, so it matches the
                            // file name's tail.
                            string strDisplayName = ctlPSTSaveFile.FileName + "_" + strtempFileName;

                            GlobalPSTfileName = destMBox;
                            GlobalPSTBaseFileName = GlobalPSTfileName;
                            GlobalPSTDisplayName = strDisplayName;

                            GlobalPST = PersonalStorage.Create(destMBox.Trim(), FileFormatVersion.Unicode);
                            GlobalPST.Store.ChangeDisplayName(strDisplayName);

                            // In append mode the source's folders go straight under the root of
                            // its own file instead of a named subfolder.
                            PSTWriterfolder = GlobalPST.RootFolder;                            
                        }
                        else
                        {
                            // If adding the folder fails, for example when two sources share a
                            // file name, retry once with the source index appended. A second
                            // failure falls to the per-file catch, which skips this source and
                            // names it in the closing message.
                            try { PSTWriterfolder = GlobalPST.RootFolder.AddSubFolder(strtempFileName); }
                            catch { strtempFileName = strtempFileName + "_" + v.ToString(); PSTWriterfolder = GlobalPST.RootFolder.AddSubFolder(strtempFileName); }
                        }
                        GlobalSrcPSTfileName = srcMboxFiles[v].ToString();

                        srcPST = PersonalStorage.FromFile(srcMboxFiles[v].ToString());
                        // Mode 0 with no mailbox folder tells ReadFolderStructure to write into
                        // PSTWriterfolder.
                        ReadFolderStructure(0, srcPST.RootFolder, srcPST, PSTWriterfolder, "", srcMboxFiles[v].ToString(),"", null);
                        srcPST.Dispose();
                    }
                    catch (Exception ex)
                    {
                        if (srcPST != null)
                            srcPST.Dispose();
                        // Records the path and error and continues with the next source.
                        strFailedSources += "\r\n" + srcMboxFiles[v].ToString() + ": " + ex.Message;
                    }

                }

                // Only the last store is still open here, because append mode disposed each
                // earlier one before creating the next.
                if (GlobalPST != null)
                {
                    GlobalPST.Dispose();
                }

                string message;
                // An interruption takes precedence: the failure list is not shown when the user
                // stopped the run.
                if (GlobalChkStop)
                {
                    message = "Processing Interrupted.\r\n\r\n";
                }
                else if (strFailedSources.Length > 0)
                {
                    message = "These sources could not be converted:" + strFailedSources + "\r\n\r\nThe others were saved to:\r\n\r\n";
                }
                else
                {
                    message = "Process completed successfully and saved to:\r\n\r\n";
                }
                string processingOutput = txtPST.Text.Trim();

                // Only the reported text changes here: in append mode each source has its own
                // numbered file, so "C:\out\all.pst" is shown as "C:\out\all_*.pst".
                if (ChkbxAppend.Checked)
                {
                    processingOutput = processingOutput.Substring(0, processingOutput.Length - 4);
                    processingOutput += "_*.pst";
                }


                message += "\t" + processingOutput;



                string strOutputFolder = string.Empty;
                // strOutputFolder keeps the folder part with its trailing backslash, so
                // "C:\out\all.pst" gives "C:\out\". It stays empty when there is no backslash, and
                // then Explorer is not opened.
                int iFolderEnd = txtPST.Text.LastIndexOf("\\");
                if (iFolderEnd != -1)
                {
                    strOutputFolder = txtPST.Text.Remove(iFolderEnd + 1);
                }


                SetControlsProperty();
                TopMostMessageBox.Show(message, this.strMessageBoxCaption);

                if (blDemo)
                {
                    message = "Buy Full version of the tool to use all the features of the converter";                   
                    TopMostMessageBox.Show(message, this.strMessageBoxCaption);
                }

                // Explorer opens only when the folder exists; an empty strOutputFolder fails this
                // check.
                if (Directory.Exists(strOutputFolder))
                {
                    Process.Start("explorer", strOutputFolder);
                }
                // Opens the output path through the shell. Any exception, such as a missing file
                // or no associated program, is ignored so the run still ends normally.
                try
                {
                    Process.Start(GetFullPath(txtPST.Text.Trim()));
                }
                catch { }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                SetControlsProperty();
            }
        }
    }
}
