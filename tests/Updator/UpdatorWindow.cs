/*
 * Lets tests drive the updater form from outside its thread. The constructor starts an STA thread
 * that builds the form and runs its message loop, then waits until the form has a handle before
 * starting a background thread that polls for dialogs. Test calls go through Invoke onto that UI
 * thread, while the poller records dialog text in Messages under a lock. Dispose closes the form,
 * waits for the UI thread, then stops the poller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using global::Updator;

namespace Tests.Updator
{
    /// <summary>
    /// Runs Form_Updator on its own UI thread as Program.Main does (so its Load handler runs),
    /// calls its handlers on that thread and closes every dialog it opens, keeping their text in
    /// Messages. A folder dialog is answered with SaveFolder.
    /// </summary>
    public sealed class UpdatorWindow : IDisposable
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        public Form_Updator Form;
        public readonly List<string> Messages = new List<string>();
        public string SaveFolder;
        private readonly Thread ui;
        private readonly Thread closer;
        private volatile bool running = true;

        public UpdatorWindow()
        {
            // Signals once Form is assigned, so the constructor never reads it as null; the later
            // WaitFor is needed because Invoke and BeginInvoke need a handle.
            ManualResetEvent made = new ManualResetEvent(false);
            ui = new Thread(() =>
            {
                // Must run before Application.Run so the control's handle belongs to this thread.
                PostAwaitsHere();
                Form = new Form_Updator();
                made.Set();
                Application.Run(Form);
            });
            // WinForms dialogs such as FolderBrowserDialog need a single-threaded apartment.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            made.WaitOne();
            WaitFor(() => Form.IsHandleCreated);
            closer = new Thread(CloseDialogs) { IsBackground = true };
            closer.Start();
        }

        /// <summary>
        /// Mono's WinForms posts every await back through one static control, made on the first
        /// thread that ran a message loop; a program has one UI thread, the tests one per window,
        /// so each window's thread takes that control over.
        /// </summary>
        private static void PostAwaitsHere()
        {
            // Runs the static constructor first so it cannot later overwrite the control set
            // below.
            RuntimeHelpers.RunClassConstructor(typeof(WindowsFormsSynchronizationContext).TypeHandle);
            FieldInfo invoker = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.Static | BindingFlags.NonPublic);
            Control control = new Control();
            control.CreateControl();
            invoker.SetValue(null, control);
        }

        private void CloseDialogs()
        {
            // Dialogs stay in OpenForms until they actually close, so this set stops one dialog
            // being closed and recorded twice.
            HashSet<Form> closed = new HashSet<Form>();
            while (running)
            {
                Thread.Sleep(100);
                Form[] open;
                // The UI thread can change OpenForms while it is being copied; on failure this
                // round is skipped.
                try { open = Application.OpenForms.Cast<Form>().ToArray(); }
                catch (Exception) { continue; }
                foreach (Form dialog in open.Where(f => !(f is Form_Updator) && !closed.Contains(f) && f.IsHandleCreated && f.Visible))
                {
                    string text = dialog.GetType().GetField("msgbox_text", Any)?.GetValue(dialog) as string
                        ?? string.Join(Environment.NewLine, dialog.Controls.OfType<TextBox>().SelectMany(t => t.Lines));
                    // An owner field holding a FolderBrowserDialog marks a folder picker rather
                    // than a message box.
                    FolderBrowserDialog folder = dialog.GetType().GetField("owner", Any)?.GetValue(dialog) as FolderBrowserDialog;
                    try
                    {
                        // Dialog changes are made on the dialog's own thread; if BeginInvoke
                        // throws, the dialog is not marked and is tried again next round.
                        dialog.BeginInvoke(new Action(() =>
                        {
                            if (folder != null)
                            {
                                folder.SelectedPath = SaveFolder;
                                // Setting DialogResult on a modal form closes it, and the folder
                                // dialog then reports OK with SaveFolder.
                                dialog.DialogResult = DialogResult.OK;
                            }
                            else
                                dialog.Close();
                        }));
                    }
                    catch (Exception) { continue; }
                    closed.Add(dialog);
                    lock (Messages) Messages.Add(text);
                }
            }
        }

        /// <summary>
        /// Reads the private field on the caller's thread; Text and Enabled wrap this in Invoke.
        /// </summary>
        public T Get<T>(string field) => (T)typeof(Form_Updator).GetField(field, Any).GetValue(Form);

        public string Text(string control) => (string)Form.Invoke(new Func<string>(() => Get<Control>(control).Text));

        public bool Enabled(string control) => (bool)Form.Invoke(new Func<bool>(() => Get<Control>(control).Enabled));

        /// <summary>
        /// The handler gets Form as sender and EventArgs.Empty; Invoke blocks only until the
        /// handler returns, not until any await inside it ends.
        /// </summary>
        public void Call(string handler) =>
            Form.Invoke(new Action(() => typeof(Form_Updator).GetMethod(handler, Any).Invoke(Form, new object[] { Form, EventArgs.Empty })));

        public bool Said(string text)
        {
            lock (Messages) return Messages.Any(m => m.Contains(text));
        }

        public static void WaitFor(Func<bool> done, int seconds = 60)
        {
            // The condition is checked before each 100 ms sleep, so a condition that is already
            // true returns at once.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException();
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            try
            {
                // BeginInvoke keeps Dispose from blocking on a form that is busy.
                Form.BeginInvoke(new Action(Form.Close));
            }
            catch (InvalidOperationException)
            {
                // Open has already ended the program.
            }
            ui.Join(30000);
            // The poller stops only after the UI thread ends, so dialogs shown during shutdown are
            // still closed.
            running = false;
            closer.Join();
        }
    }
}
