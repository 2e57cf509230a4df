/*
 * Helpers shared by the tests. BmsStandIn runs a Python BMS simulator on a pseudo-terminal linked
 * at a temporary path. FormDriver builds a MainForm on the test thread inside a fresh working
 * folder and uses reflection to read and write its private fields, call its methods and click its
 * buttons. A WinForms timer answers message boxes and file dialogs, which would otherwise block a
 * handler. Tests run one at a time because FormDriver changes process-wide state: the current
 * directory and Control.CheckForIllegalCrossThreadCalls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenriVia.Tests
{
    /// <summary>
    /// The BMS stand-in of stubs/bms, started on a pseudo-terminal linked at Path.
    /// </summary>
    public sealed class BmsStandIn : IDisposable
    {
        /// <summary>
        /// The simulator process. It is killed in Dispose.
        /// </summary>
        private readonly Process process;
        public string Path { get; private set; }

        /// <summary>
        /// Walks up from the test binaries' folder until it finds the folder holding ZenriVia.slnx.
        /// The trailing slash is trimmed so that GetDirectoryName returns the parent rather than
        /// the same folder.
        /// </summary>
        public static string RepoRoot
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(System.IO.Path.Combine(dir, "ZenriVia.slnx")))
                    dir = System.IO.Path.GetDirectoryName(dir.TrimEnd('/'));
                return dir;
            }
        }

        /// <summary>
        /// Lines the simulator has printed. The list is filled on the process's output thread, so
        /// every access locks it.
        /// </summary>
        public readonly List<string> Output = new List<string>();

        public BmsStandIn(string type = "77", string path = null, string options = "")
        {
            Path = path ?? "/tmp/ttyBMS-test-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string script = System.IO.Path.Combine(RepoRoot, "stubs", "bms", "bms_standin.py");
            ProcessStartInfo info = new ProcessStartInfo("python3", string.Format("\"{0}\" \"{1}\" --type {2} {3}", script, Path, type, options));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            process = Process.Start(info);
            ManualResetEvent started = new ManualResetEvent(false);
            process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data != null)
                    lock (Output) Output.Add(e.Data);
                // The first line printed, or the end of output, counts as started. The wait is
                // capped at 5 s and does not fail when the time runs out.
                started.Set();
            };
            process.BeginOutputReadLine();
            started.WaitOne(5000);
        }

        public bool Said(string line)
        {
            lock (Output)
                return Output.Contains(line);
        }

        public void Dispose()
        {
            // InvalidOperationException can come from HasExited or Kill when the process is
            // already gone. The link is still removed in that case.
            try
            {
                if (!process.HasExited)
                    process.Kill();
                process.WaitForExit(2000);
            }
            catch (InvalidOperationException)
            {
            }
            if (File.Exists(Path) || Directory.Exists(Path))
                File.Delete(Path);
        }
    }

    /// <summary>
    /// Runs MainForm on the test thread, in a fresh working folder, and reaches its private
    /// controls and methods the way the designer and the handlers do.
    /// </summary>
    public sealed class FormDriver : IDisposable
    {
        /// <summary>
        /// Non-public members are included because the designer's controls and the form's handlers
        /// are private.
        /// </summary>
        private static readonly BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        private readonly string oldDirectory;
        private readonly System.Windows.Forms.Timer windowAnswerer = new System.Windows.Forms.Timer();
        public readonly List<string> Messages = new List<string>();
        public MainForm Form { get; private set; }
        public string Folder { get; private set; }

        /// <summary>
        /// culture must be set before MainForm is built so that its resources load in that culture.
        /// prepare runs inside the new folder, before the form exists, so it can put files there
        /// for the form's startup to find.
        /// </summary>
        public FormDriver(string culture = "zh-CN", Action<string> prepare = null)
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            oldDirectory = Environment.CurrentDirectory;
            Folder = Path.Combine(Path.GetTempPath(), "zenrivia-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.CurrentDirectory = Folder;
            if (prepare != null)
                prepare(Folder);
            // Controls may only be changed on the UI thread: off it, Mono's text measuring corrupts the heap.
            Control.CheckForIllegalCrossThreadCalls = true;
            // The form is shown and pumped for 200 ms so that its load handlers have run before
            // any test step.
            Form = new MainForm();
            Form.Show();
            // The timer fires inside a modal message box's loop as well, so it can close the box
            // that is blocking a handler.
            windowAnswerer.Interval = 100;
            windowAnswerer.Tick += (s, e) => AnswerOpenWindows();
            windowAnswerer.Start();
            Pump(200);
        }

        public T Get<T>(string name)
        {
            // The name must match a field of MainForm, or GetField returns null and this throws
            // NullReferenceException.
            return (T)typeof(MainForm).GetField(name, Flags).GetValue(Form);
        }

        public void Set(string name, object value)
        {
            typeof(MainForm).GetField(name, Flags).SetValue(Form, value);
        }

        /// <summary>
        /// Reflection wraps whatever the form method throws. Rethrowing the inner exception lets
        /// tests catch the form's own exception type.
        /// </summary>
        public object Call(string method, params object[] args)
        {
            try
            {
                return typeof(MainForm).GetMethod(method, Flags).Invoke(Form, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        public string Text(string control)
        {
            return Get<Control>(control).Text;
        }

        public void SetText(string control, string text)
        {
            Get<Control>(control).Text = text;
        }

        /// <summary>
        /// Brings the tab page that holds the control to the front, as a user would before using it.
        /// </summary>
        public void ShowTabOf(Control control)
        {
            // Walks up every parent, so a control inside nested tabs brings each enclosing page to
            // the front.
            for (Control c = control; c != null; c = c.Parent)
            {
                if (c is TabPage)
                    ((TabControl)c.Parent).SelectedTab = (TabPage)c;
            }
            Pump(20);
        }

        public void Click(string button)
        {
            // The tab comes to the front first so the button is visible when PerformClick runs.
            // The pump afterwards lets the handler's queued work run.
            ShowTabOf(Get<Button>(button));
            Get<Button>(button).PerformClick();
            Pump(50);
        }

        /// <summary>
        /// Processes window messages for the given time, so timers, BeginInvoke callbacks and
        /// message boxes get handled on this thread.
        /// </summary>
        public void Pump(int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Checks the condition every 10 ms while processing messages, then checks once more after
        /// the time runs out. So a condition that becomes true at the deadline still counts.
        /// </summary>
        public bool WaitFor(Func<bool> condition, int milliseconds = 8000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                if (condition())
                    return true;
                Thread.Sleep(10);
            }
            return condition();
        }

        /// <summary>
        /// Opens the stand-in's port from the window and starts communication, then waits for the version.
        /// </summary>
        public void Connect(BmsStandIn bms)
        {
            SetText("tcBoxComName", bms.Path);
            Click("tButtonOpenCom");
            Assert.True(Get<SerialPortHelper.SerialPortUtil>("serialPort").IsOpen);
            Click("txButtonStartCommunication");
            Assert.True(WaitFor(() => Text("txTextBoxVersion") != ""), "no version from the stand-in");
        }

        /// <summary>
        /// The dialog waiting for an answer and the path to answer it with, set by AnswerDialog and
        /// used once by the timer.
        /// </summary>
        private FileDialog pendingDialog;
        private string pendingPath;

        /// <summary>
        /// The next time the named file dialog shows, it is answered with path through its own open/save button.
        /// </summary>
        public void AnswerDialog(string dialog, string path)
        {
            pendingDialog = Get<FileDialog>(dialog);
            pendingDialog.InitialDirectory = Path.GetDirectoryName(path);
            pendingPath = path;
        }

        private void AnswerOpenWindows()
        {
            if (pendingDialog != null)
            {
                // These private members belong to Mono's CommonDialog and FileDialog: the form
                // that hosts the dialog, its file name box and its open/save handler.
                Form dialogForm = (Form)typeof(CommonDialog).GetField("form", Flags).GetValue(pendingDialog);
                if (dialogForm != null && dialogForm.Visible)
                {
                    FileDialog dialog = pendingDialog;
                    // The dialog is cleared before answering so that a later tick cannot answer it
                    // a second time.
                    pendingDialog = null;
                    ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Flags).GetValue(dialog)).Text = pendingPath;
                    // The button handler is queued with BeginInvoke so that the dialog closes
                    // after this tick returns, not from inside the timer handler.
                    Form.BeginInvoke(new Action(() => typeof(FileDialog).GetMethod("OnClickOpenSaveButton", Flags).Invoke(dialog, new object[] { null, EventArgs.Empty })));
                    return;
                }
            }
            // Only one message box is closed per tick, and a pending dialog takes precedence over
            // them.
            foreach (Form form in Application.OpenForms)
            {
                if (form.GetType().Name.Contains("MessageBox"))
                {
                    // Mono's message box form keeps its text in msgbox_text. When that field is
                    // missing, the window title is recorded instead.
                    FieldInfo field = form.GetType().GetField("msgbox_text", Flags);
                    Messages.Add(field != null ? (string)field.GetValue(form) : form.Text);
                    form.Close();
                    return;
                }
            }
        }

        public void Dispose()
        {
            // Communication is stopped first and its write task waited on for up to 12 s. Only
            // then is the port closed, so that the task cannot write to a port that is already
            // closed.
            if (Get<bool>("StartCommunicationSign"))
                Click("txButtonStartCommunication");
            System.Threading.Tasks.Task task = Get<System.Threading.Tasks.Task>("WriteProtocolTaskMethodTask");
            WaitFor(() => task == null || task.IsCompleted, 12000);
            if (Get<SerialPortHelper.SerialPortUtil>("serialPort").IsOpen)
                Click("tButtonOpenCom");
            // The final pump lets any last message box be answered before the timer stops.
            Pump(300);
            windowAnswerer.Stop();
            // The cross-thread check is restored before the form closes, and the working directory
            // is restored before the temporary folder is deleted. A folder that is still in use is
            // left behind rather than failing the test.
            Control.CheckForIllegalCrossThreadCalls = false;
            Form.Close();
            Form.Dispose();
            Environment.CurrentDirectory = oldDirectory;
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
