using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCaseOrderer("Zenvitor.AirPlayer.Tests.ByName", "Zenvitor.AirPlayer.Tests")]

namespace Zenvitor.AirPlayer.Tests
{
    /// <summary>
    /// Starts the program once per run as a user would, through Program.Main on its own UI thread,
    /// with its settings in a temp folder and the AirPlay stand-in's control channel on a free port.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        /// <summary>
        /// Static, so it is chosen once per test process; the constructor exports it as
        /// XDG_CONFIG_HOME before the program starts, so each run begins with fresh settings.
        /// </summary>
        public static readonly string ConfigHome = Path.Combine(Path.GetTempPath(), "zv-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Passed to the program as ZV_AIRPLAY_CONTROL_PORT; Phone connects to the same port.
        /// </summary>
        public readonly int ControlPort = FreeTcpPort();
        public readonly Thread UiThread;
        /// <summary>
        /// Set once by the constructor from what it saw at start-up: whether a trial reminder
        /// opened, the update question's text (null if none opened), and whether the program was
        /// already serving and showing its tool window while that question was open.
        /// </summary>
        public readonly bool TrialShownAtStart;
        public readonly string UpdateAskedAtStart;
        public readonly bool StartedWhileAsked;
        public MainForm Form { get; private set; }

        public AppFixture()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
            Environment.SetEnvironmentVariable("ZV_AIRPLAY_CONTROL_PORT", ControlPort.ToString());
            // The runner's process reads its own .config; log as the program does from its own.
            Environment.SetEnvironmentVariable("AndroidRecorderUserAppDataPath", AppConfig.UserAppDataPath);
            log4net.Config.XmlConfigurator.Configure(new FileInfo(typeof(Program).Assembly.Location + ".config"));
            // A newer version is known: the start-up update check asks while the program goes on starting.
            string latest = Path.Combine(Directory.CreateDirectory(AppConfig.UserAppDataPath).FullName, "latest-version.txt");
            File.WriteAllText(latest, "V1.3.0.1");
            // Set by the UI thread if Main throws; it is appended to the main-window assertion
            // message so a start-up crash shows its cause.
            Exception failure = null;
            UiThread = new Thread(() =>
            {
                // Main is private, so it is found by reflection; MethodInfo.Invoke wraps any
                // exception Main throws in a TargetInvocationException, which is what failure then
                // holds.
                try { typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null); }
                catch (Exception ex) { failure = ex; }
            });
            // WinForms needs a single-threaded apartment on the thread that runs the message loop;
            // IsBackground lets the test process exit without closing the program.
            UiThread.SetApartmentState(ApartmentState.STA);
            UiThread.IsBackground = true;
            UiThread.Start();

