/*
 * Helpers shared by the test classes: temp folders, generated workbooks, settings files, Python
 * stubs on free local ports and reflection access to private members. Parallel runs are turned off
 * because tests share the static Program.settFile, environment variables and child processes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using OfficeOpenXml;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RSO_GIS.Tests
{
    static class TestUtil
    {
        /// <summary>
        /// From a base directory such as tests/bin/Debug/net48/, four levels up is the folder
        /// holding tests, which gives its stubs folder. Data goes three levels up, to tests/data.
        /// </summary>
        public static readonly string Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs"));
        public static readonly string Data = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "data"));

        public static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "rso_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Excel-файл: строка заголовков, затем rows</summary>
        public static string Excel(string dir, string name, params string[][] rows)
        {
            // Set before every ExcelPackage created here.
            ExcelPackage.LicenseContext = LicenseContext.NonCommercial;
            string fName = Path.Combine(dir, name);
            using (var p = new ExcelPackage())
            {
                var ws = p.Workbook.Worksheets.Add("Лист1");
                ws.Cells[1, 1].Value = "Заголовок";
                // Data row i goes to Excel row i + 2, below the header in row 1, and value j goes
                // to column j + 1.
                for (int i = 0; i < rows.Length; i++)
                    for (int j = 0; j < rows[i].Length; j++)
                        ws.Cells[i + 2, j + 1].Value = rows[i][j];
                p.SaveAs(new FileInfo(fName));
            }
            return fName;
        }

        public static void UseSettings(string dir, string OGRN, string server = null)
        {
            Program.settFile = Path.Combine(dir, "settRSO.dat");
            new Settings() { OGRN = OGRN, server = server }.Save();
        }

        /// <summary>Стенд из stubs/ на свободном порту 127.0.0.1</summary>
        public static Process StartStub(string script, out int port, string args)
        {
            // Port 0 lets the system choose a free port; the listener is stopped at once so the
            // stub can bind it.
            var l = new TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            var p = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Stubs, script) + "\" " + port + " " + args) { UseShellExecute = false });
            // Up to 100 connection attempts at 100 ms, about 10 seconds, until the stub accepts.
            // Otherwise an exception names the script.
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    return p;
                }
                catch (SocketException) { }
            throw new Exception("Стенд не запустился: " + script);
        }

        public static object Call(object o, string method, params object[] args)
        {
            // Only non-public instance methods are found, and exceptions thrown inside them arrive
            // wrapped in TargetInvocationException.
            return o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        public static object Field(object o, string name, object value = null)
        {
            FieldInfo f = o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            // A null value means read only, so a field cannot be set to null this way.
            if (value != null)
                f.SetValue(o, value);
            return f.GetValue(o);
        }
    }
}
