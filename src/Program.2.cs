using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Globalization;
using System.Threading;
using System.Net.Http;

namespace RSO_GIS
{
    static class Program
    {
        public static bool auto=false;
        public static bool debug = false;

        public static int limit = 0;
        public static int thread = 0;

        public static string settFile = null;

        public static readonly HttpClient client = new HttpClient();
    
        [STAThread]
        static void Main(string[] args)
        {
            CultureInfo ci = new CultureInfo("ru-RU", false);
            ci.NumberFormat.CurrencySymbol = " руб.";
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentCulture = ci;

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

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new RSOBusinessForm());
        }                

    }
}
