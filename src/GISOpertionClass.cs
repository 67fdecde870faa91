/*
 * Fetches unanswered debt subrequests from GIS ZhKKh through stunnel, matches each against the
 * Excel debtor file and sends back the answers. DownLoadList drives one run. Export pages
 * subrequests into dict_req, and the optional filter and limit then narrow the set. Match runs in
 * parallel, looking up rows under the shared lock and queuing Answer XML, and the answers go out
 * in batches of 100. Every service exchange goes through Send, which signs via Call and then polls
 * getState. Upload stores attachments first. The counters processed and sent, and the field
 * downloadProgress, describe the run's progress.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Xades;

namespace RSO_GIS
{
    /// <summary>
    /// Обмен с ГИС ЖКХ (через stunnel): получение подзапросов о задолженности, поиск по Excel-файлу, отправка ответов
    /// </summary>
    public class GISOpertionClass
    {
        /// <summary>
        /// Namespace URIs declared on every envelope in Call, so the soapenv, base and drs prefixes
        /// used in the hand-built bodies resolve.
        /// </summary>
        const string nsSoap = "http://schemas.xmlsoap.org/soap/envelope/";
        const string nsBase = "http://dom.gosuslugi.ru/schema/integration/base/";
        const string nsDrs = "http://dom.gosuslugi.ru/schema/integration/drs/";
        /// <summary>
        /// Attachment descriptions matched by index to di.fName1..fName3 in Match, so the order
        /// must stay aligned with that array.
        /// </summary>
        static readonly string[] fileOpis = { "Судебное решение", "Акт сверки", "Дополнительный файл" };

        Settings sett;
        RSOBusinessForm form;
        XadesService xades = new XadesService();
        /// <summary>
        /// Guards the Excel lookups, row updates, the processed counter and the answers list, all
        /// shared by the parallel Match calls.
        /// </summary>
        readonly object locker = new object();
        /// <summary>
        /// Raised atomically on each Call and used as the four-digit prefix of debug file names, so
        /// request and response pairs sort in call order.
        /// </summary>
        int callNum = 0;
        int processed = 0;
        int sent = 0;
        /// <summary>
        /// Filled by Match during the parallel phase and read only after Parallel.ForEach returns.
        /// </summary>
        List<Answer> answers = new List<Answer>();

        /// <summary>
        /// Holds the loaded count during Export, then the three-line summary from Progress, e.g.
        /// "Загружено запросов: 103\r\nОбработано: 103 из 103\r\nОтправлено ответов: 102".
        /// </summary>
        public string downloadProgress = "";
        /// <summary>
        /// Keyed by subrequestGUID, so a subrequest returned twice is stored once, and the last
        /// copy wins.
        /// </summary>
        public Dictionary<string, XmlElement> dict_req = new Dictionary<string, XmlElement>();

        /// <summary>
        /// One prepared drs:action. Its TransportGUID pairs the service's importResult back to it,
        /// line is the log text, and row is the matched Excel row, or null for a no-debt answer.
        /// </summary>
        class Answer
        {
            public string transportGUID;
            public string line;
            public string xml;
            public DolgInfoClass row;
        }

        public GISOpertionClass(Settings sett, RSOBusinessForm form)
        {
            this.sett = sett;
            this.form = form;
        }

        /// <summary>
        /// Проверка настроек и соединения с ГИС ЖКХ
        /// </summary>
        public RetVal test()
        {
            // The settings are checked in order and only the first missing one is reported. The
            // connection is tried only when all three are set.
            RetVal ret = new RetVal();
            if (string.IsNullOrEmpty(sett.stunnel))
                ret.SetError("Не указан адрес stunnel");
            else if (string.IsNullOrEmpty(sett.ECP))
                ret.SetError("Не указан отпечаток сертификата ЭЦП");
            else if (string.IsNullOrEmpty(sett.GUID))
                ret.SetError("Не указан идентификатор организации (GUID)");
            else
            {
                try
                {
                    // .Result blocks, and a connection failure arrives wrapped in an
                    // AggregateException, hence GetBaseException below.
                    var resp = Program.client.SendAsync(NewRequest(HttpMethod.Get, sett.addr + "?wsdl")).Result;
                    if (resp.StatusCode != HttpStatusCode.OK)
                        ret.SetError("Сервис ГИС ЖКХ не отвечает: " + (int)resp.StatusCode + " " + resp.ReasonPhrase);
                }
                catch (Exception ex)
                {
                    ret.SetError("Нет соединения с ГИС ЖКХ через stunnel " + sett.stunnel + ": " + ex.GetBaseException().Message);
                }
            }
            return ret;
        }

        /// <summary>
        /// Загрузка подзапросов, поиск должников, отправка ответов
        /// </summary>
        public RetVal DownLoadList()
        {
            RetVal ret = new RetVal();
            try
            {
                form.logs.AppendToWorkLog("Загрузка подзапросов из ГИС ЖКХ");
                // Export fills dict_req completely before any filtering, so dict_req.Count always
                // reflects everything downloaded.
                Export();

                IEnumerable<XmlElement> lst = dict_req.Values;
                if (!string.IsNullOrEmpty(sett.RequestFilterFileName))
                {
                    var filter = CheckXLS.GetRequestFilter(sett.RequestFilterFileName);
                    // A filter file that cannot be read is only logged, and the run continues with
                    // all subrequests.
                    if (filter.HasError)
                        form.logs.AppendToWorkLog("Фильтр запросов не применяется: " + filter.Message);
                    else
                        lst = lst.Where(sd => filter.Val.Contains(Val(sd, "subrequestGUID")));
                }
                // The limit applies after the filter; a limit of 0 or less means no limit.
                if (Program.limit > 0)
                    lst = lst.Take(Program.limit);
                List<XmlElement> work = lst.ToList();

                // A zero or negative Program.thread becomes 1, because ParallelOptions rejects 0.
                Parallel.ForEach(work, new ParallelOptions() { MaxDegreeOfParallelism = Math.Max(Program.thread, 1) }, Match);
                Progress(work.Count);

                // Batches of 100: for example, 102 answers give two importResponses calls, with
                // 100 and 2 actions. With no answers, no import call is made.
                for (int i = 0; i < answers.Count; i += 100)
                {
                    var part = answers.Skip(i).Take(100).ToList();
                    XmlElement res = Send("urn:importResponses", "<drs:importResponsesRequest Id=\"signed-data-container\" base:version=\"14.0.0.0\">"
                        + string.Concat(part.Select(a => a.xml)) + "</drs:importResponsesRequest>");
                    foreach (XmlElement r in res.SelectNodes("*[local-name()='importResult']"))
                    {
                        // The service reports results by TransportGUID, so each result is matched
                        // back to its Answer in this batch.
                        Answer a = part.Find(x => x.transportGUID == Val(r, "TransportGUID"));
                        XmlNode err = r.SelectSingleNode("*[local-name()='Error']");
                        if (err == null)
                        {
                            // Only results without an Error count as sent, and only answers that
                            // carry a matched row mark that row as sent.
                            sent++;
                            if (a.row != null)
                                a.row.isSend = true;
                        }
                        else
                        {
                            // A refused answer is logged and the run continues with the remaining
                            // results.
                            string msg = "Ошибка отправки ответа: " + a.line + " " + Val(err, "ErrorCode") + " " + Val(err, "Description");
                            form.logs.AppendToWorkLog(msg);
                            form.logs.AppendToManual(msg);
                        }
                    }
                    Progress(work.Count);
                }
                form.logs.AppendToWorkLog(downloadProgress.Replace("\r\n", "; "));
            }
            catch (Exception ex)
            {
                // Any exception ends the whole run as an error, but batches already imported stay
                // sent.
                ret.SetError(ex.GetBaseException().Message);
            }
            return ret;
        }

        void Progress(int total)
        {
            downloadProgress = "Загружено запросов: " + dict_req.Count + "\r\nОбработано: " + processed + " из " + total + "\r\nОтправлено ответов: " + sent;
        }

        /// <summary>
        /// Подзапросы без ответа за последние 30 дней, постранично
        /// </summary>
        void Export()
        {
            // Starts with no page marker. Each request covers the last 30 days up to today and
            // only NotSent subrequests, so answered ones do not return on later runs. Val returns
            // "" when nextSubrequestGUID is absent, which ends the loop.
            string next = "";
            do
            {
                XmlElement res = Send("urn:exportDSRs", "<drs:exportDSRsRequest Id=\"signed-data-container\" base:version=\"14.0.0.0\"><drs:periodOfSendingRequest><base:startDate>"
                    + DateTime.Today.AddDays(-30).ToString("yyyy-MM-dd") + "</base:startDate><base:endDate>" + DateTime.Today.ToString("yyyy-MM-dd")
                    + "</base:endDate></drs:periodOfSendingRequest><drs:responseStatus>NotSent</drs:responseStatus>"
                    + (next == "" ? "" : "<drs:exportSubrequestGUID>" + next + "</drs:exportSubrequestGUID>") + "</drs:exportDSRsRequest>");
                foreach (XmlElement sd in res.SelectNodes("*[local-name()='subrequestData']"))
                {
                    string guid = Val(sd, "subrequestGUID");
                    dict_req[guid] = sd;
                    // Saves each raw subrequest as <subrequestGUID>.xml in the log folder.
                    if (Program.enableWriteOrigFiles)
                        File.WriteAllText(Path.Combine(form.logs.dirPath, guid + ".xml"), sd.OuterXml);
                }
                next = Val(res, "nextSubrequestGUID");
                downloadProgress = "Загружено запросов: " + dict_req.Count;
            } while (next != "");
        }

        /// <summary>
        /// Поиск строки Excel для подзапроса и подготовка ответа
        /// </summary>
        void Match(XmlElement sd)
        {
            // The locked block reads the subrequest, searches Excel and may return early. A
            // partial match goes to the manual list with no answer, as does a not-found one when
            // OnlyPositive is set. Uploads and XML building run outside the lock, so they proceed
            // in parallel.
            string guid, line;
            DolgInfoClass di;
            lock (locker) // строки Excel, XML и списки результатов общие для всех потоков
            {
                guid = Val(sd, "subrequestGUID");
                string num = Val(sd, "requestNumber");
                string address = Val(sd, "address");
                string kv = Val(sd, "addressDetails");
                string kvTr = DolgInfoClass.TransformKV(kv);
                // Parsing is culture-independent. A malformed sentDate throws out of
                // Parallel.ForEach and ends the run with an error.
                DateTime sentDate = DateTime.Parse(Val(sd, "sentDate"), CultureInfo.InvariantCulture, Settings.IsoDateTimeConvert.DateTimeStyles);
                string fias = DolgInfoClass.TransformGUID(Val(sd, "fiasHouseGUID"));
                line = "Запрос №" + num + " " + guid + " " + address + " " + kv;
                processed++;

                // sentDate is passed as both ends of the range, so the row's period must cover the
                // request date. The house GUID and apartment are normalised before the search.
                di = form.FindRow(sett.XLSFileName, sentDate, sentDate, fias, kvTr);
                if (di != null)
                {
                    di.isFound = true;
                    di.requestGUID = guid;
                    di.requestNum = num;
                    di.search_msg = "Найдено полное совпадение";
                    line += " => " + di.GetOpis();
                    Outcome(form.logs.AppendToFound, line);
                }
                else
                {
                    // This looser search also uses the address text, and its search_msg explains
                    // the mismatch in the manual log.
                    DolgInfoClass part = form.FindNonClearRow(sett.XLSFileName, sentDate, sentDate, fias, address, kvTr);
                    if (part != null)
                    {
                        Outcome(form.logs.AppendToManual, line + " => " + part.GetOpis() + " " + part.search_msg);
                        return;
                    }
                    Outcome(form.logs.AppendToNOTFound, line);
                    if (sett.OnlyPositive)
                        return;
                }
            }

            string debt = "";
            if (di != null)
            {
                string files = "";
                // Blank file names are skipped. Names are resolved relative to the Excel file's
                // folder, and a failed upload throws and ends the run.
                string[] fNames = { di.fName1, di.fName2, di.fName3 };
                for (int i = 0; i < fNames.Length; i++)
                    if (!string.IsNullOrWhiteSpace(fNames[i]))
                        files += Upload(Path.Combine(Path.GetDirectoryName(sett.XLSFileName), fNames[i]), fileOpis[i]);
                // Tag drops empty values, so a missing middle name or SNILS is simply omitted, and
                // drs:document appears only when at least one file was uploaded.
                debt = "<drs:debtInfo><drs:person>" + Tag("drs:firstName", di.imja) + Tag("drs:lastName", di.famil) + Tag("drs:middleName", di.otch)
                    + Tag("drs:snils", di.SNILS) + "</drs:person>" + (files == "" ? "" : "<drs:document>" + files + "</drs:document>") + "</drs:debtInfo>"
                    + Tag("drs:additionalInfo", di.dopInfo);
            }
            Answer a = new Answer() { transportGUID = Guid.NewGuid().ToString(), line = line, row = di };
            // Not-found rows still get an answer here, with hasDebt false and no debtInfo.
            a.xml = "<drs:action><base:TransportGUID>" + a.transportGUID + "</base:TransportGUID><drs:subrequestGUID>" + guid
                + "</drs:subrequestGUID><drs:actionType>Send</drs:actionType><drs:responseData><drs:hasDebt>" + (di != null ? "true" : "false")
                + "</drs:hasDebt>" + debt + Tag("drs:executorGUID", sett.userGUID) + "</drs:responseData></drs:action>";
            // List<T> is not thread-safe, so additions from parallel Match calls are serialised.
            lock (locker)
                answers.Add(a);
        }

        void Outcome(Action<string> append, string line)
        {
            // Writes to the chosen list, and to the work log as well when Program.logging is set.
            append(line);
            if (Program.logging)
                form.logs.AppendToWorkLog(line);
        }

        static string Tag(string name, string val)
        {
            // Null or empty gives "", so the element is left out. Otherwise &, <, >, quotes and
            // apostrophes are escaped before the value goes into the raw XML.
            return string.IsNullOrEmpty(val) ? "" : "<" + name + ">" + SecurityElement.Escape(val) + "</" + name + ">";
        }

        static string Val(XmlNode node, string name)
        {
            // Finds the first descendant at any depth whose local name is exactly name, ignoring
            // namespaces, so "address" does not match addressDetails. The result is trimmed, and
            // "" is returned when nothing matches.
            XmlNode n = node.SelectSingleNode(".//*[local-name()='" + name + "']");
            return n == null ? "" : n.InnerText.Trim();
        }

        /// <summary>
        /// Загрузка файла в файловое хранилище ГИС ЖКХ, результат - вложение для ответа
        /// </summary>
        string Upload(string fileName, string opis)
        {
            // Reads the whole file, so a missing file throws here. The same bytes are hashed for
            // AttachmentHASH below.
            byte[] data = File.ReadAllBytes(fileName);
            var req = NewRequest(HttpMethod.Put, sett.stunnel.TrimEnd('/') + "/ext-bus-file-store-service/rest/debtreq");
            req.Headers.Add("X-Upload-Filename", Uri.EscapeDataString(Path.GetFileName(fileName)));
            req.Headers.Add("X-Upload-Dataprovider-Id", sett.GUID);
            req.Content = new ByteArrayContent(data);
            var resp = Program.client.SendAsync(req).Result;
            IEnumerable<string> id;
            // A non-success status, or a response without X-Upload-UploadID, throws with the
            // status code and the response body.
            if (!resp.IsSuccessStatusCode || !resp.Headers.TryGetValues("X-Upload-UploadID", out id))
                throw new Exception("Ошибка загрузки файла " + fileName + ": " + (int)resp.StatusCode + " " + resp.Content.ReadAsStringAsync().Result);
            return "<drs:attachment>" + Tag("base:Name", Path.GetFileName(fileName)) + Tag("base:Description", opis) + "<base:Attachment><base:AttachmentGUID>"
                + id.First() + "</base:AttachmentGUID></base:Attachment><base:AttachmentHASH>" + xades.GetHash(data) + "</base:AttachmentHASH></drs:attachment>";
        }

        /// <summary>
        /// Подписанный асинхронный запрос и ожидание его результата
        /// </summary>
        XmlElement Send(string action, string body)
        {
            // The signed call returns only an acknowledgement with a MessageGUID. The result is
            // then fetched with unsigned getState calls once a second for as long as RequestState
            // is not 3.
            string msgGUID = Val(Call(action, body, true), "MessageGUID");
            while (true)
            {
                Thread.Sleep(1000);
                XmlElement st = Call("urn:getState", "<base:getStateRequest><base:MessageGUID>" + msgGUID + "</base:MessageGUID></base:getStateRequest>", false);
                if (Val(st, "RequestState") != "3")
                    continue;
                // A finished request may still carry an ErrorMessage, which becomes an exception.
                // Otherwise the getState result holds the subrequestData or importResult children.
                XmlNode err = st.SelectSingleNode("*[local-name()='ErrorMessage']");
                if (err != null)
                    throw new Exception("ГИС ЖКХ вернула ошибку: " + Val(err, "ErrorCode") + " " + Val(err, "Description"));
                return st;
            }
        }

        XmlElement Call(string action, string body, bool sign)
        {
            // Each call gets a new MessageGUID and the local time with offset. The body is
            // inserted unescaped, so callers must escape values, as Tag does.
            string xml = "<soapenv:Envelope xmlns:soapenv=\"" + nsSoap + "\" xmlns:base=\"" + nsBase + "\" xmlns:drs=\"" + nsDrs + "\"><soapenv:Header><base:RequestHeader><base:Date>"
                + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture) + "</base:Date><base:MessageGUID>" + Guid.NewGuid()
                + "</base:MessageGUID><base:orgPPAGUID>" + sett.GUID + "</base:orgPPAGUID></base:RequestHeader></soapenv:Header><soapenv:Body>" + body + "</soapenv:Body></soapenv:Envelope>";
            if (sign)
            {
                try
                {
                    // Signs the element whose Id is signed-data-container, using the certificate
                    // thumbprint sett.ECP and sett.PIN.
                    xml = xades.Sign(xml, "signed-data-container", sett.ECP, sett.PIN);
                }
                catch (Exception ex)
                {
                    throw new Exception("Ошибка подписи: " + ex.Message);
                }
            }
            // For example, the 7th call with "urn:exportDSRs" gives "0007_exportDSRs";
            // Substring(4) drops "urn:".
            string name = Interlocked.Increment(ref callNum).ToString().PadLeft(4, '0') + "_" + action.Substring(4);
            WriteDebug(name + "_req.xml", xml);
            var req = NewRequest(HttpMethod.Post, sett.addr);
            req.Headers.Add("SOAPAction", action);
            req.Content = new StringContent(xml, Encoding.UTF8, "text/xml");
            var resp = Program.client.SendAsync(req).Result;
            // The body is read whatever the status code, since SOAP faults arrive with an error
            // status and carry the message.
            string answer = resp.Content.ReadAsStringAsync().Result;
            WriteDebug(name + "_resp.xml", answer);

            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(answer);
            }
            catch
            {
                throw new Exception("Ошибка ответа ГИС ЖКХ: " + (int)resp.StatusCode + " " + answer);
            }
            // A Fault anywhere in the response becomes an exception carrying its faultstring.
            XmlNode fault = doc.SelectSingleNode("//*[local-name()='Fault']");
            if (fault != null)
                throw new Exception("ГИС ЖКХ вернула ошибку: " + Val(fault, "faultstring"));
            // Returns the first child element of Body, the actual response element that Send and
            // Val search below.
            return (XmlElement)doc.SelectSingleNode("//*[local-name()='Body']/*");
        }

        void WriteDebug(string name, string text)
        {
            if (Program.debug)
                File.WriteAllText(Path.Combine(form.logs.dirPath, name), text);
        }

        HttpRequestMessage NewRequest(HttpMethod method, string url)
        {
            var req = new HttpRequestMessage(method, url);
            // Basic authorization is added only when a login is set, as Base64 of UTF-8
            // "login:password".
            if (!string.IsNullOrEmpty(sett.login))
                req.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(sett.login + ":" + sett.passw)));
            return req;
        }
    }
}
