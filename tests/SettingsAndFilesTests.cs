/*
 * In-process tests of settings storage, the debt-file check, the request filter, summary logs,
 * opening the found list and row matching. Each instance gets a fresh temp directory, and tests
 * first point the static Program.settFile there. This only works because TestUtil's assembly
 * attribute turns off parallel test runs.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace RSO_GIS.Tests
{
    public class SettingsAndFilesTests
    {
        string dir = TestUtil.NewDir();

        [Fact]
        public void Settings_SaveLoad_EncodesPasswordAndPin_KeepsServer()
        {
            Program.settFile = Path.Combine(dir, "settRSO.dat");
            // After saving, the file must hold neither the plain password nor bare values, only
            // SHA:-prefixed entries. Load must still return the original password and PIN, so the
            // stored form has to be reversible.
            new Settings() { login = "user", passw = "пароль1", PIN = "12345", OGRN = "1027700000000", OnlyPositive = true, server = "http://127.0.0.1:1" }.Save();

            string text = File.ReadAllText(Program.settFile);
            Assert.DoesNotContain("пароль1", text);
            Assert.Contains("passw=SHA:", text);
            Assert.Contains("PIN=SHA:", text);
            Settings s = Settings.Load();
            Assert.Equal("пароль1", s.passw);
            Assert.Equal("12345", s.PIN);
            Assert.Equal("1027700000000", s.OGRN);
            Assert.True(s.OnlyPositive);
            Assert.Equal("http://127.0.0.1:1", s.server);
        }

        [Fact]
        public void CheckXLSFile_GoodFile()
        {
            TestUtil.UseSettings(dir, "1027700000000");
            // The tenth cell of the first row names r.pdf, which lies beside the workbook, so the
            // referenced-file check passes.
            File.WriteAllText(Path.Combine(dir, "r.pdf"), "%PDF");
            string xls = TestUtil.Excel(dir, "dolgi_1027700000000.xlsx",
                new[] { "2024-01-01", "", "a1", "ул. Ленина", "кв. 5", "Иванов", "Иван", "", "", "r.pdf" },
                new[] { "2024-01-01", "", "a2", "ул. Ленина", "кв. 5", "Петров", "Петр" });

            RetVal ret = CheckXLS.CheckXLSFile(xls);
            Assert.False(ret.HasError, ret.Message);
            Assert.StartsWith("Записей в файле: 2", ret.Message);

            // A settings path that does not exist must not make the check fail.
            Program.settFile = Path.Combine(dir, "none.dat");
            Assert.False(CheckXLS.CheckXLSFile(xls).HasError);
        }

        [Fact]
        public void CheckXLSFile_ReportsEachErrorKind()
        {
            TestUtil.UseSettings(dir, "1027700000000");
            // Data rows start at Excel row 2 after the header, so the five rows are reported as 2
            // to 6. Row 2 lacks the start date, row 3 lacks surname and name, row 5 repeats row 4,
            // and row 6 names a missing file.
            string xls = TestUtil.Excel(dir, "dolgi_1027700000000.xlsx",
                new[] { "", "", "a1", "ул. Ленина", "кв. 1", "Иванов", "Иван" },
                new[] { "2024-01-01", "", "a2", "ул. Ленина", "кв. 2", "", "" },
                new[] { "2024-01-01", "", "a3", "ул. Ленина", "кв. 3", "Петров", "Петр" },
                new[] { "2024-01-01", "", "a3", "ул. Ленина", "кв. 3", "Петров", "Петр" },
                new[] { "2024-01-01", "", "a4", "ул. Ленина", "кв. 4", "Сидоров", "Иван", "", "", "nofile.pdf" });

            RetVal ret = CheckXLS.CheckXLSFile(xls);
            Assert.True(ret.HasError);
            Assert.StartsWith("Записей в файле: 5\r\n", ret.Message);
            Assert.Contains("строке №2:\r\n Не заполнена дата в колонке 'Дата начала периода задолженности'", ret.Message);
            Assert.Contains("строке №3:\r\n Не заполнена колонка 'Фамилия'\r\nНе заполнена колонка 'Имя'", ret.Message);
            Assert.Contains("строке №5:\r\n Найден дубль (одинаковый адрес и даты) со строкой №4", ret.Message);
            Assert.Contains("строке №6:\r\n В колонке 'Судебное решение' указан несуществующий файл", ret.Message);

            // A file without the OGRN in its name is refused, and the message quotes the expected
            // OGRN.
            string other = TestUtil.Excel(dir, "dolgi.xlsx", new[] { "2024-01-01", "", "a1", "ул. Ленина", "кв. 1", "Иванов", "Иван" });
            ret = CheckXLS.CheckXLSFile(other);
            Assert.True(ret.HasError);
            Assert.Contains("должен содержаться ОГРН организации (1027700000000)", ret.Message);

            string empty = Path.Combine(dir, "empty_1027700000000.xlsx");
            // A workbook with one empty sheet has neither header nor rows and must give exactly
            // the no-rows message.
            using (var p = new OfficeOpenXml.ExcelPackage())
            {
                p.Workbook.Worksheets.Add("Лист1");
                p.SaveAs(new FileInfo(empty));
            }
            Assert.Equal("Ошибка проверки: в файле отсутствуют строки", CheckXLS.CheckXLSFile(empty).Message);
        }

        [Fact]
        public void RequestFilterFile_CountsRows_TakesOnlyNotSent()
        {
            // The empty array leaves Excel row 4 blank between g2 and g3. The count is still 3,
            // and only rows whose fifth column says the answer was not sent are taken.
            string xls = TestUtil.Excel(dir, "filter.xlsx",
                new[] { "g1", "", "", "", "Ответ не отправлен" },
                new[] { "g2", "", "", "", "Ответ отправлен" },
                new string[0],
                new[] { "g3", "", "", "", "Ответ не отправлен" });

            Assert.Equal("3", CheckXLS.GetCountExcelFile(xls).Val);
            var filter = CheckXLS.GetRequestFilter(xls);
            // Sorted before comparing, so the filter's own order is not relied on.
            Assert.Equal(new[] { "g1", "g3" }, filter.Val.OrderBy(g => g));
            // A missing file yields an error result rather than an exception.
            Assert.True(CheckXLS.GetRequestFilter(Path.Combine(dir, "none.xlsx")).HasError);
        }

        [Fact]
        public void LogClass_WritesSummaryFiles()
        {
            // Both lists are static and outlive a single test, so they are emptied first.
            LogClass.FindLstStr.Clear();
            LogClass.ManualLstStr.Clear();
            // Using the temp folder's name as strStart makes the manual file name unique,
            // res_Manual_<name>_full.txt.
            var logs = new LogClass() { strStart = Path.GetFileName(dir) };
            logs.AppendToFound("найден 1");
            logs.AppendToManual("частично 1");
            logs.AppendToWorkLog("работа");

            // The found file opens with a header line before the entries.
            Assert.Equal(new[] { "Найденные должники по запросу", "найден 1" }, File.ReadAllLines(logs.WriteTotalFound()));
            string manual = logs.WriteTotalManual();
            Assert.Equal("res_Manual_" + logs.strStart + "_full.txt", Path.GetFileName(manual));
            Assert.EndsWith("частично 1", File.ReadAllText(manual).Trim());
            Assert.EndsWith("работа", File.ReadAllText(logs.WriteTotalWorkLog()).Trim());
        }

        [Fact]
        public void FoundListButton_HandsFileToXdgOpen()
        {
            string record = Path.Combine(dir, "xdg-open.txt");
            // The data folder goes first on PATH so its xdg-open is found instead of the system
            // one. The test expects that file to be written to the path named by XDG_OPEN_RECORD.
            // Both variables stay set for the rest of the run.
            Environment.SetEnvironmentVariable("PATH", TestUtil.Data + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("XDG_OPEN_RECORD", record);
            LogClass.FindLstStr.Clear();
            var form = new RSOBusinessForm() { logs = new LogClass() { strStart = Path.GetFileName(dir) } };
            form.logs.AppendToFound("найден 1");

            TestUtil.Call(form, "btnFindOpen_Click", null, EventArgs.Empty);
            // The viewer runs as a separate process, so the record is polled for up to 5 seconds
            // (50 × 100 ms).
            for (int i = 0; i < 50 && !File.Exists(record); i++)
                System.Threading.Thread.Sleep(100);
            string fil = File.ReadAllText(record).Trim();
            Assert.Equal("res_found_full.txt", Path.GetFileName(fil));
            Assert.Contains("найден 1", File.ReadAllLines(fil));
        }

        [Fact]
        public void FindRow_And_FindNonClearRow_Rules()
        {
            TestUtil.UseSettings(dir, "");
            string xls = TestUtil.Excel(dir, "dolgi.xlsx",
                new[] { "2024-01-01", "", "A1-00", "ул. Ленина, д. 1", "кв. 5" },
                new[] { "2023-01-01", "2024-06-30", "A2-00", "ул. Мира, д. 2", "кв. 7" },
                new[] { "2024-01-01", "", "A3-00", "ул. Садовая, д. 3", "кв. 12а" });
            var form = new RSOBusinessForm();
            // One query date, later than row 2's end date, serves as both dates of every search.
            DateTime dt = new DateTime(2026, 12, 1);

            // Code A100 matches A1-00, and TransformKV must turn "квартира 5" into a form that
            // matches "кв. 5".
            Assert.Equal("A1-00", form.FindRow(xls, dt, dt, "A100", DolgInfoClass.TransformKV("квартира 5")).addrGUID);
            // Row 2 has already ended by the query date. The exact search therefore finds nothing,
            // while the loose search reports that the debt has ended.
            Assert.Null(form.FindRow(xls, dt, dt, "A200", "КВ 7"));
            Assert.Equal("судебная задолженность найдена, но успела закончиться на дату запроса", form.FindNonClearRow(xls, dt, dt, "A200", "", "КВ 7").search_msg);
            // "КВ 12" against "кв. 12а" counts only as a partial match.
            Assert.Contains("совпало частично", form.FindNonClearRow(xls, dt, dt, "A300", "", "КВ 12").search_msg);
            // Code FF00 fits no row, but the address text matches row 3, so the reason given is a
            // FIAS code mismatch; with an unknown address the result is null.
            Assert.Contains("не совпали коды ФИАСа", form.FindNonClearRow(xls, dt, dt, "FF00", "ул Садовая д 3", "КВ 1").search_msg);
            Assert.Null(form.FindNonClearRow(xls, dt, dt, "FF00", "ул. Пушкина, д. 5", "КВ 1"));
        }
    }
}
