/*
 * Runs the built program end to end as a child process. The constructor copies its output folder
 * into a fresh temp directory. Run starts the Python handler stub on a free port, writes a
 * settings file pointing at it, launches the program under mono and polls the work log until a
 * condition holds. Dispose kills both processes; Run calls it before the last log read, and xUnit
 * calls it again, when exited processes are skipped.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;

namespace RSO_GIS.Tests
{
    /// <summary>
    /// Запуск собранного RSO_GIS.exe отдельным процессом (mono, дисплей Xvfb теста) из копии папки программы;
    /// handler.ashx - стенд stubs/handler_server.py на 127.0.0.1
    /// </summary>
    public class ProgramRunTests : IDisposable
    {
        const string OGRN = "1027700000000";
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own directory, program copy
        /// and stats file.
        /// </summary>
        string dir = TestUtil.NewDir();
        string app;
        Process handler, prog;

        public ProgramRunTests()
        {
            // The configuration name comes from the test output path: for a base directory ending
            // in bin/Debug/net48/, the parent of the trimmed path is Debug, so the program is
            // copied from src/bin/Debug/net48.
            string bin = Path.Combine(TestUtil.Stubs, "..", "src", "bin", Path.GetFileName(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'))), "net48");
            app = Path.Combine(dir, "app");
            Directory.CreateDirectory(app);
            foreach (string f in Directory.GetFiles(bin))
                File.Copy(f, Path.Combine(app, Path.GetFileName(f)));
            // Subfolders are only recreated empty and logs is left out, so WorkLog sees only logs
            // written during this test.
            foreach (string d in Directory.GetDirectories(bin).Where(d => Path.GetFileName(d) != "logs"))
                Directory.CreateDirectory(Path.Combine(app, Path.GetFileName(d)));
        }

        public void Dispose()
        {
            foreach (Process p in new[] { prog, handler })
                if (p != null && !p.HasExited)
                {
                    p.Kill();
                    p.WaitForExit();
                }
        }

        /// <summary>Запуск программы; ждёт, пока until не выполнится по журналу работы, и завершает её</summary>
        string Run(string version, string update, Func<string, bool> until, string args, string ogrn = OGRN)
        {
            int port;
            // The stub gets the version, the quoted stats path and, only when update is given, the
            // quoted archive path.
            handler = TestUtil.StartStub("handler_server.py", out port, version + " \"" + Path.Combine(dir, "stat.txt") + "\"" + (update == null ? "" : " \"" + update + "\""));
            // The settings must be written before the start, since their path reaches the program
            // through -Sett.
            TestUtil.UseSettings(dir, ogrn, "http://127.0.0.1:" + port);
            prog = Process.Start(new ProcessStartInfo("mono", "RSO_GIS.exe -Sett=\"" + Program.settFile + "\" " + args) { WorkingDirectory = app, UseShellExecute = false });
            // At most 300 polls of 200 ms, about 60 seconds; the program is then killed whether or
            // not until matched, and the asserts decide the outcome.
            for (int i = 0; i < 300 && !until(WorkLog()); i++)
                Thread.Sleep(200);
            Dispose();
            return WorkLog();
        }

        string WorkLog()
        {
            string logs = Path.Combine(app, "logs");
            try
            {
                return Directory.Exists(logs) ? string.Concat(Directory.GetFiles(logs, "log_work.txt", SearchOption.AllDirectories).Select(File.ReadAllText)) : "";
            }
            catch (IOException)
            {
                // A log still being written may be locked; returning empty lets the polling loop
                // try again.
                return "";
            }
        }

        static string Version
        {
            // ToString(3) keeps major.minor.build, for example 1.2.3; the start tests give the
            // stub this version, while the update test passes 2.0.0 and expects an auto-update
            // line.
            get { return AssemblyName.GetAssemblyName(typeof(Program).Assembly.Location).Version.ToString(3); }
        }

        [Fact]
        public void Start_ShowsSettings_LicenceRefused()
        {
            // The OGRN is put in the file name because the file check requires it.
            string xls = TestUtil.Excel(dir, "dolgi_" + OGRN + ".xlsx", new[] { "2024-01-01", "", "a1", "ул. Ленина", "кв. 5", "Иванов", "Иван" });

            string log = Run(Version, null, l => l.Contains("Ограничения лицензии"), "\"-XlsFile=" + xls + "\"");
            Assert.Contains("ОГРН:" + OGRN, log);
            Assert.Contains("Ограничения лицензии: Лицензия для организации не найдена", log);
            Assert.DoesNotContain("Запуск работы", log);
        }

        [Fact]
        public void Start_XlsWithWrongDate_LoadCompletes()
        {
            string xls = TestUtil.Excel(dir, "dolgi.xlsx", new[] { "32.13.2024", "", "a1", "ул. Ленина", "кв. 5", "Иванов", "Иван" },
                new[] { "2024-01-01", "", "a2", "ул. Ленина", "кв. 6", "Петров", "Пётр" });

            // An empty OGRN is saved and the first row holds an impossible date; the run only has
            // to reach logging its launch parameters.
            string log = Run(Version, null, l => l.Contains("параметры запуска:"), "\"-XlsFile=" + xls + "\"", "");
            Assert.Contains("параметры запуска:", log);
        }

        [Fact]
        public void Start_LowerCaseOptions_Taken()
        {
            string log = Run(Version, null, l => l.Contains("параметры запуска:"), "-thread=2 -limit=3", "");
            Assert.Contains(", limit=3, th=2", log);
        }

        [Fact]
        public void Auto_ExchangeStartRefusedByLicence()
        {
            string log = Run(Version, null, l => l.Contains("Ограничения лицензии"), "-Auto");
            Assert.Contains("параметры запуска:", log);
            Assert.DoesNotContain("Запуск работы", log);
        }

        [Fact]
        public void Auto_UpdateUnpackedByUpdater()
        {
            string update = Path.Combine(dir, "update.zip");
            using (var zip = new ZipArchive(File.Create(update), ZipArchiveMode.Create))
            using (var w = new StreamWriter(zip.CreateEntry("readme_new.txt").Open()))
                w.Write("новая версия");
            string fNew = Path.Combine(app, "readme_new.txt");

            // A new readme_new.txt in the program folder together with a gone update/update.zip
            // marks the updater as finished.
            string log = Run("2.0.0", update, l => File.Exists(fNew) && !File.Exists(Path.Combine(app, "update", "update.zip")), "-Auto");
            Assert.Contains("Автообновление до версии:2.0.0", log);
            Assert.Equal("новая версия", File.ReadAllText(fNew));
            Assert.False(File.Exists(Path.Combine(app, "update", "update.zip")));
            Assert.DoesNotContain("Запуск работы", log);
        }
    }
}
