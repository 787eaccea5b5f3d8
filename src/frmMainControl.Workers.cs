/*
 * Converts each mail store file listed in srcMboxFiles into files under the destination folder
 * typed in txtPST. Every OstTo method runs the same loop: it opens one file with Aspose's
 * PersonalStorage, makes a folder for it named after the file, and passes the store's root folder
 * to ReadFolderStructure with a numeric code. That code is the main thing that differs between the
 * methods. The loop checks the shared GlobalChkStop flag before each file. At the end each method
 * restores the form through SetControlsProperty, reports, opens the destination in Explorer and
 * tries to open the log. OstToDoc and OstToRtf first start a Word session in the uo field, and
 * OstToTgz packs each file's folder into a .tar.gz archive.
 */
namespace NorreRen
{
	using System;
	using System.IO;
	using System.Windows.Forms;

	public partial class frmMainControl : System.Windows.Forms.Form
	{
		/// <summary>
		/// Passes code 2 to ReadFolderStructure for every listed file. Any exception from opening
		/// or walking a file leaves the loop at once, so the remaining files are skipped and only
		/// the error text is shown.
		/// </summary>
		private void OstToEml()
		{
			try
			{
				
					// i goes up only at the bottom of the loop body, after the store is disposed.
					// A break leaves every file from index i onward unprocessed.
					int i= 0;
					
					while(i<srcMboxFiles.Count)
					{
						// This loop reads the flag only before starting a file, so here a stop
						// request takes effect once the current file has been fully walked.
						if(GlobalChkStop)
							break;
							
						// Keeps the text after the last backslash. For example, C:\mail\box.ost
						// gives box.ost. A path with no backslash leaves strFileName empty and
						// leaves GlobalMBoxSelectedFileName holding the previous file's name.
						string strFileName=string.Empty;int iIndex=srcMboxFiles[i].ToString().LastIndexOf('\\');
						if(iIndex != -1)
						{
							strFileName=srcMboxFiles[i].ToString().Substring(iIndex+1);
							GlobalMBoxSelectedFileName =strFileName;
						}

						// The folder name keeps the file's extension: destination D:\out and
						// box.ost give the folder D:\out\box.ost. An empty strFileName gives
						// D:\out\ itself. Two sources with the same file name in different folders
						// write into one output folder.
						string outputdir=txtPST.Text+ @"\"+strFileName;

						// CreateDirectory succeeds when the folder already exists, so a second run
						// writes into the same folder as the first.
						Directory.CreateDirectory(outputdir);

						
						Aspose.Email.Storage.Pst.PersonalStorage pst=null;
						// An unreadable or wrong-format file throws here, before the try/finally.
						// The exception goes straight to the outer catch and ends the run.
						pst=Aspose.Email.Storage.Pst.PersonalStorage.FromFile(srcMboxFiles[i].ToString());
						
						try
						{
							// Walks the whole store from its root folder and writes under
							// outputdir. The source path is passed along with the open store.
							ReadFolderStructure(2, pst.RootFolder,pst,null,outputdir, srcMboxFiles[i].ToString(),"",null);
						}
						finally
						{
							// Dispose runs even when the walk throws, so the source file is
							// released before the exception reaches the outer catch.
							pst.Dispose();
						}
						
						i++;					   
					}

					string strMessage;
					
					// A stopped run is reported with a shorter text. Both texts then get the
					// trimmed destination appended.
					if(GlobalChkStop)
						strMessage= "emails exported successfully!";
					else
					strMessage="All Emails Exported to PST Successfully!";
					strMessage =strMessage +"\nDestination: "+txtPST.Text.Trim();

					string outputupperdir=txtPST.Text;
					// Called on the success path here and on the error path in the catch, so every
					// run that gets this far ends by calling it once.
					SetControlsProperty();

					TopMostMessageBox.Show( strMessage, strMessageBoxCaption);

					if(blDemo)
					{
						strMessage="You can remove demo. To do that, manually delete this program and try reinstalling. This software can be used if you select some valid OST files.";
						TopMostMessageBox.Show( strMessage, strMessageBoxCaption);
					}
					// Uses the untrimmed txtPST.Text. Explorer is started only when that folder
					// exists.
					if(Directory.Exists(outputupperdir))
						System.Diagnostics.Process.Start("explorer.exe",outputupperdir);

					try
					{
						// Opens the log path through its shell association. Any failure is
						// swallowed, so a missing log never turns a finished run into the error
						// branch.
						System.Diagnostics.Process.Start(GetLogFilePath(txtPST.Text.Trim()));
					}
					catch
					{

					}
				
			}
			catch(Exception e)
			{
				// The error path shows only the exception message. It does not show the demo
				// notice, open Explorer or open the log.
				MessageBox.Show(e.Message);
				SetControlsProperty();
			}
		}
		/// <summary>
		/// Same flow as OstToEml, using a for loop and ReadFolderStructure code 10.
		/// </summary>
		private void OstToVCard()
		{
			try
			{
					
					for(int i=0; i<srcMboxFiles.Count;i++)
					{
						if(GlobalChkStop)
							break;
			
						string strFileName=string.Empty;int iIndex=srcMboxFiles[i].ToString().LastIndexOf('\\');
						if(iIndex != -1)
						{
							strFileName=srcMboxFiles[i].ToString().Substring(iIndex+1);
							GlobalMBoxSelectedFileName =strFileName;
						}

						string outputdir=txtPST.Text+ @"\"+strFileName;

						Directory.CreateDirectory(outputdir);

						
						Aspose.Email.Storage.Pst.PersonalStorage pst=null;
						pst=Aspose.Email.Storage.Pst.PersonalStorage.FromFile(srcMboxFiles[i].ToString());

						try
						{
							// Code 10 is the only difference from the other plain converters.
							ReadFolderStructure(10, pst.RootFolder,pst,null,outputdir, srcMboxFiles[i].ToString(),"",null);
						}
						finally
						{
							pst.Dispose();
						}
					}

					string strMessage;
					if(GlobalChkStop)
					strMessage= "emails exported successfully!";
				else
					strMessage="All Emails Exported to PST Successfully!";

					strMessage =strMessage +"\nDestination: "+txtPST.Text.Trim();
                    string outputupperdir = txtPST.Text;
					SetControlsProperty();

					TopMostMessageBox.Show( strMessage, strMessageBoxCaption);

					if(blDemo)
					{
						strMessage="You can remove demo. To do that, manually delete this program and try reinstalling. This software can be used if you select some valid OST files.";
						TopMostMessageBox.Show( strMessage, strMessageBoxCaption);
					}
					if(Directory.Exists(outputupperdir))
						System.Diagnostics.Process.Start("explorer.exe",outputupperdir);

					try
					{
						System.Diagnostics.Process.Start(GetLogFilePath(txtPST.Text.Trim()));
					}
					catch
					{

					}
				
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message);
				SetControlsProperty();
			}
		}
		/// <summary>
		/// Same flow as OstToEml with ReadFolderStructure code 5.
		/// </summary>
		private void OstToPdf()
		{
			try
			{
					
					
					for(int i=0; i<srcMboxFiles.Count; i++)
					{
						if(GlobalChkStop)
							break;
			
						string strFileName=string.Empty;int iIndex=srcMboxFiles[i].ToString().LastIndexOf('\\');
						if(iIndex != -1)
						{
							strFileName=srcMboxFiles[i].ToString().Substring(iIndex+1);
							GlobalMBoxSelectedFileName =strFileName;
						}

						string outputdir=txtPST.Text+ @"\"+strFileName;

						Directory.CreateDirectory(outputdir);

						
						Aspose.Email.Storage.Pst.PersonalStorage pst=null;
						pst=Aspose.Email.Storage.Pst.PersonalStorage.FromFile(srcMboxFiles[i].ToString());
						
						try
						{
							// Code 5 selects this method's output. The store is still disposed in
							// the finally block.
							ReadFolderStructure(5, pst.RootFolder,pst,null,outputdir, srcMboxFiles[i].ToString(),"",null);
						}
						finally
						{
							pst.Dispose();
						}
					}

					string strMessage;
					if(GlobalChkStop)
						strMessage= "emails exported successfully!";
					else
					strMessage="All Emails Exported to PST Successfully!";

					strMessage =strMessage +"\nDestination: "+txtPST.Text.Trim();
                    string outputupperdir = txtPST.Text;
					SetControlsProperty();

					TopMostMessageBox.Show( strMessage, strMessageBoxCaption);

					if(blDemo)
					{
						strMessage="You can remove demo. To do that, manually delete this program and try reinstalling. This software can be used if you select some valid OST files.";
						TopMostMessageBox.Show( strMessage, strMessageBoxCaption);
					}
					if(Directory.Exists(outputupperdir))
						System.Diagnostics.Process.Start("explorer.exe",outputupperdir);

					try
					{
						System.Diagnostics.Process.Start(GetLogFilePath(txtPST.Text.Trim()));
					}
					catch
					{

					}
				
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message);
				SetControlsProperty();
			}
		}
		/// <summary>
		/// Same flow as OstToEml with ReadFolderStructure code 6.
		/// </summary>
		private void OstToXps()
		{
			try
			{
				
					for(int i=0; i<srcMboxFiles.Count; i++)
					{
						if(GlobalChkStop)
							break;
			
						string strFileName=string.Empty;int iIndex=srcMboxFiles[i].ToString().LastIndexOf('\\');
						if(iIndex != -1)
						{
							strFileName=srcMboxFiles[i].ToString().Substring(iIndex+1);
							GlobalMBoxSelectedFileName =strFileName;
						}

						string outputdir=txtPST.Text+ @"\"+strFileName;

						Directory.CreateDirectory(outputdir);

						
						Aspose.Email.Storage.Pst.PersonalStorage pst=null;
						pst=Aspose.Email.Storage.Pst.PersonalStorage.FromFile(srcMboxFiles[i].ToString());
						
						try
						{
							// Code 6 selects this method's output.
							ReadFolderStructure(6, pst.RootFolder,pst,null,outputdir, srcMboxFiles[i].ToString(),"",null);
						}
						finally
						{
							pst.Dispose();
						}
					}

					string strMessage;
					if(GlobalChkStop)
						strMessage= "emails exported successfully!";
					else
					strMessage="All Emails Exported to PST Successfully!";

					strMessage =strMessage +"\nDestination: "+txtPST.Text.Trim();
                    string outputupperdir = txtPST.Text;
					SetControlsProperty();

					TopMostMessageBox.Show( strMessage, strMessageBoxCaption);

					if(blDemo)
					{
						strMessage="You can remove demo. To do that, manually delete this program and try reinstalling. This software can be used if you select some valid OST files.";
						TopMostMessageBox.Show( strMessage, strMessageBoxCaption);
					}
					if(Directory.Exists(outputupperdir))
						System.Diagnostics.Process.Start("explorer.exe",outputupperdir);

					try
					{
						System.Diagnostics.Process.Start(GetLogFilePath(txtPST.Text.Trim()));
					}
					catch
					{

					}
				
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message);
				SetControlsProperty();
			}
		}
		/// <summary>
		/// Starts one Word session through SautinSoft UseOffice, walks every file with code 7, then
		/// closes Word. All of this runs before the usual report.
		/// </summary>
		private void OstToDoc()
		{
			try
			{
				try
				{
					// uo is a field, so a failure here leaves it holding whatever an earlier run
					// stored in it. The outer catch still calls CloseWord on that value.
					uo = new SautinSoft.UseOffice();
					uo.Serial = "YOUR-USEOFFICE-SERIAL";
				}
				catch
				{
					// Rethrows unchanged, so the failure reaches the outer catch with its original
					// stack.
					throw;
				}
				
				try
				{
					int res = uo.InitWord();
					// A result of 4 is treated as Word being absent. The run returns before
					// touching any file and shows the shown message instead of the usual report.
					if(res==4)
					{
						string strInfo1 = "You need MS Word installed on your system to convert spreadsheets.";
						TopMostMessageBox.Show(strInfo1, strMessageBoxCaption);
						SetControlsProperty();
                        return;
					}
				}
				catch
				{
					throw;
				}


					for(int i=0; i<srcMboxFiles.Count;i++)
					{
						if(GlobalChkStop)
							break;
			
						string strFileName=string.Empty;int iIndex=srcMboxFiles[i].ToString().LastIndexOf('\\');
						if(iIndex != -1)
						{
							strFileName=srcMboxFiles[i].ToString().Substring(iIndex+1);
							GlobalMBoxSelectedFileName =strFileName;
						}

						string outputdir=txtPST.Text+ @"\"+strFileName;

						Directory.CreateDirectory(outputdir);

						
						Aspose.Email.Storage.Pst.PersonalStorage pst=null;
						pst=Aspose.Email.Storage.Pst.PersonalStorage.FromFile(srcMboxFiles[i].ToString());
						
						try
						{
							// Code 7 selects this method's output. The Word session opened above
							// stays open for every file in the loop.
							ReadFolderStructure(7, pst.RootFolder,pst,null,outputdir, srcMboxFiles[i].ToString(),"",null);
						}
						finally
						{
							pst.Dispose();
						}
					}
					try
					{
						// Word is closed once after the loop, whether the loop ran fully or
						// stopped early. Errors are ignored so the report still appears.
						uo.CloseWord();
					}
					catch{}

					string strMessage;
					if(GlobalChkStop)
						strMessage= "emails exported successfully!";
					else
					strMessage="All Emails Exported to PST Successfully!";

					strMessage =strMessage +"\nDestination: "+txtPST.Text.Trim();
                    string outputupperdir = txtPST.Text;
					SetControlsProperty();

					TopMostMessageBox.Show( strMessage, strMessageBoxCaption);

					if(blDemo)
					{
						strMessage="You can remove demo. To do that, manually delete this program and try reinstalling. This software can be used if you select some valid OST files.";
						TopMostMessageBox.Show( strMessage, strMessageBoxCaption);
					}
					if(Directory.Exists(outputupperdir))
						System.Diagnostics.Process.Start("explorer.exe",outputupperdir);

					try
					{
						System.Diagnostics.Process.Start(GetLogFilePath(txtPST.Text.Trim()));
					}
					catch
					{

					}
				
			}
			catch(Exception e)
			{
				try
				{
					// Closes Word on the error path as well. The empty catch absorbs failures
					// here, including the case where uo was never set.
					uo.CloseWord();
				}
				catch{}
				MessageBox.Show(e.Message);
				SetControlsProperty();
			}
		}
		/// <summary>
		/// Same flow as OstToDoc, with its own Word session, using ReadFolderStructure code 8.
		/// </summary>
		private void OstToRtf()
		{
			try
			{
				try
				{
					uo = new SautinSoft.UseOffice();
					uo.Serial = "YOUR-USEOFFICE-SERIAL";
				}
				catch
				{
					throw;
				}
				
				try
				{
					// The same check for a result of 4 as in OstToDoc ends the run before any file
					// is opened.
					int res = uo.InitWord();
					if(res==4)
					{
						string strInfo1 = "You need MS Word installed on your system to convert spreadsheets.";
						TopMostMessageBox.Show(strInfo1, strMessageBoxCaption);
						SetControlsProperty();
                        return;
					}
				}
				catch
				{
					throw;
				}


					for(int i=0; i<srcMboxFiles.Count;i++)
					{
						if(GlobalChkStop)
							break;
			
						string strFileName=string.Empty;int iIndex=srcMboxFiles[i].ToString().LastIndexOf('\\');
						if(iIndex != -1)
						{
							strFileName=srcMboxFiles[i].ToString().Substring(iIndex+1);
							GlobalMBoxSelectedFileName =strFileName;
						}

						string outputdir=txtPST.Text+ @"\"+strFileName;

						Directory.CreateDirectory(outputdir);

						
						Aspose.Email.Storage.Pst.PersonalStorage pst=null;
						pst=Aspose.Email.Storage.Pst.PersonalStorage.FromFile(srcMboxFiles[i].ToString());
						
						try
						{
							// Code 8 selects this method's output.
							ReadFolderStructure(8, pst.RootFolder,pst,null,outputdir, srcMboxFiles[i].ToString(),"",null);
						}
						finally
						{
							pst.Dispose();
						}
					}
					try
					{
						// Closes the session opened for this run. A failure here does not stop the
						// report.
						uo.CloseWord();
					}
					catch{}

					string strMessage;
					if(GlobalChkStop)
						strMessage= "emails exported successfully!";
					else
					strMessage="All Emails Exported to PST Successfully!";

					strMessage =strMessage +"\nDestination: "+txtPST.Text.Trim();
                    string outputupperdir = txtPST.Text;
					SetControlsProperty();

					TopMostMessageBox.Show( strMessage, strMessageBoxCaption);

					if(blDemo)
					{
						strMessage="You can remove demo. To do that, manually delete this program and try reinstalling. This software can be used if you select some valid OST files.";
						TopMostMessageBox.Show( strMessage, strMessageBoxCaption);
					}
					if(Directory.Exists(outputupperdir))
						System.Diagnostics.Process.Start("explorer.exe",outputupperdir);

					try
					{
						System.Diagnostics.Process.Start(GetLogFilePath(txtPST.Text.Trim()));
					}
					catch
					{

					}
				
			}
			catch(Exception e)
			{
				try
				{
					uo.CloseWord();
				}
				catch{}
				MessageBox.Show(e.Message);
				SetControlsProperty();
			}
		}

	/// <summary>
	/// Same flow as OstToEml with ReadFolderStructure code 1.
	/// </summary>
	private void OstToMsg()
	{
		try
		{
			for(int i=0; i<srcMboxFiles.Count;i++)
			{
				if(GlobalChkStop)
					break;
			
				string strFileName=string.Empty;int iIndex=srcMboxFiles[i].ToString().LastIndexOf('\\');
				if(iIndex != -1)
				{
					strFileName=srcMboxFiles[i].ToString().Substring(iIndex+1);
					GlobalMBoxSelectedFileName =strFileName;
				}

				string outputdir=txtPST.Text+ @"\"+strFileName;

				Directory.CreateDirectory(outputdir);

						
				Aspose.Email.Storage.Pst.PersonalStorage pst=null;
				pst=Aspose.Email.Storage.Pst.PersonalStorage.FromFile(srcMboxFiles[i].ToString());
						
				try
				{
					// Code 1 selects this method's output.
					ReadFolderStructure(1, pst.RootFolder,pst,null,outputdir, srcMboxFiles[i].ToString(),"",null);
				}
				finally
				{
					pst.Dispose();
				}
			}

			string strMessage;
			if(GlobalChkStop)
				strMessage= "emails exported successfully!";
			else
				strMessage="All Emails Exported to PST Successfully!";

			strMessage =strMessage +"\nDestination: "+txtPST.Text.Trim();
            string outputupperdir = txtPST.Text;
			SetControlsProperty();

			TopMostMessageBox.Show( strMessage, strMessageBoxCaption);

			if(blDemo)
			{
				strMessage="You can remove demo. To do that, manually delete this program and try reinstalling. This software can be used if you select some valid OST files.";
				TopMostMessageBox.Show( strMessage, strMessageBoxCaption);
			}
			if(Directory.Exists(outputupperdir))
				System.Diagnostics.Process.Start("explorer.exe",outputupperdir);

			try
			{
				System.Diagnostics.Process.Start(GetLogFilePath(txtPST.Text.Trim()));
			}
			catch
			{

			}
				
		}
		catch(Exception e)
		{
			// Fully qualified, but it is the same Windows Forms MessageBox the other methods use.
			System.Windows.Forms.MessageBox.Show(e.Message);
			SetControlsProperty();
		}

	}

		/// <summary>
		/// Same flow as OstToEml with ReadFolderStructure code 3.
		/// </summary>
		private void OstToHtml()
		{
			try
			{
					
					
					for(int i=0; i<srcMboxFiles.Count;i++)
					{
						if(GlobalChkStop)
							break;
			
						string strFileName=string.Empty;int iIndex=srcMboxFiles[i].ToString().LastIndexOf('\\');
						if(iIndex != -1)
						{
							strFileName=srcMboxFiles[i].ToString().Substring(iIndex+1);
							GlobalMBoxSelectedFileName =strFileName;
						}

						string outputdir=txtPST.Text+ @"\"+strFileName;

						Directory.CreateDirectory(outputdir);

						
						Aspose.Email.Storage.Pst.PersonalStorage pst=null;
						pst=Aspose.Email.Storage.Pst.PersonalStorage.FromFile(srcMboxFiles[i].ToString());
							
						try
						{
							// Code 3 selects this method's output.
							ReadFolderStructure(3, pst.RootFolder,pst,null,outputdir, srcMboxFiles[i].ToString(),"",null);
						}
						finally
						{
							pst.Dispose();
						}
					}

					string strMessage;
					if(GlobalChkStop)
						strMessage= "emails exported successfully!";
					else
					strMessage="All Emails Exported to PST Successfully!";

					strMessage =strMessage +"\nDestination: "+txtPST.Text.Trim();
                    string outputupperdir = txtPST.Text;
					SetControlsProperty();

					TopMostMessageBox.Show( strMessage, strMessageBoxCaption);

					if(blDemo)
					{
						strMessage="You can remove demo. To do that, manually delete this program and try reinstalling. This software can be used if you select some valid OST files.";
						TopMostMessageBox.Show( strMessage, strMessageBoxCaption);
					}
					if(Directory.Exists(outputupperdir))
						System.Diagnostics.Process.Start("explorer.exe",outputupperdir);

					try
					{
						System.Diagnostics.Process.Start(GetLogFilePath(txtPST.Text.Trim()));
					}
					catch
					{

					}
				
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message);
				SetControlsProperty();
			}
		}
		/// <summary>
		/// For each file, walks the store with code 9 into its folder, packs that folder into a
		/// gzip-compressed tar next to it in the destination, and then deletes the folder. Only the
		/// archives remain afterwards.
		/// </summary>
		private void OstToTgz()
		{
			try
			{
				
						for(int i=0; i<srcMboxFiles.Count;i++)
						{
						if(GlobalChkStop)
							break;
			
						string strFileName=string.Empty;int iIndex=srcMboxFiles[i].ToString().LastIndexOf('\\');
						if(iIndex != -1)
						{
							strFileName=srcMboxFiles[i].ToString().Substring(iIndex+1);
							GlobalMBoxSelectedFileName =strFileName;
						}

						string outputdir=txtPST.Text+ @"\"+strFileName;

						Directory.CreateDirectory(outputdir);

						
						Aspose.Email.Storage.Pst.PersonalStorage pst=null;
						pst=Aspose.Email.Storage.Pst.PersonalStorage.FromFile(srcMboxFiles[i].ToString());
						
						try
						{
							// The store is disposed in the finally block before archiving begins,
							// so the source file is no longer held while the tar is written.
							ReadFolderStructure(9, pst.RootFolder,pst,null,outputdir, srcMboxFiles[i].ToString(),"",null);
						}
						finally
						{
							pst.Dispose();
						}

						try
						{
						// LogStatus is called with -1 before archiving and with -2 after the
						// archive is written. This brackets the step for each file.
						LogStatus(-1);

						bool  r;

						//  Create the Tar object that will create an archive:
						Chilkat.Tar archiver = new Chilkat.Tar();

						//  Unlock the component, this must be done before calling any other methods.
						r = archiver.UnlockComponent("YOUR-CHILKAT-UNLOCK-CODE");
						if (!r) 
						{
							throw new System.InvalidOperationException("Unlock failed!");
						}

						archiver.WriteFormat = "new";

						//  Change the working directory for adding files/paths to the archive.
						r = archiver.AddDirRoot( outputdir);
						if (!r) 
						{
							throw new System.InvalidOperationException("Failed to set dir root!");
						}

						// Drops the extension from the last dot: box.ost becomes box, and a.b.ost
						// becomes a.b. A name with no dot stays as it is.
						int iIndex1=strFileName.LastIndexOf('.');
						if(iIndex1 != -1)
							strFileName =strFileName.Remove(iIndex1,strFileName.Length-iIndex1);
						// page_no is set to 0 after this file has been walked and before the next
						// file is walked.
						page_no =0;
						// With destination D:\out and source box.ost, this gives
						// D:\out\box.org.tar.gz.
						string  strTarGzPath = txtPST.Text + @"\" + strFileName+".org.tar.gz";

						//  To gzip the tar archive, simply provide a .tar.gz filename.
						r = archiver.WriteTarGz( strTarGzPath);
						if (!r) 
						{
							throw new System.InvalidOperationException("Failed to write myTarGz.tar.gz");
						}
						
						LogStatus(-2);
						// The folder is deleted recursively only after WriteTarGz reports success.
						// If any earlier step throws, the folder is kept and the run ends.
						Directory.Delete(outputdir,true);
						}
						catch{ throw; }
					}

					string strMessage;
					if(GlobalChkStop)
						strMessage= "emails exported successfully!";
					else
					strMessage="All Emails Exported to PST Successfully!";

					strMessage =strMessage +"\nDestination: "+txtPST.Text.Trim();
                    string outputupperdir = txtPST.Text;
					SetControlsProperty();

					TopMostMessageBox.Show( strMessage, strMessageBoxCaption);

					if(blDemo)
					{
						strMessage="You can remove demo. To do that, manually delete this program and try reinstalling. This software can be used if you select some valid OST files.";
						TopMostMessageBox.Show( strMessage, strMessageBoxCaption);
					}
					if(Directory.Exists(outputupperdir))
						System.Diagnostics.Process.Start("explorer.exe",outputupperdir);

					try
					{
						System.Diagnostics.Process.Start(GetLogFilePath(txtPST.Text.Trim()));
					}
					catch
					{

					}
				
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message);
				SetControlsProperty();
			}
		}

		/// <summary>
		/// Same flow as OstToEml with ReadFolderStructure code 4.
		/// </summary>
		private void OstToMbox()
		{
			try
			{
				
					for(int i=0; i<srcMboxFiles.Count;i++)
					{
						if(GlobalChkStop)
							break;
			
						string strFileName=string.Empty;int iIndex=srcMboxFiles[i].ToString().LastIndexOf('\\');
						if(iIndex != -1)
						{
							strFileName=srcMboxFiles[i].ToString().Substring(iIndex+1);
							GlobalMBoxSelectedFileName =strFileName;
						}

						string outputdir=txtPST.Text+ @"\"+strFileName;

						Directory.CreateDirectory(outputdir);

						
						Aspose.Email.Storage.Pst.PersonalStorage pst=null;
						pst=Aspose.Email.Storage.Pst.PersonalStorage.FromFile(srcMboxFiles[i].ToString());
						
						try
						{
							// Code 4 selects this method's output.
							ReadFolderStructure(4, pst.RootFolder,pst,null,outputdir, srcMboxFiles[i].ToString(),"",null);
						}
						finally
						{
							pst.Dispose();
						}
					}

					string strMessage;
					if(GlobalChkStop)
						strMessage= "emails exported successfully!";
					else
					strMessage="All Emails Exported to PST Successfully!";

					strMessage =strMessage +"\nDestination: "+txtPST.Text.Trim();
                    string outputupperdir = txtPST.Text;
					SetControlsProperty();

					TopMostMessageBox.Show( strMessage, strMessageBoxCaption);

					if(blDemo)
					{
						strMessage="You can remove demo. To do that, manually delete this program and try reinstalling. This software can be used if you select some valid OST files.";
						TopMostMessageBox.Show( strMessage, strMessageBoxCaption);
					}
					if(Directory.Exists(outputupperdir))
						System.Diagnostics.Process.Start("explorer.exe",outputupperdir);

					try
					{
						System.Diagnostics.Process.Start(GetLogFilePath(txtPST.Text.Trim()));
					}
					catch
					{

					}
				
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message);
				SetControlsProperty();
			}

		}
	}
}
