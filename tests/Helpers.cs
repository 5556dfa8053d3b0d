/*
 * Shared test plumbing: fresh program folders wired into AppState, a one-file HTTP server,
 * reflection access to a form's private fields and methods, and a way to run a step while its
 * modal forms are closed automatically.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LanneLix;

namespace LanneLix.Tests
{
    static class Helpers
    {
        // a fresh program folder: <tmp>/app beside PU-IN, PU-OUT, PU-LOG, as Program.Main lays them
        public static string NewAppDirs()
        {
            string root = Path.Combine(Path.GetTempPath(), "lannelix-" + Guid.NewGuid().ToString("N"));
            // AppState is pointed at the new paths before the folders exist, and every later read
            // or write in the program goes there.
            AppState.grandParent = root;
            AppState.sInDir = root + "/PU-IN";
            AppState.sOutDir = root + "/PU-OUT";
            AppState.sLogDir = root + "/PU-LOG";
            AppState.bActiv = false;
            foreach (string d in new[] { root + "/app", AppState.sInDir, AppState.sOutDir, AppState.sLogDir })
            {
                Directory.CreateDirectory(d);
            }
            return root;
        }

        // serves one file's bytes over HTTP on 127.0.0.1 until disposed; returns the base address
        public static IDisposable ServeFile(string name, byte[] body, out string baseUrl)
        {
            // The port falls between 40000 and 59999.
            int port = 40000 + new Random().Next(20000);
            baseUrl = "http://127.0.0.1:" + port + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            // The background thread does not keep the test process alive. It answers any number of
            // requests: a path exactly "/" + name gets 200 with the body, and any other path gets
            // 404.
            new Thread(() =>
            {
                // Once the listener is disposed, GetContext throws and the empty catch ends the
                // thread quietly.
                try
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext ctx = listener.GetContext();
                        bool found = ctx.Request.Url.AbsolutePath == "/" + name;
                        ctx.Response.StatusCode = found ? 200 : 404;
                        if (found)
                        {
                            ctx.Response.OutputStream.Write(body, 0, body.Length);
                        }
                        ctx.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
            // Disposing the returned listener stops it, which ends the serving thread as described
            // above.
            return listener;
        }

        // a screen's control or handler, as its buttons reach them
        public static T Field<T>(object form, string name)
        {
            // Only private or protected instance fields declared on the object's own class are
            // found. A wrong name makes GetField return null, and the call then throws
            // NullReferenceException.
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        public static void Call(object form, string name, params object[] args)
        {
            // An exception thrown by the invoked method arrives wrapped in a
            // TargetInvocationException.
            form.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        // runs a step while closing each message box or dialog that it opens, as the user's OK does; gives those windows
        public static List<Form> ClosingDialogs(Action step)
        {
            List<Form> closed = new List<Form>();
            // A Windows Forms timer ticks only while this thread pumps messages, for example
            // inside a modal ShowDialog that the step opens. Every 100 ms it closes each open
            // modal form and records it.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    closed.Add(dialog);
                    dialog.Close();
                }
            };
            timer.Start();
            try
            {
                step();
            }
            finally
            {
                // The timer is disposed even when the step throws, so no dialog opened later gets
                // closed by it.
                timer.Dispose();
            }
            return closed;
        }
    }
}
