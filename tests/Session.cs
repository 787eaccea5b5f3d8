/*
 * Drives the real main window from tests: it starts the form on its own STA thread and waits until
 * the form is shown. A background thread polls the open forms, records every message box text and
 * answers it, and fills folder and file dialogs with DialogPath. Static helpers build mail stores
 * as zip archives of .eml entries, and Convert runs a full conversion through the buttons.
 * Parallel test runs are disabled because the answerer scans every form in the process and Address
 * rewrites the shared config file, so two sessions at once would interfere.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NorreRen;
using WindowsFormsApplication1;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorreRen.Tests
{
    /// <summary>
    /// The window as Program.Main makes it, running on a UI thread of its own, with a helper that
    /// answers its dialogs as a user would: message boxes are read and answered, a folder or file
    /// dialog gets the path the test chose.
    /// </summary>
    public sealed class Session : IDisposable
    {
        /// <summary>
        /// Set only after the form's Shown event has fired, so the form exists when tests use it.
        /// </summary>
        public readonly frmMainControl Form;
        /// <summary>
        /// Filled by the answerer thread. Both writers and LastMessage lock on the list itself.
        /// </summary>
        public readonly List<string> Messages = new List<string>();
        /// <summary>
        /// Used only for Yes/No boxes; every other box is answered OK.
        /// </summary>
        public DialogResult Answer = DialogResult.Yes;
        /// <summary>
        /// The path handed to the next folder or file dialog that opens.
        /// </summary>
        public string DialogPath;
        private readonly Thread ui, answerer;
        /// <summary>
        /// Volatile so that the answerer loop sees the write made by Dispose on another thread.
        /// </summary>
        private volatile bool done;

        public Session(bool trial, params string[] stores)
        {
            frmMainControl form = null;
            ManualResetEvent shown = new ManualResetEvent(false);
            // The form is built and run on this thread, so it owns the message loop. The shown
            // event orders the later read of form after its assignment.
            ui = new Thread(() =>
            {
                form = Program.CreateMainForm(stores);
                form.blDemo = trial;
                form.blProfessionalEd = !trial;
                form.Shown += (s, e) => shown.Set();
                Application.Run(form);
            });
            // WinForms dialogs need a single-threaded apartment, and the state must be set before
            // Start.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(shown.WaitOne(30000), "the window did not open");
            Form = form;
            // Started only after the window is up. As a background thread it cannot keep the
            // process alive.
            answerer = new Thread(AnswerDialogs) { IsBackground = true };
            answerer.Start();
        }

        public static string Temp()
        {
            // The "N" format gives 32 hex digits without dashes, so every call gets a fresh, empty
            // folder.
            string dir = Path.Combine(Path.GetTempPath(), "norreren-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Makes a store (see stubs/PersonalStorage.cs) from entry name / text pairs.</summary>
        public static string Store(string dir, string name, params string[] entries)
        {
            // Entries alternate between an entry name and its text, so ("Inbox/1.eml", text) makes
            // one entry, and slashes create nested folders. An odd count throws when entries[i +
            // 1] is read.
            string path = Path.Combine(dir, name);
            using (ZipArchive zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
                for (int i = 0; i < entries.Length; i += 2)
                    using (StreamWriter w = new StreamWriter(zip.CreateEntry(entries[i]).Open()))
                        w.Write(entries[i + 1]);
            return path;
        }

        /// <summary>
        /// Builds a message with LF line endings. With an attachment, it becomes multipart/mixed
        /// with boundary B: a text part, then a text attachment with fixed content under the given
        /// file name.
        /// </summary>
        public static string Mail(string subject, string date = "Tue, 05 Mar 2024 09:07:00 +0000", string body = "Hello Bob,\nthe report is ready.", string attachment = null)
        {
            string head = "From: Alice Smith <alice@example.com>\nTo: Bob Jones <bob@example.com>\nSubject: " + subject + "\nDate: " + date + "\nMIME-Version: 1.0\n";
            if (attachment == null)
                return head + "Content-Type: text/plain; charset=utf-8\n\n" + body + "\n";
            return head + "Content-Type: multipart/mixed; boundary=\"B\"\n\n--B\nContent-Type: text/plain; charset=utf-8\n\n" + body
                + "\n--B\nContent-Type: text/plain; name=\"" + attachment + "\"\nContent-Disposition: attachment; filename=\"" + attachment + "\"\n\nStep one. Step two.\n--B--\n";
        }

        /// <summary>A store with an Inbox of two messages and a Projects subfolder whose message
        /// carries an attachment.</summary>
        public static string MailStore(string dir, string name = "a.pst")
        {
            return Store(dir, name, "Inbox/1.eml", Mail("Report one"), "Inbox/2.eml", Mail("Report two", "Wed, 06 Mar 2024 10:00:00 +0000"),
                "Inbox/Projects/1.eml", Mail("Plan", "Thu, 07 Mar 2024 11:00:00 +0000", "See the plan.", "plan.txt"));
        }

        /// <summary>A store whose Inbox holds count messages.</summary>
        public static string Inbox(string dir, int count)
        {
            // For count 3 this gives 001.eml, 002.eml and 003.eml with subjects M1 to M3.
            // Three-digit padding keeps the names sorting in numeric order up to 999.
            return Store(dir, "a.pst", Enumerable.Range(1, count).SelectMany(i => new[] { "Inbox/" + i.ToString("D3") + ".eml", Mail("M" + i) }).ToArray());
        }

        /// <summary>Converts the store from the start button, as a user would, and returns the
        /// destination that the closing message names.</summary>
        public static string Convert(int format, string dir, string store)
        {
            using (Session s = new Session(false, store))
            {
                string dest = s.Choose(format, dir);
                s.Run();
                // The closing message must name the same destination the window showed after
                // browsing.
                Assert.Contains(dest, s.LastMessage);
                return dest;
            }
        }

        /// <summary>Converts a new MailStore.</summary>
        public static string Convert(int format)
        {
            string dir = Temp();
            return Convert(format, dir, MailStore(dir));
        }

        public T Get<T>(string field)
        {
            // Reads any field of the form by name, public or private, from the calling thread. A
            // wrong name makes GetField return null and the call throw.
            return (T)typeof(frmMainControl).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Form);
        }

        public void Ui(Action action)
        {
            // Invoke runs the action on the UI thread and waits. If the action opens a modal
            // dialog, it returns only after the answerer has closed that dialog.
            Form.Invoke(action);
        }

        public TResult Ui<TResult>(Func<TResult> func)
        {
            return (TResult)Form.Invoke(func);
        }

        public void Click(string button)
        {
            // Calls the protected OnClick directly, so the click handlers run whether or not the
            // control is visible or enabled.
            Ui(() => Get<Control>(button).GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Get<Control>(button), new object[] { EventArgs.Empty }));
        }

        /// <summary>Chooses the format and, for a file format, browses to a new folder under dir;
        /// returns the destination the window then shows.</summary>
        public string Choose(int format, string dir)
        {
            Ui(() => Get<ComboBox>("cmbDestFormat").SelectedIndex = format);
            // Format 1 gets a file path, out.pst in dir, for a save dialog; every other format
            // gets the folder itself.
            DialogPath = format == 1 ? Path.Combine(dir, "out.pst") : dir;
            Click("btnBrowse");
            // Returns the destination text as the window shows it after the dialog closed.
            return Ui(() => Get<TextBox>("txtPST").Text);
        }

        /// <summary>Starts the run and waits for its worker to end.</summary>
        public void Run()
        {
            // The trial edition starts from pictureBox1, and the full edition from cmdConvert.
            Click(Form.blDemo ? "pictureBox1" : "cmdConvert");
            Wait();
        }

        public void Wait()
        {
            // Reads the worker the click started. If no worker was started, the field is null and
            // the Join throws. The wait is 240000 ms, four minutes.
            Thread worker = Get<Thread>("thConversion");
            Assert.True(worker.Join(240000), "the run did not end");
        }

        /// <summary>
        /// Returns null when no message box has appeared yet.
        /// </summary>
        public string LastMessage { get { lock (Messages) return Messages.LastOrDefault(); } }

        /// <summary>Whether the window is back from a run: the run's label reset and Convert on.</summary>
        public bool Ready { get { return Ui(() => Get<Label>("lbllicense").Text == "#1887" && Get<Button>("cmdConvert").Enabled); } }

        /// <summary>Fails if this process still holds the file open.</summary>
        public static void Released(string path)
        {
            // Opening with FileShare.None throws IOException while any handle to the file is still
            // open.
            File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        private void AnswerDialogs()
        {
            while (!done)
            {
                Thread.Sleep(50);
                // Checked again after the sleep so that no reply is sent to forms that Dispose is
                // closing.
                if (done)
                    return;
                Form[] forms;
                // OpenForms changes while the UI thread opens and closes forms, so enumeration can
                // throw. This round is skipped and retried 50 ms later.
                try { forms = Application.OpenForms.Cast<Form>().ToArray(); }
                catch (InvalidOperationException) { continue; }
                foreach (Form f in forms)
                {
                    // A form can close between the snapshot and the reply. Those errors are
                    // ignored, and the next pass sees the new set of forms.
                    try { Reply(f); }
                    catch (ObjectDisposedException) { }
                    catch (InvalidOperationException) { }
                }
            }
        }

        private void Reply(Form f)
        {
            Type type = f.GetType();
            // Matched by the framework's internal form type names, and the text and buttons are
            // read from private fields. Only visible forms are handled, so a box is read after it
            // is fully shown.
            if (type.Name == "MessageBoxForm" && f.Visible)
            {
                string text = (string)type.GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
                MessageBoxButtons buttons = (MessageBoxButtons)type.GetField("msgbox_buttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
                lock (Messages) Messages.Add(text);
                DialogResult result = buttons == MessageBoxButtons.YesNo ? Answer : DialogResult.OK;
                // Setting DialogResult on the UI thread ends the modal loop and closes the box.
                f.Invoke((Action)(() => f.DialogResult = result));
            }
            else if (type.Name == "DialogForm" && f.Visible)
            {
                object owner = type.GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
                // A folder browser gets its private selected path set directly and is then closed
                // with OK below.
                if (owner is FolderBrowserDialog)
                    typeof(FolderBrowserDialog).GetField("selectedPath", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(owner, DialogPath);
                else
                {
                    Control name = (Control)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
                    Button save = (Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
                    // For a file dialog, the name is typed and the Open/Save button pressed, so
                    // the dialog's own handling accepts the path and closes itself. The early
                    // return skips the separate OK.
                    f.Invoke((Action)(() => { name.Text = DialogPath; save.PerformClick(); }));
                    return;
                }
                f.Invoke((Action)(() => f.DialogResult = DialogResult.OK));
            }
        }

        public void Dispose()
        {
            // Reset to Yes so that the close question, if one is asked, lets the window close even
            // when a test answered No earlier.
            Answer = DialogResult.Yes;
            // Closing an already closed or disposed form throws; those cases are ignored.
            try { Ui(() => Form.Close()); } catch (ObjectDisposedException) { } catch (InvalidOperationException) { }
            ui.Join(30000);
            // The answerer stops only after the UI thread has ended, so dialogs raised while
            // closing are still answered.
            done = true;
            answerer.Join();
        }
    }
}