            var field = typeof(MainForm).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
            // Reads MainForm's private static instance field on every poll until it is set and its
            // handle exists, since Invoke needs a handle; this waits up to 30 s.
            Assert.True(WaitUntil(() => (Form = (MainForm)field.GetValue(null)) != null && Form.IsHandleCreated, 30000), "main window " + failure);
            // Each wait takes up to 20 s and returns null if its window never opens, so a start
            // without a trial reminder or update question still goes on.
            var trial = WaitForm<TrialReminderFormNew>(20000);
            TrialShownAtStart = trial != null;
            var update = WaitForm<MessageBoxForm>(20000);
            if (update != null)
            {
                UpdateAskedAtStart = Ui(() => Find<Label>(update, "lblMessage").Text);
                // Checked while the update question is still open, to show that start-up did not
                // pause for it.
                StartedWhileAsked = WaitUntil(() => Castserver() != -1 && Ui(() => Field<Form>(Form, "mainToolFrom").Visible), 20000);
                Ui(() => Find<Button>(update, "btnNo").PerformClick());
            }
            File.Delete(latest);
            if (trial != null)
            {
                // Setting DialogResult on a modal form closes it.
                Ui(() => trial.DialogResult = DialogResult.Cancel);
            }
            Assert.True(WaitUntil(() => Ui(() => Form.Visible) && Castserver() != -1, 20000), "started");
        }

        /// <summary>
        /// Reads WebConnect's private static castServerStatus by reflection; callers only compare
        /// it with -1.
        /// </summary>
        public int Castserver()
        {
            return (int)typeof(WebConnect).GetField("castServerStatus", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        /// <summary>
        /// Runs f on the UI thread and blocks until it returns; an exception thrown inside comes
        /// back to the caller.
        /// </summary>
        public T Ui<T>(Func<T> f) { return (T)Form.Invoke(f); }

        public void Ui(Action a) { Form.Invoke(a); }

        /// <summary>Starts an action that may open a modal window, without waiting for it.</summary>
        public void Begin(Action a) { Form.BeginInvoke(a); }

        /// <summary>
        /// Returns the first visible open form of type T that match accepts, or null if none
        /// appears within timeoutMs, so callers decide whether its absence fails.
        /// </summary>
        public T WaitForm<T>(int timeoutMs = 10000, Func<T, bool> match = null) where T : Form
        {
            T found = null;
            WaitUntil(() => (found = Ui(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (match == null || match(f))))) != null, timeoutMs);
            return found;
        }

        /// <summary>
        /// target may be a Type, which reads a static field; otherwise it reads an instance field
        /// of the object. Base types are searched in turn, so fields declared by a parent class are
        /// found, and MissingFieldException is thrown when none matches.
        /// </summary>
        public static T Field<T>(object target, string name)
        {
            var type = target as Type ?? target.GetType();
            for (; type != null; type = type.BaseType)
            {
                var f = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return (T)f.GetValue(target is Type ? null : target);
            }
            throw new MissingFieldException(name);
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            // Searches all descendants; First throws InvalidOperationException when nothing
            // matches, which WaitUntil swallows, so a control looked up inside a wait is simply
            // waited for.
            return (T)root.Controls.Find(name, true).First();
        }

        /// <summary>Text of every control in a window, to check what it says.</summary>
        public string Texts(Control root)
        {
            return Ui(() => string.Join("\n", All(root).Select(c => c.Text)));
        }

        static IEnumerable<Control> All(Control root)
        {
            yield return root;
            foreach (Control c in root.Controls)
                foreach (var d in All(c)) yield return d;
        }

        /// <summary>
        /// Polls every 50 ms until condition is true or timeoutMs has passed, e.g. the default
        /// 10000 ms gives about 200 tries; one last call after the deadline decides the result, and
        /// its exceptions are not caught.
        /// </summary>
        public static bool WaitUntil(Func<bool> condition, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (DateTime.UtcNow < end)
            {
                // Under Mono, Control.Invoke hands an exception on wrapped in a TargetInvocationException.
                try { if (condition()) return true; } catch (Exception e) when ((e.InnerException ?? e) is InvalidOperationException) { }
                Thread.Sleep(50);
            }
            return condition();
        }

        /// <summary>One line to the AirPlay stand-in's control channel; returns its answer.</summary>
        public string Phone(string command)
        {
            using (var client = new TcpClient("127.0.0.1", ControlPort))
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream))
            {
                var data = System.Text.Encoding.ASCII.GetBytes(command + "\n");
                stream.Write(data, 0, data.Length);
                return reader.ReadLine();
            }
        }

        public static int FreeTcpPort()
        {
            // Port 0 lets the system pick a free loopback port; the listener is stopped at once so
            // the program can bind it.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// The UI thread is a background thread and ends with the test process.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>
    /// xUnit builds one AppFixture for all test classes in the collection named app and hands that
    /// instance to each of them.
    /// </summary>
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture> { }

    /// <summary>Marks the test that closes the program: it runs after the others of its class.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class RunsLastAttribute : Attribute { }

    public class ByName : ITestCaseOrderer
    {
        /// <summary>
        /// false sorts before true, so tests marked RunsLast come after the rest; within each
        /// group, tests run in method-name order.
        /// </summary>
        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase
        {
            return testCases.OrderBy(t => t.TestMethod.Method.GetCustomAttributes(typeof(RunsLastAttribute)).Any())
                .ThenBy(t => t.TestMethod.Method.Name);
        }
    }
}
