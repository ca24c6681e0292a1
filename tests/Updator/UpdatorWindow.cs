using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using global::Updator;

namespace Tests.Updator
{
    /// <summary>
    /// Shows Form_Updator (so its Load handler runs as at start), calls its handlers on its UI
    /// thread and closes every dialog it opens, keeping their text in Messages. A folder dialog
    /// is answered with SaveFolder. Mono's WinForms posts every await back to the first thread
    /// that ran a message loop, so all windows share one UI thread that lives for the whole run
    /// (and runs its loop again after Application.Exit).
    /// </summary>
    public sealed class UpdatorWindow : IDisposable
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        private static readonly Control host = StartHost();
        public Form_Updator Form;
        public readonly List<string> Messages = new List<string>();
        public string SaveFolder;
        private readonly Thread closer;
        private volatile bool running = true;

        private static Control StartHost()
        {
            Control control = null;
            ManualResetEvent made = new ManualResetEvent(false);
            Thread ui = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                made.Set();
                while (true)
                    Application.Run();
            }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            made.WaitOne();
            return control;
        }

        public UpdatorWindow()
        {
            host.Invoke(new Action(() =>
            {
                Form = new Form_Updator();
                Form.Show();
            }));
            closer = new Thread(CloseDialogs) { IsBackground = true };
            closer.Start();
        }

        private void CloseDialogs()
        {
            HashSet<Form> closed = new HashSet<Form>();
            while (running)
            {
                Thread.Sleep(100);
                Form[] open;
                try { open = Application.OpenForms.Cast<Form>().ToArray(); }
                catch (Exception) { continue; }
                foreach (Form dialog in open.Where(f => f != Form && !closed.Contains(f) && f.IsHandleCreated && f.Visible))
                {
                    string text = dialog.GetType().GetField("msgbox_text", Any)?.GetValue(dialog) as string
                        ?? string.Join(Environment.NewLine, dialog.Controls.OfType<TextBox>().SelectMany(t => t.Lines));
                    FolderBrowserDialog folder = dialog.GetType().GetField("owner", Any)?.GetValue(dialog) as FolderBrowserDialog;
                    try
                    {
                        dialog.BeginInvoke(new Action(() =>
                        {
                            if (folder != null)
                            {
                                folder.SelectedPath = SaveFolder;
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

        public T Get<T>(string field) => (T)typeof(Form_Updator).GetField(field, Any).GetValue(Form);

        public string Text(string control) => (string)Form.Invoke(new Func<string>(() => Get<Control>(control).Text));

        public bool Enabled(string control) => (bool)Form.Invoke(new Func<bool>(() => Get<Control>(control).Enabled));

        public void Call(string handler) =>
            Form.Invoke(new Action(() => typeof(Form_Updator).GetMethod(handler, Any).Invoke(Form, new object[] { Form, EventArgs.Empty })));

        public bool Said(string text)
        {
            lock (Messages) return Messages.Any(m => m.Contains(text));
        }

        public static void WaitFor(Func<bool> done, int seconds = 60)
        {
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
            host.Invoke(new Action(() =>
            {
                if (!Form.IsDisposed)
                    Form.Close();
            }));
            running = false;
        }
    }
}
