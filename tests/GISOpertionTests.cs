/*
 * Runs GISOpertionClass end to end against the local test server gis_server.py, started per test
 * from a gis.json subrequest list. Each test checks the answers and uploads the server records in
 * state.json, the static LogClass lists and the progress text. Every test gets its own folder
 * holding a two-row Excel debtor file and a PDF attachment. Dispose resets the static Program
 * settings the tests change and stops the server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RSO_GIS.Tests
{
    /// <summary>
    /// Обмен с ГИС ЖКХ через классы программы против стенда stubs/gis_server.py
    /// </summary>
    public class GISOpertionTests : IDisposable
    {
        const string Org = "5e3c1a2b-7d4f-4c6e-9a8b-0c1d2e3f4a5b";
        /// <summary>
        /// Subrequest GUIDs named after the outcome each is expected to get.
        /// </summary>
        const string Found = "b0000000-0000-4000-8000-000000000001";
        const string Partial = "b0000000-0000-4000-8000-000000000002";
        const string NotFound = "b0000000-0000-4000-8000-000000000003";
        string dir = TestUtil.NewDir();
        Settings sett;
        Process gis;
        RSOBusinessForm form;

        public GISOpertionTests()
        {
            File.WriteAllText(Path.Combine(dir, "reshenie.pdf"), "%PDF-1.4 решение суда");
            // The first row matches Found and carries a file and extra info. The second row's
            // period ends before the request date, so Partial gets only a partial match.
            string xls = TestUtil.Excel(dir, "dolgi.xlsx",
                new[] { "2024-01-01", "", "a0000000-0000-4000-8000-00000000000a", "ул. Ленина, д. 1", "кв. 5", "Иванов", "Иван", "Иванович", "112-233-445 95", "reshenie.pdf", "", "", "Решение № 2-15" },
                new[] { "2023-01-01", "2024-12-31", "a0000000-0000-4000-8000-00000000000b", "ул. Мира, д. 2", "кв. 7", "Петров", "Петр" });
            sett = new Settings() { ECP = "3A5F9C0E", GUID = Org, userGUID = "7a1e2d3c-0000-4000-8000-000000000001", XLSFileName = xls };
            // These lists are static and would otherwise carry entries over from earlier tests.
            LogClass.FindLstStr.Clear();
            LogClass.NotFoundLstStr.Clear();
            LogClass.ManualLstStr.Clear();
        }

        public void Dispose()
        {
            Program.limit = 0;
            Program.debug = false;
            if (gis != null)
                gis.Kill();
        }

        static object Sub(string guid, string fias, string kv)
        {
            // Last six characters of the GUID form the request number. sentDate is two days back,
            // inside Export's 30-day window, and a house GUID starting with 'f' gets an address
            // absent from the Excel file.
            return new { subrequestGUID = guid, requestGUID = Guid.NewGuid(), requestNumber = "N-" + guid.Substring(30), sentDate = DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd"),
                fiasHouseGUID = fias, address = fias[0] == 'f' ? "ул. Пушкина, д. 5" : "ул. Мира, д. 2", addressDetails = kv, responseStatus = "NotSent" };
        }

        /// <summary>Найденный, частичный (задолженность закончилась) и ненайденный подзапросы, и ещё extra ненайденных</summary>
        void StartGis(int extra = 0)
        {
            // Found uses an upper-case house GUID and "квартира 5", so the match relies on Match's
            // normalisation of both.
            var subs = new List<object> { Sub(Found, "A0000000-0000-4000-8000-00000000000A", "квартира 5"),
                Sub(Partial, "a0000000-0000-4000-8000-00000000000b", "кв. 7"), Sub(NotFound, "f0000000-0000-4000-8000-000000000000", "кв. 5") };
            for (int i = 0; i < extra; i++)
                subs.Add(Sub(Guid.NewGuid().ToString(), "f0000000-0000-4000-8000-000000000000", "кв. 1"));
            File.WriteAllText(Path.Combine(dir, "gis.json"), JsonConvert.SerializeObject(new { orgPPAGUID = Org, subrequests = subs }));
            int port;
            gis = TestUtil.StartStub("gis_server.py", out port, "\"" + Path.Combine(dir, "gis.json") + "\" \"" + Path.Combine(dir, "state.json") + "\"");
            sett.stunnel = "http://127.0.0.1:" + port + "/";
        }

        JToken Answers
        {
            // Stored answers, keyed by subrequest GUID.
            get { return JObject.Parse(File.ReadAllText(Path.Combine(dir, "state.json")))["answers"]; }
        }

        GISOpertionClass Run(out RetVal ret)
        {
            // A new form per run gives each run its own log folder. test() must pass before the
            // exchange starts.
            form = new RSOBusinessForm() { logs = new LogClass() { strStart = Path.GetFileName(dir) } };
            var op = new GISOpertionClass(sett, form);
            RetVal t = op.test();
            Assert.False(t.HasError, t.Message);
            ret = op.DownLoadList();
            return op;
        }

        [Fact]
        public void Exchange_AnswersFoundAndNotFound_LeavesPartial_SecondRunSkipsAnswered()
        {
            // 100 extra not-found subrequests make 103 in all. Partial gets no answer, so 102
            // answers go out in two import batches.
            StartGis(100);
            Program.debug = true;
            RetVal ret;
            var op = Run(out ret);

            Assert.False(ret.HasError, ret.Message);
            Assert.Equal(103, op.dict_req.Count);
            Assert.Equal(102, Answers.Count());
            JToken found = Answers[Found];
            Assert.True((bool)found["hasDebt"]);
            // The SNILS is expected with its separators removed.
            Assert.Equal(new JObject { ["firstName"] = "Иван", ["lastName"] = "Иванов", ["middleName"] = "Иванович", ["snils"] = "11223344595" }, found["person"]);
            Assert.Equal("Решение № 2-15", (string)found["additionalInfo"]);
            // The answer's single attachment GUID must match an upload the server recorded under
            // the file's name.
            JToken upload = JObject.Parse(File.ReadAllText(Path.Combine(dir, "state.json")))["uploads"][(string)found["attachments"].Single()];
            Assert.Equal("reshenie.pdf", (string)upload["name"]);
            Assert.False((bool)Answers[NotFound]["hasDebt"]);
            Assert.Null(Answers[Partial]);

            DolgInfoClass row = form._lst[0];
            Assert.True(row.isFound == true && row.isSend);
            Assert.Equal(Found, row.requestGUID);
            Assert.Contains(Found, LogClass.FindLstStr.Single());
            Assert.Equal(101, LogClass.NotFoundLstStr.Count);
            Assert.Contains("успела закончиться", LogClass.ManualLstStr.Single());
            Assert.Equal("Загружено запросов: 103\r\nОбработано: 103 из 103\r\nОтправлено ответов: 102", op.downloadProgress);
            Assert.True(File.Exists(Path.Combine(form.logs.dirPath, Partial + ".xml")));
            // Program.debug writes the request files, and the import request must carry an XML
            // signature.
            Assert.Contains("<ds:Signature", File.ReadAllText(Directory.GetFiles(form.logs.dirPath, "*_importResponses_req.xml")[0]));

            // The server now lists only the unanswered Partial as NotSent.
            op = Run(out ret);
            Assert.False(ret.HasError, ret.Message);
            Assert.Equal(new[] { Partial }, op.dict_req.Keys);
        }

        [Fact]
        public void OnlyPositive_DoesNotAnswerNotFound()
        {
            StartGis();
            sett.OnlyPositive = true;
            RetVal ret;
            Run(out ret);
            // Only the full match is answered, while the not-found subrequest is still logged.
            Assert.Equal(new[] { Found }, Answers.Select(a => ((JProperty)a).Name));
            Assert.Single(LogClass.NotFoundLstStr);
        }

        [Fact]
        public void RequestFilterAndLimit_ChooseSubrequests()
        {
            StartGis();
            // The filter file marks Found as answered and the other two as not; with limit 1 only
            // Partial is processed.
            sett.RequestFilterFileName = TestUtil.Excel(dir, "filter.xlsx",
                new[] { Found, "", "", "", "Ответ отправлен" }, new[] { Partial, "", "", "", "Ответ не отправлен" }, new[] { NotFound, "", "", "", "Ответ не отправлен" });
            Program.limit = 1;
            RetVal ret;
            var op = Run(out ret);
            Assert.Equal(3, op.dict_req.Count);
            // Partial produces no answer, so no import call is made and the server never writes
            // state.json.
            Assert.False(File.Exists(Path.Combine(dir, "state.json")));
            Assert.Contains(Partial, LogClass.ManualLstStr.Single());
            Assert.Empty(LogClass.NotFoundLstStr);
        }

        [Fact]
        public void AnswersRefusedByGis_GoToWorkLogAndPartialList()
        {
            StartGis();
            // два обмена сразу: ответы второго ГИС ЖКХ отвергает как уже отправленные
            var forms = new[] { "1", "2" }.Select(i => new RSOBusinessForm() { logs = new LogClass() { strStart = Path.GetFileName(dir) + i } }).ToArray();
            var runs = forms.Select(f => Task.Run(() => new GISOpertionClass(sett, f).DownLoadList())).ToArray();
            Task.WaitAll(runs);
            Assert.All(runs, r => Assert.False(r.Result.HasError, r.Result.Message));
            Assert.Equal(2, Answers.Count());
            // The server keeps one answer each for Found and NotFound, and refuses both answers
            // from the slower run. Only that run's work log carries the error code.
            Assert.Equal(2, LogClass.ManualLstStr.Count(m => m.StartsWith("Ошибка отправки ответа: ") && m.EndsWith("ответ на него уже отправлен")));
            Assert.Single(forms, f => File.ReadAllText(f.logs.fName_work).Contains("SRV006000"));
        }

        [Fact]
        public void GisFault_IsRunError()
        {
            StartGis();
            // An unregistered organisation GUID makes the first signed call fail. test() still
            // passes, since it only fetches the WSDL.
            sett.GUID = "00000000-0000-4000-8000-000000000000";
            RetVal ret;
            Run(out ret);
            Assert.True(ret.HasError);
            Assert.Equal("ГИС ЖКХ вернула ошибку: Организация с указанным orgPPAGUID не зарегистрирована", ret.Message);
        }

        [Fact]
        public void Test_ChecksThumbprintAndConnection()
        {
            // A local port the test expects to be closed, so the connection check fails.
            sett.stunnel = "http://127.0.0.1:9/";
            var op = new GISOpertionClass(sett, new RSOBusinessForm());
            Assert.StartsWith("Нет соединения с ГИС ЖКХ", op.test().Message);
            // The thumbprint check comes before any connection attempt.
            sett.ECP = "";
            Assert.Equal("Не указан отпечаток сертификата ЭЦП", op.test().Message);
        }

        [Fact]
        public void SendStat_SendsCountsToHandler()
        {
            int port;
            string statFile = Path.Combine(dir, "stat.txt");
            Process handler = TestUtil.StartStub("handler_server.py", out port, "1.0.0 \"" + statFile + "\"");
            try
            {
                form = new RSOBusinessForm() { logs = new LogClass() { strStart = Path.GetFileName(dir) } };
                // Private fields are set by reflection. The fresh GISOpertionClass has loaded
                // nothing, and the test expects GISRecTotal to be "0".
                TestUtil.Field(form, "sett", new Settings() { OGRN = "1027700000000" });
                TestUtil.Field(form, "serverName", "http://127.0.0.1:" + port);
                TestUtil.Field(form, "op", new GISOpertionClass(sett, form));
                TestUtil.Field(form, "totalXLSRec", "Записей в файле:  2 : проверено");
                LogClass.FindLstStr.Add("найден");
                TestUtil.Call(form, "SendStat");
            }
            finally
            {
                handler.Kill();
            }
            JObject stat = JObject.Parse(File.ReadAllText(statFile));
            Assert.Equal("1027700000000", (string)stat["OGRN"]);
            Assert.Equal("0", (string)stat["GISRecTotal"]);
            Assert.Equal("1", (string)stat["RecFind"]);
            Assert.Equal("Записей в файле:  2 : проверено", (string)stat["XLSRec"]);
        }
    }
}
