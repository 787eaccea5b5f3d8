/*
 * Builds the window's controls in code and holds small helpers the conversion code calls:
 * temp-file cleanup, error-log removal and turning one contact into vCard text.
 * InitializeComponent lays out every control through Place and wires its events. Choosing a
 * destination format stores its index in GlobalDestFormatIndex, which ReadFolderStructure reads to
 * pick EMLX over EML and MHTML over HTML. The constants class supplies the container classes, path
 * pieces and vCard tags that the folder walk compares against.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Mapi;

namespace NorreRen
{
    /// <summary>
    /// The window's controls and the members that the other parts of this class call.
    /// </summary>
    public partial class frmMainControl : Form
    {
        private delegate void SetLabelValCallBack(int n);
        private delegate void LogConsoleCallBack(int n);
        private delegate void LogStatusCallBack(int n);
        private delegate void SetControlsPropertyCallBack();

        private Thread thConversion;
        private string strBrowseMode;
        private string strAttachLogDirectory;
        /// <summary>
        /// Set by ReadFolderStructure to the name of a folder that has subfolders, and cleared for
        /// leaves and for Search Root.
        /// </summary>
        private string strLastFolderName;
        private bool blMergeFolders;
        /// <summary>
        /// Write root that merged-folder mode starts every path walk from, so each source folder
        /// lands at the same relative place in the target store.
        /// </summary>
        private FolderInfo folderInfo_Write_Original;
        private bool blnConversionStarted;
        private int intSelectedDeviceIndex;
        private int page_no;
        /// <summary>
        /// Set by ReadFolderStructure to the current folder path, shortened to its last 40
        /// characters behind '...'.
        /// </summary>
        private string strMainProgress;
        private int intPstSizeLimitIndex;
        private bool blPstSplit;
        private int intPstSplitCount;

        private Label lblApprxPST;
        private ProgressBar pbTest;
        private Label lblitempro;
        private ProgressBar ProgressBar2;
        private Label lblitem;
        private Label lblfilename;
        private Label lbllicense;
        private TextBox txtLog;
        private Label lblprog;
        private Label lblforawhile;
        private Button btnOpen;
        private CheckBox chkcalendar;
        private DateTimePicker dtpselectdate;
        private Label lblViaApi;
        private Button btnOpenContentMapper;
        private Label lblForUpload;
        private Button btnPstConvert;
        private Button btnPstAbort;
        private CheckBox chk_maxfilesize;
        private Button btnAbout;
        private Button btnHelp;
        private Button btnLog;

        /// <summary>
        /// Several controls share handlers: Convert, the picture box and Upload all run
        /// cmdConvertClick, while Stop, Abort and the Open button all run cmdStopClick.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ctlPSTSaveFile = new SaveFileDialog();
            this.ctlPSTFolderBrowserDlg = new FolderBrowserDialog();
            this.ClientSize = new Size(640, 420);
            this.lblMBox = Place(new Label(), 10, 10, 400);
            this.cmbDestFormat = Place(new ComboBox(), 10, 40, 150);
            this.cmbDestFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbDestFormat.Items.AddRange(new object[] { "Office 365", "PST", "MSG", "EML", "EMLX", "PDF", "MBOX", "HTML", "MHTML", "XPS", "DOC", "RTF", "vCard", "TGZ" });
            this.cmbDestFormat.SelectedIndexChanged += new EventHandler(this.cmbDestFormat_SelectedIndexChanged);
            this.cbNameConventionFormat = Place(new ComboBox(), 170, 40, 300);
            this.cbNameConventionFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbNameConventionFormat.Items.AddRange(new object[] { "Subject_Day_Month_Year", "From_Subject_Year_Month_Day", "From_Subject_Day_Month_Year", "Day_Month_Year_From_Subject", "Year_Month_Day_Hour_Minute_Second_From_Subject", "Year_Month_Day_HourMinute", "From_Year_Month_Day_HourMinute", "Month_Day_Year_Subject_From", "Year_Month_Day_From_Subject", "Number" });
            this.cbNameConventionFormat.SelectedIndexChanged += new EventHandler(this.CbNameConventionFormatSelectedIndexChanged);
            this.lblFileFormat = Place(new Label(), 480, 40, 60, "Format");
            this.cmbPSTFormats = Place(new ComboBox(), 540, 40, 90);
            this.cmbPSTFormats.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbPSTFormats.Items.Add("Unicode PST");
            this.lblUserName = Place(new Label(), 10, 75, 80, "User name");
            this.txtUserName = Place(new TextBox(), 90, 75, 200);
            this.lblPassword = Place(new Label(), 300, 75, 80, "Password");
            this.txtPassword = Place(new TextBox(), 380, 75, 200);
            this.txtPassword.UseSystemPasswordChar = true;
            this.lblForUpload = Place(new Label(), 10, 110, 80, "Target");
            this.txtPST = Place(new TextBox(), 90, 110, 400);
            this.btnBrowse = Place(new Button(), 500, 110, 80, "Browse...");
            this.btnBrowse.Click += new EventHandler(this.BtnBrowseClick);
            this.cmdConvert = Place(new Button(), 10, 145, 90, "Convert");
            this.cmdConvert.Click += new EventHandler(this.cmdConvertClick);
            this.cmdStop = Place(new Button(), 110, 145, 90, "Stop");
            this.cmdStop.Click += new EventHandler(this.cmdStopClick);
            this.pictureBox1 = Place(new PictureBox(), 210, 145, 32);
            this.pictureBox1.Height = this.cmdStop.Height;
            this.pictureBox1.BorderStyle = BorderStyle.FixedSingle;
            this.pictureBox1.Click += new EventHandler(this.cmdConvertClick);
            this.btnPstConvert = Place(new Button(), 250, 145, 90, "Upload");
            this.btnPstConvert.Click += new EventHandler(this.cmdConvertClick);
            this.btnPstAbort = Place(new Button(), 350, 145, 90, "Abort");
            this.btnPstAbort.Click += new EventHandler(this.cmdStopClick);
            this.btnOpen = Place(new Button(), 450, 145, 90, "Stop");
            this.btnOpen.Click += new EventHandler(this.cmdStopClick);
            this.btnOpenContentMapper = Place(new Button(), 550, 145, 80, "Mapper");
            this.ChkbxAppend = Place(new CheckBox(), 10, 180, 150, "One PST a source");
            this.chkbxCreateSingleMergeFile = Place(new CheckBox(), 170, 180, 150, "Merge into one file");
            this.chk_maxfilesize = Place(new CheckBox(), 330, 180, 150, "Split large PST");
            this.chkcalendar = Place(new CheckBox(), 10, 210, 150, "Calendar from");
            this.dtpselectdate = Place(new DateTimePicker(), 170, 210, 150);
            this.lblViaApi = Place(new Label(), 330, 210, 150);
            this.lblHelp = Place(new Label(), 490, 210, 140);
            this.lblfilename = Place(new Label(), 10, 245, 300);
            this.lblitem = Place(new Label(), 320, 245, 310);
            this.lblitempro = Place(new Label(), 10, 270, 200);
            this.ProgressBar2 = Place(new ProgressBar(), 220, 270, 410);
            this.lblApprxPST = Place(new Label(), 10, 295, 200);
            this.pbTest = Place(new ProgressBar(), 220, 295, 410);
            this.lblprog = Place(new Label(), 10, 320, 300);
            this.lblforawhile = Place(new Label(), 320, 320, 310);
            this.txtLog = Place(new TextBox(), 10, 345, 620);
            this.lbllicense = Place(new Label(), 10, 380, 300);
            this.btnAbout = Place(new Button(), 340, 380, 90, "About");
            this.btnAbout.Click += new EventHandler(this.btnaboutClick);
            this.btnHelp = Place(new Button(), 440, 380, 90, "Help");
            this.btnHelp.Click += new EventHandler(this.btnhelpClick);
            this.btnLog = Place(new Button(), 540, 380, 90, "Log");
            this.btnLog.Click += new EventHandler(this.btnLogClick);
            this.Load += new EventHandler(this.frmMainControl_Load);
        }

        /// <summary>
        /// Sets position, width and text, adds the control to the form and returns it with its own
        /// type, so the caller can keep configuring it; text defaults to empty.
        /// </summary>
        private T Place<T>(T control, int x, int y, int width, string text = "") where T : Control
        {
            control.Location = new Point(x, y);
            control.Width = width;
            control.Text = text;
            this.Controls.Add(control);
            return control;
        }

        private void cmbDestFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The index is stored first so that SetControlsProperty and the conversion see the new
            // value.
            GlobalDestFormatIndex = cmbDestFormat.SelectedIndex;
            bool blOffice365 = GlobalDestFormatIndex == 0;
            // Index 0, Office 365, shows the credential and upload controls and hides the target
            // path box and its Browse button; every other format does the reverse.
            lblUserName.Visible = txtUserName.Visible = lblPassword.Visible = txtPassword.Visible = blOffice365;
            lblForUpload.Visible = btnPstConvert.Visible = btnPstAbort.Visible = blOffice365;
            txtPST.Visible = btnBrowse.Visible = !blOffice365;
            SetControlsProperty();
        }

        /// <summary>
        /// Deletes the temporary files that the workers leave in the temp folder.
        /// </summary>
        private void CleanTemp()
        {
            // ReadFolderStructure uses these names in the temp folder for its PDF retry and its
            // Office 365 calendar upload. Each delete has its own try so one locked file does not
            // stop the rest.
            foreach (string strName in new string[] { "converted_.html", "converted_.pdf", "temp.ics" })
            {
                try { File.Delete(Path.Combine(Path.GetTempPath(), strName)); }
                catch { }
            }
        }

        private string GetFullPath(string strPath)
        {
            return Path.GetFullPath(strPath);
        }

        private string GetLogFilePath(string strDestination)
        {
            // Returns strAttachLogDirectory whatever destination is passed.
            return strAttachLogDirectory;
        }

        /// <summary>
        /// Deletes the error log that was shown, and tells whether it is gone.
        /// </summary>
        private bool BlkMigError()
        {
            // Gives true when the file is absent afterwards, including when it never existed; a
            // failed delete is swallowed and then gives false.
            try
            {
                if (File.Exists(strAttachLogDirectory))
                    File.Delete(strAttachLogDirectory);
            }
            catch { }
            return !File.Exists(strAttachLogDirectory);
        }

        /// <summary>
        /// One contact as a vCard of its own, from the fields that GetContactCsvLine reads.
        /// </summary>
        private string GetvCardProperties(MapiContact mapiContact)
        {
            // Each property goes on its own line and values are inserted unchanged; the caller
            // adds the newline in front, so cards follow one another in one file.
            string strCard = compoGlobalVar.c_StrBeginTag + Environment.NewLine + compoGlobalVar.c_StrVersionTag;
            MapiContactNamePropertySet name = mapiContact.NameInfo;
            // N lists surname, given name, middle name, prefix and generation in that order,
            // keeping every semicolon even when a part is empty.
            strCard += Environment.NewLine + "N:" + name.Surname + ";" + name.GivenName + ";" + name.MiddleName + ";" + name.DisplayNamePrefix + ";" + name.Generation;
            // Double spaces are halved once, then the result is trimmed: given name Ann with empty
            // middle name and surname gives 'Ann  ', then 'Ann ', then 'Ann'.
            strCard += Environment.NewLine + "FN:" + (name.GivenName + " " + name.MiddleName + " " + name.Surname).Replace("  ", " ").Trim();
            strCard += Environment.NewLine + "ORG:" + mapiContact.ProfessionalInfo.CompanyName + ";" + mapiContact.ProfessionalInfo.DepartmentName;
            strCard += Environment.NewLine + "TITLE:" + mapiContact.ProfessionalInfo.Title;
            MapiContactAddress work = mapiContact.PhysicalAddresses.WorkAddress, home = mapiContact.PhysicalAddresses.HomeAddress;
            // ADR starts with two empty parts before street, city, region, postal code and
            // country.
            strCard += Environment.NewLine + "ADR;TYPE=WORK:;;" + work.Street + ";" + work.City + ";" + work.StateOrProvince + ";" + work.PostalCode + ";" + work.Country;
            strCard += Environment.NewLine + "ADR;TYPE=HOME:;;" + home.Street + ";" + home.City + ";" + home.StateOrProvince + ";" + home.PostalCode + ";" + home.Country;
            strCard += Environment.NewLine + "TEL;TYPE=WORK,FAX:" + mapiContact.ElectronicAddresses.BusinessFax.FaxNumber;
            strCard += Environment.NewLine + "TEL;TYPE=WORK,VOICE:" + mapiContact.Telephones.BusinessTelephoneNumber;
            strCard += Environment.NewLine + "TEL;TYPE=HOME,VOICE:" + mapiContact.Telephones.HomeTelephoneNumber;
            strCard += Environment.NewLine + "TEL;TYPE=CELL:" + mapiContact.Telephones.MobileTelephoneNumber;
            strCard += Environment.NewLine + "EMAIL;TYPE=INTERNET:" + mapiContact.ElectronicAddresses.Email1.EmailAddress;
            strCard += Environment.NewLine + "GENDER:" + mapiContact.PersonalInfo.Gender;
            strCard += Environment.NewLine + "NOTE:" + mapiContact.PersonalInfo.Notes;
            strCard += Environment.NewLine + "X-SPOUSE:" + mapiContact.PersonalInfo.SpouseName;
            strCard += Environment.NewLine + "CLASS:" + (mapiContact.OtherFields.Private ? "PRIVATE" : "PUBLIC");
            return strCard + Environment.NewLine + compoGlobalVar.c_StrEndTag;
        }
    }

    /// <summary>
    /// The constants that the conversion workers share.
    /// </summary>
    internal static class compoGlobalVar
    {
        /// <summary>
        /// Contact folders match by prefix (ContainerClass starting with this), appointment folders
        /// only by exact equality with the next constant.
        /// </summary>
        public const string c_ContactClass = "IPF.Contact";
        public const string c_AppointmentClass = "IPF.Appointment";
        /// <summary>
        /// ReadFolderStructure cuts a path after the last occurrence of this marker to get the part
        /// below the mailbox root: X\IPM_SUBTREE\Inbox\Work becomes Inbox\Work.
        /// </summary>
        public const string c_struTreeSplit = @"IPM_SUBTREE\";
        /// <summary>
        /// Begins with a backslash because it is appended straight to a directory path.
        /// </summary>
        public const string c_StrCalendarFolderName = @"\Calendar";
        public const string c_StrCalendarFileName = "Calendar";
        public const string c_StrContactFileName = "Contacts";
        public const string c_StrvCardExt = ".vcf";
        // The three header lines open and close a card, so the header written once at the top of a
        // contacts file is an empty card and every contact that follows stands as a card of its own.
        public const string c_StrBeginTag = "BEGIN:VCARD";
        public const string c_StrVersionTag = "VERSION:3.0";
        public const string c_StrEndTag = "END:VCARD";
    }

    /// <summary>
    /// A message box for the workers' closing messages.
    /// </summary>
    internal static class TopMostMessageBox
    {
        public static DialogResult Show(string strText, string strCaption)
        {
            return MessageBox.Show(strText, strCaption);
        }
    }

    /// <summary>
    /// The About dialog: the program's name and version.
    /// </summary>
    internal class About : Form
    {
        public About()
        {
            Label lblName = new Label();
            lblName.AutoSize = true;
            lblName.Location = new Point(10, 10);
            lblName.Text = Application.ProductName + " " + Application.ProductVersion;
            Button btnOK = new Button();
            btnOK.Text = "OK";
            // DialogResult on the button closes the dialog when it is shown modally, and
            // AcceptButton lets Enter do the same.
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(10, 40);
            this.Controls.Add(lblName);
            this.Controls.Add(btnOK);
            this.AcceptButton = btnOK;
            this.Text = "About";
            this.ClientSize = new Size(300, 80);
        }
    }
}
