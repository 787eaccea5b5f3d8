/*
 * Runs the main form's event handlers and the helpers that let conversion worker threads update
 * its progress labels and bars. SetLabelVal, LogConsole, LogStatus and SetControlsProperty check
 * InvokeRequired and call themselves again through Invoke, so their control changes happen on the
 * UI thread. BtnBrowseClick fills txtPST and strBrowseMode, and cmdConvertClick reads both with
 * GlobalDestFormatIndex to pick and start one worker thread. While a run is active, lbllicense
 * holds the text for key 2632; cmdConvertClick and cmdStopClick compare against it and then only
 * ask whether to abort, setting GlobalChkStop. SetControlsProperty puts the controls back to their
 * idle state for the next run.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using System.Configuration;
using Aspose.Email.Clients.Exchange.WebService;


namespace NorreRen
{
    /// <summary>
    /// This is the main Widget Class to control all the functions
    /// in the application.
    /// </summary>
    public partial class frmMainControl : Form
    {
        #region *** SET LABEL VALUE ***
        /// <summary>
        /// Updates lblApprxPST and pbTest from any thread. Off the UI thread it calls itself
        /// through Invoke with the same n, so the body only runs on the UI thread. For n = 0 it
        /// shows a fixed text, for other values a prefix followed by n, so n = 7 shows prefix +
        /// "7".
        /// </summary>
        private void SetLabelVal(int n)
        {

            if (!this.lblApprxPST.InvokeRequired)
            {
                this.pbTest.Visible = true;

                if (n != 0)
                    this.lblApprxPST.Text = SaveState.GetString(13761) + n.ToString();
                else
                    this.lblApprxPST.Text = SaveState.GetString(13798);

                if (n > 0)
                {
                    // Only positive n moves the bar, so a negative n changes the text alone. The
                    // bar accepts only values inside its Minimum and Maximum, and this method has
                    // no catch around the assignment.
                    this.pbTest.Value = n;
                }
            }
            else
            {
                SetLabelValCallBack sc = new SetLabelValCallBack(SetLabelVal);
                this.Invoke(sc, n);

            }

        }
        #endregion


        #region *** LOG CONSOLE ***
        /// <summary>
        /// Log Console function.
        /// </summary>
        /// <param name="n"></param>
        private void LogConsole(int n)
        {

            // Two independent try blocks: the first writes the count into lblitempro and
            // ProgressBar2, the second picks the lblitem message from n. Each swallows its own
            // exceptions, so a value outside ProgressBar2's range skips the rest of the first
            // block only.
            try
            {
                if (!this.lblitempro.InvokeRequired)
                {
                    this.lblitempro.Text = SaveState.GetString(13829) + n.ToString();
                    this.ProgressBar2.Visible = true;
                    this.lblitem.Visible = true;
                    if (n > 0)
                        this.ProgressBar2.Value = n;
                }
                else
                {
                    // Re-enters LogConsole on the UI thread with the same n, where both blocks
                    // then run.
                    LogConsoleCallBack lc = new LogConsoleCallBack(LogConsole);
                    this.Invoke(lc, n);
                }
            }

            catch
            {
            }

            try
            {

                // Codes in this block: -1 shows a fixed message, 0 and 1 also copy strMainProgress
                // into lblfilename, and -2 leaves lblitem as it is. Any other value shows a count
                // message.
                if (lblitem.InvokeRequired)
                {
                    LogConsoleCallBack lc = new LogConsoleCallBack(LogConsole);
                    this.Invoke(lc, n);
                }
                else if (n == -1)
                {
                    this.lblitem.Visible = true;
                    this.lblitem.Text = SaveState.GetString(13880);
                }
                else if (n == 0)
                {
                    this.lblfilename.Text = strMainProgress;
                    this.lblitem.Visible = true;
                    this.lblitem.Text = SaveState.GetString(218);
                }

                else if (n == 1)
                {
                    this.lblfilename.Text = strMainProgress;
                    this.lblitem.Visible = true;
                    this.lblitem.Text = SaveState.GetString(13939);
                }
                else if (n != -2)
                {

                    this.lblfilename.Text = strMainProgress;
                    this.lblitem.Visible = true;
                    // For n = 5 the label reads GlobalMBoxSelectedFileName, the text for key
                    // 13972, "5", then the text for key 13979.
                    this.lblitem.Text = this.GlobalMBoxSelectedFileName + SaveState.GetString(13972) + n.ToString() + SaveState.GetString(13979);
                }
            }

            catch
            {
            }
        }

        /// <summary>
        /// Shows the conversion status.
        /// </summary>
        /// <param name="n"></param>
        private void LogStatus(int n)
        {

            // Same two-block pattern as LogConsole, with -1 and -2 ending the run display: both
            // hide ProgressBar2 and show their own message. A value below -2, such as -3, only
            // changes lblitempro in the first block and matches no branch in the second.
            try
            {
                if (!this.lblitempro.InvokeRequired)
                {
                    if (n == -1)
                    {
                        this.lblitem.Visible = true;
                        this.lblitem.Text = SaveState.GetString(14012);
                        this.ProgressBar2.Visible = false;
                    }
                    else if (n == -2)
                    {
                        this.lblitem.Visible = true;
                        this.lblitem.Text = SaveState.GetString(14091);
                        this.ProgressBar2.Visible = false;
                    }
                    else
                    {
                        // For 0 and positive n the count text is written and the bar shown; the
                        // bar value changes only when n is above 0.
                        this.lblitempro.Text = SaveState.GetString(14166) + n.ToString();
                        this.ProgressBar2.Visible = true;
                        this.lblitem.Visible = true;
                        if (n > 0)
                            this.ProgressBar2.Value = n;
                    }
                }
                else
                {
                    LogStatusCallBack ls = new LogStatusCallBack(LogStatus);
                    this.Invoke(ls, n);
                }
            }

            catch
            {
            }

            try
            {

                if (lblitem.InvokeRequired)
                {
                    LogStatusCallBack ls = new LogStatusCallBack(LogStatus);
                    this.Invoke(ls, n);
                }
                else if (n == -1)
                {
                    this.lblitem.Visible = true;
                    this.lblitem.Text = SaveState.GetString(14012);
                    this.ProgressBar2.Visible = false;
                }
                else if (n == -2)
                {
                    this.lblitem.Visible = true;
                    this.lblitem.Text = SaveState.GetString(14091);
                    this.ProgressBar2.Visible = false;
                }
                else if (n == 0)
                {
                    this.lblitem.Visible = true;
                    this.lblitem.Text = SaveState.GetString(218);
                }
                else if (n == 1)
                {
                    this.lblitem.Visible = true;
                    // n = 1 joins two texts with no count between them, while n > 1 inserts the
                    // count, so n = 3 gives the text for key 14283, "3", then the text for key
                    // 14332.
                    this.lblitem.Text = SaveState.GetString(14221) + SaveState.GetString(14268);
                }
                else if (n > 1)
                {
                    this.lblitem.Visible = true;
                    this.lblitem.Text = SaveState.GetString(14283) + n.ToString() + SaveState.GetString(14332);
                }
            }

            catch
            {
            }
        }
        #endregion


        #region *** ASPOSE EMAIL ACCURACY LICENSE ***
        /// <summary>
        /// This is the Aspose Email Accuracy License function.
        /// </summary>
        private void AsposeEmailAccuracy()
        {
            // Reads the license content as the string stored under key 3340, encodes it as UTF-8
            // bytes and hands it to Aspose.Email's License.SetLicense through an in-memory stream,
            // so no license file on disk is read.
            string s = SaveState.GetString(3340);

            byte[] arr = System.Text.Encoding.UTF8.GetBytes(s);

            MemoryStream stm = new MemoryStream(arr);
            Aspose.Email.License lic = new Aspose.Email.License();
            lic.SetLicense(stm);
        }
        #endregion


        #region *** SET CONTROLS PROPERTIES ON STARTUP ***
        /// <summary>
        /// Description: This Function Set Properties on the Controls.
        /// </summary>
        private void SetControlsProperty()
        {
            // Returns every control to its idle state, for startup or after a run. It overwrites
            // lbllicense, the text that cmdConvertClick and cmdStopClick compare with key 2632 to
            // detect an active run. Exceptions are swallowed, so a failing step leaves the
            // remaining controls unchanged.
            try
            {
                if (!this.lblprog.InvokeRequired)
                {
                    this.lbllicense.Enabled = true;

                    this.txtLog.Clear();
                    this.txtPST.Focus();

                    this.lblprog.Text = string.Empty;
                    this.txtPST.Text = string.Empty;
                    this.pbTest.Value = 0;
                    pbTest.Visible = false;
                    this.lblforawhile.Visible = false;
                    this.ProgressBar2.Visible = false;
                    this.lblitem.Visible = false;

                    this.lblApprxPST.Text = string.Empty;
                    this.txtPST.Text = string.Empty;
                    this.lblitempro.Text = string.Empty;
                    this.lbllicense.Text = SaveState.GetString(1887);

                    // Clearing GlobalChkStop keeps a new run from starting with an abort left over from
                    // the previous one.
                    GlobalChkStop = false;
                    this.cmdConvert.Enabled = true;
                    
                    // Target formats 1, 6 and 12 turn off the naming-convention combobox; every
                    // other format turns it on.
                    if (GlobalDestFormatIndex == 1 || GlobalDestFormatIndex == 6 || GlobalDestFormatIndex == 12)
                    {
                        this.cbNameConventionFormat.Enabled = false;
                    }
                    else
                        this.cbNameConventionFormat.Enabled = true;


                    this.btnOpen.Enabled = true;
                    // Format 1, the single-file target chosen through the save dialog, shows
                    // btnOpen and the date filter. Format 0 switches to the sign-in layout: Client
                    // is cleared and strBrowseMode is set to the folder mode of key 7104, so
                    // cmdConvertClick takes its folder branch without a browse. txtPST is hidden
                    // and then shown again, so it ends visible.
                    if (GlobalDestFormatIndex == 1)
                    {
                        this.btnOpen.Visible = true;
                        this.chkcalendar.Visible = true;
                        this.dtpselectdate.Visible = true;
                        
                    }
                    else if (GlobalDestFormatIndex == 0)
                    {
                        this.Client = null;
                        this.btnOpen.Visible = false;
                        this.chkcalendar.Visible = false;
                        this.dtpselectdate.Visible = false;
                        this.strBrowseMode = SaveState.GetString(7104);
                        this.lblViaApi.Visible = false;
                        this.cbNameConventionFormat.Visible = false;
                        this.btnOpenContentMapper.Visible = false;
                        this.txtPST.Visible = false;
                        this.btnBrowse.Visible = false;
                        this.lblForUpload.Visible = true;
                        this.txtPST.Visible = true;
                        this.btnPstConvert.Visible = true;
                        this.btnPstAbort.Visible = true;
                        this.txtPST.Enabled = true;
                        this.btnPstAbort.Enabled = true;

                    }
                   else
                        this.btnOpen.Visible = false;


                    this.txtPST.Enabled = true;
                    this.btnBrowse.Enabled = true;
                    intSelectedDeviceIndex = 0;
                    blnConversionStarted = false;
                    this.chkcalendar.Enabled = true;
                    this.btnOpen.Enabled = true;
                    // The date picker can only be used while the calendar checkbox is ticked.
                    if (this.chkcalendar.Checked)
                        this.dtpselectdate.Enabled = true;
                    else
                        this.dtpselectdate.Enabled = false;
                }
                else
                {
                    // The delegate takes no parameters, so Invoke gets null as its argument array.
                    SetControlsPropertyCallBack sc = new SetControlsPropertyCallBack(SetControlsProperty);
                    this.Invoke(sc, null);
                }
            }
            catch
            {
            }
        }
        #endregion


        #region *** MAIN PROGRAM ***
        /// <summary>
        /// Returns the text after the last separator of key 5424, or the whole input when there is
        /// none. The length is the count of characters after the match: with the match at index 2
        /// of a 6-character path, Substring(3, 3) returns the last three characters, and a path
        /// ending in the separator gives an empty string. A null input throws.
        /// </summary>
        private string GetFileNameFromPath(string strLogFileName)
        {
            int lnLastIndexOfBackSlash = strLogFileName.LastIndexOf(SaveState.GetString(5424));

            if (lnLastIndexOfBackSlash != -1)
            {
                string strFileName = strLogFileName.Substring
                    (lnLastIndexOfBackSlash + 1, strLogFileName.Length - lnLastIndexOfBackSlash - 1);

                return strFileName;
            }
            else
            {
                return strLogFileName;
            }  
 
        }

        /// <summary>
        /// Returns the text before the last separator. For "a&lt;sep&gt;b&lt;sep&gt;c.log" the
        /// result is "a&lt;sep&gt;b". Without a separator it returns the whole input, the same
        /// value GetFileNameFromPath returns then. A null input throws.
        /// </summary>
        private string GetDirectoryFromPath(string strLogFileName)
        {
            int lnLastIndexOfBackSlash = strLogFileName.LastIndexOf(SaveState.GetString(5424));

            if (lnLastIndexOfBackSlash != -1)
            {                
                string strMailDirectory = strLogFileName.Substring
                    (0, lnLastIndexOfBackSlash);

                return strMailDirectory;
            }
            else
            {
                return strLogFileName;
            }    
        }

        /// <summary>
        /// Converts the input to title case.
        /// </summary>
        /// <param name="folderName"> The string to change.</param>
        /// <returns></returns>
        private string ToTitleCase(string folderName)
        {
            // Lowering first matters because TextInfo.ToTitleCase leaves words written all in
            // capitals unchanged, so "INBOX" becomes "Inbox" only after ToLower. Casing follows
            // the current culture, and a null name throws.
            return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(folderName.ToLower());
        }
        #endregion


        #region *** BULK LOG EVENTS ***
        /// <summary>
        /// This function opens the Bulk Log File in any of the Text Editors.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnLogClick(object sender, EventArgs e)
        {
            // Starts the program named by key 14345 with strAttachLogDirectory as its argument and
            // blocks the UI thread until that program exits; BlkMigError runs only after it
            // closes.
            System.Diagnostics.Process p = System.Diagnostics.Process.Start(SaveState.GetString(14345), strAttachLogDirectory);
            p.WaitForExit();
            p.Dispose();
            BlkMigError();
            return;
        }
        #endregion

        #region *** CLOSING EVENTS ***
        /// <summary>
        /// This Event qustion you if you have to close the application.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmMainControl_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Asks on every close attempt; Yes lets the form close, and No sets e.Cancel so the
            // form stays open.
            string strMessageBoxText = SaveState.GetString(14366);

            MessageBoxButtons messageBoxButtons = MessageBoxButtons.YesNo;

            DialogResult dialogResult = MessageBox.Show(strMessageBoxText, strMessageBoxCaption, messageBoxButtons, MessageBoxIcon.Question);

            if (dialogResult == DialogResult.Yes)
            {
                e.Cancel = false;
            }
            else
            {
                e.Cancel = true;
            }
        }

        #endregion

        #region *** BUTTON CLICK EVENTS ***
        
        #region *** CLOSE BUTTON CLICK ***
        /// <summary>
        /// Leaves e.Cancel untouched, so this handler neither blocks nor allows closing by itself.
        /// </summary>
        void MainFormClose(object sender, CancelEventArgs e)
        {
            //Do Nothing.
        }
        #endregion


        #region *** BROWSE BUTTON CLICK ***
        /// <summary>
        /// This function browses the file or folder for destination.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void BtnBrowseClick(object sender, EventArgs e)
        {
            
            // For every format except 1, the target is a folder. The folder dialog's path gets a
            // timestamped subfolder appended, built from key 14494 and the time formatted with key
            // 14461. strBrowseMode becomes key 7104, the mode that routes cmdConvertClick to the
            // per-format threads. Format 1 uses the save dialog instead and sets key 14534, which
            // routes to BulkConversionPST.
            string strTimeStamp;
            // Check wether the target file or folder. 
            if (GlobalDestFormatIndex != 1)
            {
                // Both the text and the dialog path are cleared first, so cancelling leaves txtPST
                // empty and cmdConvertClick then shows its empty-target warning.
                this.txtPST.Text = string.Empty;
                this.ctlPSTFolderBrowserDlg.SelectedPath = string.Empty;

                // Show open file dailog box to select the target folder.
                if (this.ctlPSTFolderBrowserDlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                strTimeStamp = System.DateTime.Now.ToString(SaveState.GetString(14461));
                string strFolderPath = ctlPSTFolderBrowserDlg.SelectedPath;
                strFolderPath += SaveState.GetString(14494) + strTimeStamp;
                // The subfolder is created as soon as it is chosen, before any conversion starts;
                // CreateDirectory does nothing if it already exists.
                System.IO.Directory.CreateDirectory(strFolderPath);                

                txtPST.Text = strFolderPath;
                strBrowseMode = SaveState.GetString(7104);
            }
            else
            {
                string strSaveFile;

                if (GlobalDestFormatIndex == 1)
                {
                    txtPST.Text = string.Empty;

                    // Save file dailog box for conversion purpose. 
                    strTimeStamp = System.DateTime.Now.ToString(SaveState.GetString(14461));
                    strSaveFile = SaveState.GetString(14515) + strTimeStamp;

                    // Set target file.
                    ctlPSTSaveFile.FileName = strSaveFile;
                    // On Cancel, txtPST stays empty and strBrowseMode keeps its earlier value.
                    if (ctlPSTSaveFile.ShowDialog() == DialogResult.OK)
                    {

                        txtPST.Text = ctlPSTSaveFile.FileName;
                        strBrowseMode = SaveState.GetString(14534);

                    }
                } 
            }
        }
        #endregion

        #region *** ABOUT BUTTON CLICK ***
        private void btnaboutClick(object sender, EventArgs e)
        {
            // Opens the About form modally, so the main form waits until it is closed.
            About formAbout = new About();
            formAbout.ShowDialog();
        }
        #endregion

        #region *** CONVERT BUTTON CLICK EVENT ***
        /// <summary>
        /// The button doubles as an abort button: while lbllicense shows the text for key 2632, a
        /// click only asks whether to stop. The worker is suspended during the question and resumed
        /// afterwards whatever the answer, so the only effect here is the value of GlobalChkStop.
        /// </summary>
        private void cmdConvertClick(object sender, EventArgs e)
        {

            try
            {
                if (this.lbllicense.Text == SaveState.GetString(2632))
                {
                    if (thConversion != null)
                        thConversion.Suspend();

                    string strMessageBoxText = SaveState.GetString(5934);
                    MessageBoxButtons messageBoxButtons = MessageBoxButtons.YesNo;
                    DialogResult dialogResult = MessageBox.Show(strMessageBoxText, strMessageBoxCaption, messageBoxButtons, MessageBoxIcon.Question);

                    // Yes sets GlobalChkStop. No clears any earlier Yes.
                    if (dialogResult == DialogResult.Yes)
                        GlobalChkStop = true;
                    else
                        GlobalChkStop = false;

                    if (thConversion != null)
                        thConversion.Resume();

                }
                else
                {

                    // The bar's Maximum becomes the number of source files, so LogConsole and
                    // LogStatus counts up to that number fit. It is set before the empty check, so
                    // with no files Maximum is 0.
                    this.ProgressBar2.Maximum = srcMboxFiles.Count;

                    if (srcMboxFiles.Count == 0)
                    {
                        string strMessageBoxText = SaveState.GetString(5997);
                        MessageBoxButtons messageBoxButtons = MessageBoxButtons.OK;

                        MessageBox.Show(strMessageBoxText, strMessageBoxCaption, messageBoxButtons, MessageBoxIcon.Warning);
                        return;
                    }
                    // Check wether the target file or folder
                    if (!(this.txtPST.Text.Trim() == String.Empty))
                    {
                        if (strBrowseMode == SaveState.GetString(7104))
                        {
                            // Office 365 signs in before its worker starts, with the service
                            // address from the settings.
                            if (GlobalDestFormatIndex == 0)
                            {
                                // Signing in and fetching the mailbox info happen on the UI
                                // thread, before the worker exists, so the form waits for the
                                // Exchange connection. A failure there lands in the catch below
                                // and no thread is created. The service address comes from the
                                // Office365Address app setting.
                                Client = EWSClient.GetEWSClient(ConfigurationManager.AppSettings["Office365Address"], txtUserName.Text, txtPassword.Text);
                                GlobalSelectedMailBox = Client.GetMailboxInfo();
                                // Each format index maps to one worker method; indexes 3 and 4
                                // share OstToEml, and 7 and 8 share OstToHtml.
                                thConversion = new Thread(BulkConversion);
                            }
                            else if (GlobalDestFormatIndex == 3 || GlobalDestFormatIndex == 4)
                                thConversion = new Thread(OstToEml);
                            else if (GlobalDestFormatIndex == 2)
                                thConversion = new Thread(OstToMsg);
                            else if (GlobalDestFormatIndex == 5)
                                thConversion = new Thread(OstToPdf);
                            else if (GlobalDestFormatIndex == 6)
                                thConversion = new Thread(OstToMbox);
                            else if (GlobalDestFormatIndex == 7 || GlobalDestFormatIndex == 8)
                                thConversion = new Thread(OstToHtml);
                            else if (GlobalDestFormatIndex == 9)
                                thConversion = new Thread(OstToXps);
                            else if (GlobalDestFormatIndex == 10)
                                thConversion = new Thread(OstToDoc);
                            else if (GlobalDestFormatIndex == 11)
                                thConversion = new Thread(OstToRtf);
                            else if (GlobalDestFormatIndex == 12)
                                thConversion = new Thread(OstToVCard);
                            else if (GlobalDestFormatIndex == 13)
                                thConversion = new Thread(OstToTgz);

                            // Set the sub thread.
                            if (thConversion != null)
                            {
                                // Writing the running text into lbllicense before Start makes a
                                // second click on cmdConvert or Stop go to the abort prompt
                                // instead of starting another thread.
                                this.lbllicense.Text = SaveState.GetString(2632);
                                this.txtPST.Enabled = false;
                                this.btnBrowse.Enabled = false;
                                cbNameConventionFormat.Enabled = false;
                                cmdConvert.Enabled = false;
                            }
                            // Start sub thread.
                            thConversion.Start();
                        }
                        else if (strBrowseMode == SaveState.GetString(14534))
                        {
                            // The file-target mode always uses BulkConversionPST whatever the
                            // format index, and it also disables btnOpen during the run.
                            thConversion = new Thread(BulkConversionPST);
                            if (thConversion != null)
                            {
                                this.lbllicense.Text = SaveState.GetString(2632);
                                this.txtPST.Enabled = false;
                                this.btnBrowse.Enabled = false;
                                cbNameConventionFormat.Enabled = false;
                                cmdConvert.Enabled = false;
                                btnOpen.Enabled = false;

                            }
                            // Start sub thread.
                            thConversion.Start();
                        }
                    }
                    else
                    {
                        // If the target is empty then it shows the error message.
                        string strMessageBoxText = SaveState.GetString(14547);
                        // An empty or whitespace-only target stops here with a warning, and no
                        // thread is created.
                        MessageBoxButtons messageBoxButtons = MessageBoxButtons.OK;
                        MessageBox.Show(strMessageBoxText, strMessageBoxCaption, messageBoxButtons, MessageBoxIcon.Warning);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from this handler, including sign-in failures, is shown with its
                // full text, stack trace included.
                MessageBox.Show(ex.ToString());
            }

        }
        #endregion

        #region *** HELP BUTTON CLICK ***
        private void btnhelpClick(object sender, EventArgs e)
        {
            // Nothing happens when the file named by key 6472 is missing. Otherwise it is started
            // with strAttachLogDirectory as its argument, and the UI thread waits for it to exit
            // before BlkMigError runs.
            if (File.Exists(SaveState.GetString(6472)))
            {
                System.Diagnostics.Process p = System.Diagnostics.Process.Start(SaveState.GetString(6472), strAttachLogDirectory);

                p.WaitForExit();
                p.Dispose();
                BlkMigError();
            }
        }
        #endregion

        #region *** STOP BUTTON CLICK ***
        private void cmdStopClick(object sender, EventArgs e)
        {
            // This runs the same abort prompt as cmdConvertClick. It does nothing when no run is
            // active.
            if (this.lbllicense.Text == SaveState.GetString(2632))
            {
                // Suspending keeps the worker from advancing while the question is open, and
                // Resume follows whichever answer is given.
                if (thConversion != null)
                    thConversion.Suspend();

                string strMessageBoxText = SaveState.GetString(5934);

                MessageBoxButtons messageBoxButtons = MessageBoxButtons.YesNo;
                DialogResult dialogResult = MessageBox.Show(strMessageBoxText, strMessageBoxCaption, messageBoxButtons, MessageBoxIcon.Question);

                if (dialogResult == DialogResult.Yes)
                    GlobalChkStop = true;
                else
                    GlobalChkStop = false;

                if (thConversion != null)
                    thConversion.Resume();

            }
        }
        #endregion

        #region *** SELECTED INDEX CHANGE BUTTON ***
        // This event handles the selection changed event of the file-naming Combobox.
        void CbNameConventionFormatSelectedIndexChanged(object sender, EventArgs e)
        {
            // Set Combobox index to a class variable which stores it's value.
            GlobalDateFormatIndex = cbNameConventionFormat.SelectedIndex;
        }
        #endregion

        #endregion

    }
}
