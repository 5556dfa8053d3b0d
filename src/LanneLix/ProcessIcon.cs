/*
 * A tray icon drives the program's work loop. Display starts two timers: a 100 ms watch timer and
 * a periodic timer whose interval is RegistryConfig.iAutoUpit. It then shows the idle icon and
 * attaches the context menu. On each watch tick the icon is switched according to AppState.bActiv;
 * while idle, input files are read and exchange files are printed. On each idle periodic tick one
 * input file is renamed by name. System.Timers.Timer raises Elapsed on thread-pool threads, so
 * these handlers run off the UI thread and their ticks can overlap.
 */
using System;
using System.Windows.Forms;
using LanneLix.Fiscal;
using Printeri.Services;
using LanneLix.Properties;

namespace LanneLix
{
    class ProcessIcon : IDisposable
    {
        /// <summary>
        /// The constructor creates this icon and Dispose releases it.
        /// </summary>
        NotifyIcon ni;
        System.Timers.Timer twatch;

        [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
        public ProcessIcon()
        {
            ni = new NotifyIcon();
        }

        public void Display()
        {
            AppState.PollCounter = 0;
            AppState.sPerMsg = "";

            System.Timers.Timer aTimer = new System.Timers.Timer();
            aTimer.Elapsed += new System.Timers.ElapsedEventHandler(DisplayTimeEvent);
            // Main sets iAutoUpit before Display runs. Timer.Interval throws ArgumentException for
            // a value of zero or less, which is what a registry value of "0" would produce.
            aTimer.Interval = RegistryConfig.iAutoUpit;
            aTimer.Start();

            twatch = new System.Timers.Timer();
            twatch.Elapsed += new System.Timers.ElapsedEventHandler(TwatchEvent);
            twatch.Interval = 100;
            twatch.Start();

            // bNoActivIcoFirst starts false, so this first call actually shows the idle icon.
            this.PutIcon();
            ni.ContextMenuStrip = new ContextMenus().Create();
        }

        private void PutIcon()
        {
            if (AppState.bNoActivIcoFirst)
            {
                return;
            }
            AppState.bNoActivIcoFirst = true;
            AppState.bActivIcoFirst = false;
            // Removing the handler before adding it keeps exactly one subscription, no matter how
            // many times the icon switches. Delegates compare equal by target and method, so -=
            // removes the earlier one.
            ni.MouseClick -= new MouseEventHandler(ni_MouseClick);
            ni.MouseClick += new MouseEventHandler(ni_MouseClick);
            ni.Icon = Resources.LanneLix_prod;
            ni.Text = "PU TLS SOAP razmjena računa";
            ni.Visible = true;
        }

        private void PutActivIcon()
        {
            if (AppState.bActivIcoFirst)
            {
                return;
            }
            AppState.bActivIcoFirst = true;
            AppState.bNoActivIcoFirst = false;
            ni.MouseClick -= new MouseEventHandler(ni_MouseClick);
            ni.MouseClick += new MouseEventHandler(ni_MouseClick);
            ni.Icon = Resources.SELDARA_R;
            ni.Text = "Fiskalizacija ili ispis aktivan..";
            ni.Visible = true;
        }

        /// <summary>
        /// Each 100 ms tick first makes the icon match the busy flag. Then, when idle, it resets
        /// PollCounter, reads the input folder and prints pending exchange files. When busy, it
        /// only counts ticks.
        /// </summary>
        public void TwatchEvent(Object source, System.Timers.ElapsedEventArgs e)
        {

            if (AppState.bActiv)
            {
                this.PutActivIcon();
            }
            else
            {
                this.PutIcon();
            }

            if (!AppState.bActiv)
            {
                AppState.PollCounter = 0;
                MiscHelpers.ReadInFiles();
                PrintServices.PrintXchFile();
            }
            else
            {
                AppState.PollCounter++;
                // With PollCounter at 20, the next busy tick makes it 21, sleeps 5 ms and resets
                // it to 0.
                if (AppState.PollCounter > 20)
                {
                    System.Threading.Thread.Sleep(5);
                    AppState.PollCounter = 0;
                }
            }
        }

        /// <summary>
        /// This handler is static and touches only shared state. It does nothing while a job is
        /// active.
        /// </summary>
        public static void DisplayTimeEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            if (!AppState.bActiv)
            {
                RegistryConfig.bAutoUpit = true;
                MiscHelpers.RenameOneInwFilesByName();
            }
        }

        public void Dispose()
        {
            ni.Dispose();
        }

        private void ni_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The else branch runs when exchange mode is off, and also when the dialog flag is
                // already set. ShowDialog blocks until the dialog closes, and only then is the
                // flag cleared.
                if (ExchangeSettings.bFisklXch && !RegistryConfig.isXchangeLoaded)
                {
                    if (!RegistryConfig.isXchangeLoaded)
                    {
                        ni.BalloonTipText = "Molim vas pričekajte...";
                        ni.ShowBalloonTip(1500);
                        ni.Visible = true;

                        RegistryConfig.isXchangeLoaded = true;
                        XCHANGE_RACUNI frm = new XCHANGE_RACUNI();
                        frm.ShowDialog();
                        RegistryConfig.isXchangeLoaded = false;
                    }
                }
                else
                {
                    // The relative path is resolved against the current working directory, not the
                    // application folder.
                    if (System.IO.File.Exists("RStatus.exe"))
                    {
                        System.Diagnostics.Process.Start("RStatus.exe");
                    }
                }
            }
        }
    }
}
