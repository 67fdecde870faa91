/*
 * Starts the application. It fixes a Russian culture on the main thread, sets the environment
 * variable the spreadsheet library reads for its license context, and forces ISO date conversion
 * in Settings to universal time. It then parses command-line switches into the public static
 * fields below, which the form reads as global options. Two syntaxes are accepted:
 * case-insensitive dash switches taken from Environment.GetCommandLineArgs, and short
 * case-sensitive forms taken from args. The main form runs only in auto mode or when neither
 * sibling executable exists in the working directory; otherwise Main returns without showing a
 * window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;
using System.Net.Http;

namespace RSO_GIS
{
    static class Program
    {
        /// <summary>
        /// Zero means no limit is shown; a non-zero value is appended to the form title and logged
        /// at the start of each run.
        /// </summary>
        public static int limit = 0;
        public static bool logging = false;
        public static bool debug = false;
        /// <summary>
        /// Appended to the form title only when greater than zero.
        /// </summary>
        public static int thread = 0;
        /// <summary>
        /// Set by -Auto or auto. The form then starts the exchange by itself at load and exits when
        /// the worker finishes.
        /// </summary>
        public static bool auto = false;
        public static bool nocheck = false;
        public static string ecp = "";
        /// <summary>
        /// Null unless -Sett= or sett= is given; when set, the value is appended to the form title.
        /// </summary>
        public static string settFile = null;
        /// <summary>
        /// Set only when -XlsFile= names an existing file. The form copies it over the saved
        /// settings value at load.
        /// </summary>
        public static string XLSFileName = null;

        public static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Passing false ignores the user's regional overrides, so number and date formats are
            // the plain ru-RU ones, except for the replaced currency symbol.
            CultureInfo ci = new CultureInfo("ru-RU", false);
            ci.NumberFormat.CurrencySymbol = " руб.";
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;

            // Must run before any ExcelPackage is created, because the library reads this variable
            // when it first needs a license context.
            Environment.SetEnvironmentVariable("EPPlusLicenseContext", "NonCommercial");
            // Runs before the form calls Settings.Load, so any dates that are read through this
            // converter are already adjusted to UTC.
            if (Settings.IsoDateTimeConvert.DateTimeStyles != System.Globalization.DateTimeStyles.AdjustToUniversal)

                Settings.IsoDateTimeConvert.DateTimeStyles = System.Globalization.DateTimeStyles.AdjustToUniversal;
            try
            {
                // The first element is the executable path; it never matches a switch, so it needs
                // no skipping. Substring(9) drops the prefix, for example "-XlsFile=C:\d.xlsx"
                // gives "C:\d.xlsx".
                foreach (string a in Environment.GetCommandLineArgs())
                {
                    if (a.StartsWith("-XlsFile=", StringComparison.OrdinalIgnoreCase))
                    {
                        var val = a.Substring(9);
                        if (File.Exists(val))
                        {
                            XLSFileName = val;
                        }
                        else
                        {
                            // A missing file stops startup here, before any form is created.
                            MessageBox.Show("Файл не найден:" + val, "Ошибка файла", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            Application.Exit();
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            { }
            try
            {
                foreach (string a in Environment.GetCommandLineArgs())
                {
                    // A non-numeric value makes int.Parse throw. The outer catch then logs the
                    // error to error.txt and no form is shown.
                    if (a.StartsWith("-Thread=", StringComparison.OrdinalIgnoreCase))
                        thread = int.Parse(a.Substring(8));
                    if (a.StartsWith("-Limit=", StringComparison.OrdinalIgnoreCase))
                        limit = int.Parse(a.Substring(7));
                    // StartsWith also accepts longer words, such as "-Logging".
                    if (a.StartsWith("-Log", StringComparison.OrdinalIgnoreCase))
                        logging = true;
                    if (a.StartsWith("-Debug", StringComparison.OrdinalIgnoreCase))
                        debug = true;
                    if (a.StartsWith("-NoCheck", StringComparison.OrdinalIgnoreCase))
                        nocheck = true;
                    // Auto mode also forces logging and debug on, whatever order the switches come
                    // in.
                    if (a.StartsWith("-Auto", StringComparison.OrdinalIgnoreCase))
                    {
                        auto = true;
                        logging = true;
                        debug = true;
                    }
                    if (a.StartsWith("-Sett=", StringComparison.OrdinalIgnoreCase))
                        settFile = a.Substring(6);
                    if (a.StartsWith("-NoWorkFile", StringComparison.OrdinalIgnoreCase))
                        enableWriteOrigFiles = false;
                }
                // These short forms are applied after the dash forms, so they win when both are
                // given, for example "-Thread=2 th=4" leaves thread at 4.
                if (args.Length != 0)
                {
                    foreach (var cmd in args)
                    {
                        if (cmd.StartsWith("th="))
                        {
                            thread = Int32.Parse(cmd.Substring(3));
                        }
                        if (cmd.StartsWith("limit="))
                        {
                            limit = Int32.Parse(cmd.Substring(6));
                        }
                        if (cmd.StartsWith("debug"))
                        {
                            debug = true;
                        }
                        if (cmd.StartsWith("auto"))
                        {
                            auto = true;
                        }
                        if (cmd.StartsWith("sett="))
                        {
                            settFile = cmd.Substring(5);
                        }
                    }
                }
                // Auto mode shows the form without the check for the sibling executables.
                if (auto)
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new RSOBusinessForm());
                    return;
                }
                // The relative names resolve against the current working directory, not the
                // executable's folder.
                if (!File.Exists("OIV_GIS.exe") && !File.Exists("OIVSR_GIS.exe"))
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new RSOBusinessForm());
                }
            }
            catch (Exception ex)
            {
                // Any exception during parsing or while the form runs ends up here and is written
                // to error.txt.
                IUseLogging logger = new LogCs();
                logger.AppendToCSLog("Ошибка при инициализации: " + ex.Message, "error.txt");
            }
        }
        /// <summary>
        /// Stays true unless -NoWorkFile is passed.
        /// </summary>
        public static bool enableWriteOrigFiles = true; // записывать все попадающие в обработку файлы
    }
}
