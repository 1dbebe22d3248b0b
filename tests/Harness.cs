using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using PrideNex.Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrideNex.Tests
{
    /// <summary>
    /// Runs the example, as an HIS runs obsarixInfo, against the web stand-in and a review
    /// stand-in that answers with the test's replies, and acts on the dialogs as they open.
    /// </summary>
    public class Harness : IDisposable
    {
        // obsarixInfo appends its file names to BaseDirectory, which under the test host has no
        // trailing separator: the harness puts the settings and reads the log where it does.
        static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;
        static readonly int WebPort = StartWeb();
        readonly StringWriter received = new StringWriter();
        readonly ReviewServer review;
        readonly List<KeyValuePair<Func<Form, bool>, Action<Form>>> steps = new List<KeyValuePair<Func<Form, bool>, Action<Form>>>();

        public Harness(string opencheck, params string[] replies)
        {
            review = new ReviewServer(0, replies.Select(r => r.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1]), received);
            review.Start();
            File.WriteAllText(Base + "PrideNex.ini", "[IP]\nvalue=127.0.0.1\n[Port]\nvalue=" + review.Port
                + "\n[WebService]\nvalue=http://127.0.0.1:" + WebPort + "/WebService1.asmx\n[opencheck]\nvalue=" + opencheck + "\n");
        }

        static int StartWeb()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            new WebCheckSqlServer(port, Path.Combine(Base, "checksql.xml"), TextWriter.Null).Start();
            return port;
        }

        /// <summary>When a dialog of type T is shown (and when holds), act on it once.</summary>
        public void On<T>(Action<T> act, Func<T, bool> when = null) where T : Form
        {
            steps.Add(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f is T && f.Visible && (when == null || when((T)f)), f => act((T)f)));
        }

        public static Control Find(Form form, string name)
        {
            return form.Controls.Find(name, true)[0];
        }

        public static void Click(Form form, string button)
        {
            ((Button)Find(form, button)).PerformClick();
        }

        /// <summary>Runs the example with args and returns what it prints: the DialogResult.</summary>
        public string Run(params string[] args)
        {
            if (Directory.Exists(Base + "checklog"))
                Directory.Delete(Base + "checklog", true);
            int next = 0;
            Exception error = null;
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            // Each run has a thread of its own, as Mono's modal state does not recover on a thread
            // whose dialog was disposed while it was shown.
            Thread ui = new Thread(() =>
            {
                using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
                {
                    timer.Tick += (s, e) =>
                    {
                        Form form = next < steps.Count ? Application.OpenForms.Cast<Form>().FirstOrDefault(steps[next].Key) : null;
                        if (form == null)
                            return;
                        // Acting outside the tick lets the timer tick on in the dialogs that it opens.
                        Action<Form> act = steps[next++].Value;
                        form.BeginInvoke((Action)(() =>
                        {
                            try { act(form); }
                            catch (Exception ex) { error = ex; form.Close(); }
                        }));
                    };
                    timer.Start();
                    PrideNex.Example.Program.Main(args);
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            Console.SetOut(output);
            try { ui.Start(); Assert.True(ui.Join(30000), "the dialog did not conclude; review server: " + received); }
            finally { Console.SetOut(console); }
            if (error != null)
                throw error;
            Assert.True(next == steps.Count, "dialogs acted on: " + next + "; review server: " + received + "; printed: " + output);
            return output.ToString().Trim();
        }

        /// <summary>Whether the review stand-in received a message that starts with prefix.</summary>
        public bool Received(string prefix)
        {
            for (int i = 0; i < 20 && !received.ToString().Contains("<- " + prefix); i++)
                Thread.Sleep(100);
            return received.ToString().Contains("<- " + prefix);
        }

        public static string Log()
        {
            string file = Path.Combine(Base + "checklog", DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        public void Dispose()
        {
            review.Stop();
        }
    }
}
