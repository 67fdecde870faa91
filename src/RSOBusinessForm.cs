/*
 * Main window of the exchange. At load it starts a work log, shows the version, allows one running
 * instance through a named mutex, and copies Settings into the fields. It then checks the debt
 * spreadsheet and the optional request filter, checks the license and updates against a handler
 * service, and caches the spreadsheet rows. The start button saves the fields, rechecks the
 * license and runs GISOpertionClass on a BackgroundWorker: test, then DownLoadList, then
 * statistics. The worker reports through the state and ErrorMsg fields, which a one-second timer
 * polls together with op and the static LogClass lists to refresh the labels. FindRow and
 * FindNonClearRow match requests against the cached rows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using OfficeOpenXml;
using System.Text;

namespace RSO_GIS
{
    public partial class RSOBusinessForm : Form
    {
        /// <summary>
        /// Filled by Settings.Load in BusinessForm_Load. CheckUpdates, CheckLicense and SaveSett
        /// all read it, so it must be loaded before they run.
        /// </summary>
        private Settings sett;

        #region Проверка одного экземпляра запущенного приложения
        /// <summary>
        /// Kept in a static field so the handle stays alive until BusinessForm_FormClosed releases
        /// it.
        /// </summary>
        private static System.Threading.Mutex InstanceCheckMutex;
        /// <summary>
        /// Returns false when another process already created a mutex with this name. The new
        /// handle is stored either way.
        /// </summary>
        private static bool InstanceCheck()
        {
            bool createdNew;
            InstanceCheckMutex = new System.Threading.Mutex(true, "RSO_GIS", out createdNew);
            return createdNew;
        }
        #endregion

        /// <summary>
        /// Default service base. All three names are replaced by sett.server when it is set, and
        /// CheckLicense may switch serverName to the second or third name.
        /// </summary>
        string serverName = "http://service-host.example/service";
        string serverName2 = "http://203.0.113.10/service";
        string serverName3 = "http://203.0.113.11/service";

        /// <summary>
        /// Конструктор
        /// </summary>
        public RSOBusinessForm()
        {
            this.InitializeComponent();
            // Sets a process-wide validation callback for every later HTTPS request.
            InitiateSSLTrust();
        }


        /// <summary>
        /// Holds the message from the successful spreadsheet check; it is sent as XLSRec with the
        /// statistics. It stays empty when the check failed or no file is set.
        /// </summary>
        private string totalXLSRec = "";
        /// <summary>
        /// Загрузка формы, начало работы приложения
        /// </summary>
        private void BusinessForm_Load(object sender, EventArgs e)
        {
            logs = new LogClass();
            // Builds a sortable stamp with ':' replaced by '-' so it can serve as a folder name; a
            // ru-RU long time such as 9:05:07 becomes 9-05-07.
            logs.strStart = DateTime.Now.Year.ToString()
                + "." + DateTime.Now.Month.ToString().PadLeft(2, '0')
                + "." + DateTime.Now.Day.ToString().PadLeft(2, '0')
                + " " + DateTime.Now.ToLongTimeString().Replace(":", "-");
            logs.AppendToWorkLog("Инициализация...");

            string ver = System.Windows.Forms.Application.ProductVersion;
            string[] v = ver.Split('.');
            ver = v[0] + "." + v[1];
            lbVers.Text = "Версия: " + ver;
            if (v[2] != "0")
                lbVers.Text += "." + v[2];

            logs.AppendToWorkLog(lbVers.Text);

            // The check runs after the log starts, so a refused second start is still logged
            // before the method returns.
            if (!InstanceCheck())
            {
                MessageBox.Show("Одновременно можно запустить не более 1 копии программы");
                Application.Exit();
                return;
            }

            sett = Settings.Load();
            if (!string.IsNullOrEmpty(sett.server))
                serverName = serverName2 = serverName3 = sett.server;
            // The command-line file overrides the saved file for this session.
            if (Program.XLSFileName != null)
                sett.XLSFileName = Program.XLSFileName;
            tbOGRN.Text = sett.OGRN;
            tbTunnel.Text = sett.stunnel;
            chbPositiveOnly.Checked = sett.OnlyPositive;
            tbGUID.Text = sett.GUID;
            tbUserGUID.Text = sett.userGUID;
            tbECP.Text = sett.ECP;
            tbRequestFile.Text = sett.RequestFilterFileName;
            tbPIN.Text = sett.PIN;
            logs.AppendToWorkLog("ОГРН:" + sett.OGRN);

            // SetXLS sets checkError on a failed check, which the preload below tests, so this
            // order must stay.
            SetXLS();
            SetFilterXLS();


            // In auto mode the license is checked here only later, when btnStartGIS_Click calls
            // CheckLicense.
            if (!Program.auto)
            {
                CheckLicense();

            }

            // CheckUpdates contains no await, so it runs to completion on the UI thread before the
            // next line.
            CheckUpdates();

           

            // Rows are preloaded only when the check found no errors. FindRow loads them lazily if
            // _lst is still null.
            if (checkError == null)
                _lst = DolgInfoClass.ReadFromXLS(sett.XLSFileName);

            if (Program.limit != 0)
                this.Text += ", limit=" + Program.limit.ToString();
            if (Program.thread > 0)
                this.Text += ", th=" + Program.thread.ToString();
            if (Program.auto)
                this.Text += ", auto";
            if (Program.settFile != null)
                this.Text += ", sett=" + Program.settFile;

            logs.AppendToWorkLog("параметры запуска:" + this.Text);
            // Auto mode starts the exchange at once by calling the button handler directly.
            if (Program.auto)
                btnStartGIS_Click(sender, e);
        }

        public static void InitiateSSLTrust()
        {
            try
            {
                // The callback accepts a certificate only when there are no policy errors, so any
                // chain or name mismatch fails the request.
                ServicePointManager.ServerCertificateValidationCallback =
                    new RemoteCertificateValidationCallback(
                        delegate (object certSender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                        { return sslPolicyErrors == SslPolicyErrors.None; }
                    );
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Returns the response body decoded as UTF-8, or an empty string when the request fails;
        /// failures are logged, not thrown. Callers parse the result, so an empty reply surfaces as
        /// a parse or key error inside their own try blocks. Default credentials are used for the
        /// server and for the system proxy.
        /// </summary>
        private string makeWebRequest(string strURL)

        {
            string result = string.Empty;

            using (MyWebClient webClient = new MyWebClient())
            {
                webClient.Encoding = Encoding.UTF8;
                webClient.UseDefaultCredentials = true;
                IWebProxy defaultProxy = WebRequest.DefaultWebProxy;

                if (defaultProxy != null)
                {
                    defaultProxy.Credentials = CredentialCache.DefaultCredentials;
                    webClient.Proxy = defaultProxy;
                }

                if (!webClient.IsBusy)
                {
                    try
                    {
                        result = webClient.DownloadString(new Uri(strURL));
                        return result;
                    }
                    catch (WebException e)
                    {
                        logs.AppendToWorkLog("WebException [" + strURL + "]" + e.Message);
                        logs.AppendToWorkLog("WebException^" + e.ToString());
                        return result;
                    }
                    catch (Exception e)
                    {
                        logs.AppendToWorkLog("Exception^" + e.Message);
                        return result;
                    }
                }
                else
                {
                    logs.AppendToWorkLog("Busy please try again");
                }
            }
            return result;
        }

        /// <summary>
        /// Проверяем наличие обновлений программы
        /// </summary>
        private async void CheckUpdates()
        {
            try
            {

                // The JSON object is appended to the URL as is, after '&'.
                var query = "{\"OGRN\":\"" + sett.OGRN + "\",\"RSO\":\"1\",\"UID\":\"" + sett.userGUID + "\"}";
                string url = serverName + "/handler.ashx?act=getVersion&"+query;

                // The reply must hold the HasError and Message keys. A missing key throws and is
                // reported by the catch below as a connection error.
                var ver = FastJSON.JsonParseInput(makeWebRequest(url)) as Dictionary<string, object>;
                Boolean hasError = Boolean.Parse(ver["HasError"].ToString());
                String message = ver["Message"].ToString();
                logs.AppendToWorkLog("Версия на сервере:" + message);

                if (hasError)
                {
                    MessageBox.Show("Ошибка связи с сервером обновлений " + message);
                }
                else
                {
                    // Only the major and minor parts are compared: a local 1.2.3 against a server
                    // 1.2 needs no update, but against 1.3 it fetches one.
                    var ver1 = lbVers.Text.Split(' ')[1].Split('.');
                    var ver2 = message.Split('.');
                    if (ver1[0] != ver2[0] || ver1[1] != ver2[1])
                    {
                        url = serverName + "/handler.ashx?act=getUpdate&" + query;
                        ver = FastJSON.JsonParseInput(makeWebRequest(url)) as Dictionary<string, object>;
                        hasError = Boolean.Parse(ver["HasError"].ToString());
                        if (hasError)
                        {
                            logs.AppendToWorkLog("Ваша версия программы устарела, скачайте с сайта актуальную версию: " + message);
                            MessageBox.Show("Ваша версия программы устарела, скачайте с сайта актуальную версию: " + message);
                            Application.Exit();
                        }
                        else
                        {
                            logs.AppendToWorkLog("Автообновление до версии:" + message);
                            // Result carries the base64 archive. The update folder under the
                            // executable folder must already exist, or the write throws and the
                            // catch below reports it.
                            byte[] bt0 = Convert.FromBase64String(ver["Result"].ToString());
                            string fn = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "update", "update.zip");
                            if (File.Exists(fn)) File.Delete(fn);
                            File.WriteAllBytes(fn, bt0);

                            ProcessStartInfo pr = new System.Diagnostics.ProcessStartInfo();

                            string fnu = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "_updater.exe");
                            pr.FileName = fnu;
                            pr.Arguments = "\"" + fn + "\"";
                            // The updater receives the quoted archive path, and this application
                            // exits so the updater can replace its files.
                            Process.Start(pr);

                            Application.Exit();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка связи с сервером обновлений " + ex.Message);
            }

        }


        /// <summary>
        /// Probes the first service with no parameters; a reply containing the parameter error text
        /// counts as the service being alive. Otherwise, unless that reply contains
        /// "HasError":true, it tries the second and then the third name, keeping the first whose
        /// reply contains it in serverName for all later calls. If none replies, it exits. Then,
        /// when an OGRN is set, it requests a login token, and the license text must contain "РСО"
        /// or "демо" in any case. An empty OGRN skips the token step and returns true.
        /// </summary>
        private bool CheckLicense()
        {
            try
            {
                string adress = serverName + "/handler.ashx";
                var str = makeWebRequest(adress);
                if (str.Contains("Ошибка передачи параметров"))
                {
                    logs.AppendToWorkLog("Проверка сервиса handler.ashx выполнена успешно, сервис отвечает");
                }
                else
                {
                    logs.AppendToWorkLog("Ошибка сервиса handler.ashx:" + str);
                    if (!str.Contains("HasError\":true"))
                    {
                        adress = serverName2 + "/handler.ashx";
                        str = makeWebRequest(adress);
                        if (!str.Contains("HasError\":true"))
                        {
                            adress = serverName3 + "/handler.ashx";
                            str = makeWebRequest(adress);
                            if (!str.Contains("HasError\":true"))
                            {
                                logs.AppendToWorkLog("Ошибка связи с серверами лицензий ");
                                MessageBox.Show("Ошибка связи с серверами лицензий ");
                                Application.Exit();
                                return false;
                            }
                            serverName = serverName3;
                        }
                        else
                        {
                            serverName = serverName2;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                logs.AppendToWorkLog("Ошибка связи с сервером лицензий " + ex.ToString());
                MessageBox.Show("Ошибка связи с сервером лицензий " + ex.Message);
                Application.Exit();
                return false;
            }

            try
            {
                if (!string.IsNullOrEmpty(sett.OGRN))
                {
                    var query = "{\"OGRN\":\"" + sett.OGRN + "\",\"RSO\":\"1\",\"UID\":\"" + sett.userGUID + "\"}";
                    string adress = serverName + "/handler.ashx?act=getLoginToken&" + query;
                    var x0 = makeWebRequest(adress);

                    var vx0 = FastJSON.JsonParseInput(x0) as Dictionary<string, object>;
                    Boolean hasError = Boolean.Parse(vx0["HasError"].ToString());
                    String message = vx0["Message"].ToString();
                    if (hasError)
                    {
                        logs.AppendToWorkLog("Ограничения лицензии: " + message);
                        MessageBox.Show("Ограничения лицензии: " + message);
                        Application.Exit();
                        return false;
                    }
                    else
                    {
                        this.lbLicense.Text = message;
                        logs.AppendToWorkLog("Лицензия: " + message);
                        // For example, a license text with "Демо" passes through the
                        // case-insensitive check, while text with neither word makes the
                        // application exit.
                        if (!message.Contains("РСО") && !message.ToLower().Contains("демо"))
                        {
                            logs.AppendToWorkLog("Ограничения лицензии, это версия доступна только для РСО");
                            MessageBox.Show("Ограничения лицензии, это версия доступна только для РСО");
                            Application.Exit();
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logs.AppendToWorkLog("Ошибка связи с сервером лицензий " + ex.ToString());
                MessageBox.Show("Ошибка связи с сервером лицензий " + ex.Message);
                Application.Exit();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads op.dict_req, so it runs only after DownLoadList succeeds. The counts come from the
        /// static LogClass lists and are sent as a JSON query.
        /// </summary>
        private void SendStat()
        {
            StatItem si = new StatItem();
            si.OGRN = sett.OGRN;
            si.XLSRec = totalXLSRec;
            si.GISRecTotal = op.dict_req.Count.ToString();
            si.RecFind = LogClass.FindLstStr.Count.ToString();
            si.RecNotFound = LogClass.NotFoundLstStr.Count.ToString();
            si.RecPartial = LogClass.ManualLstStr.Count.ToString();
            string url = serverName + "/handler.ashx?act=setStat&" + FastJSON.ToJSON(si);
            logs.AppendToWorkLog("Отправка статистики: " + makeWebRequest(url));
        }

        /// <summary>
        /// Выбор входного XLS файла
        /// </summary>
        private void SetXLS()
        {
            // Start stays disabled unless a named file passes the check; with no file name nothing
            // else changes.
            btnStartGIS.Enabled = false;
            if (!string.IsNullOrEmpty(sett.XLSFileName))
            {
                tbXLSFile.Text = sett.XLSFileName;
                lbXLSCheck.Visible = true;
                var ret = CheckXLS.CheckXLSFile(sett.XLSFileName);
                if (ret.HasError)
                {
                    panel2.Enabled = false;
                    btnError.Visible = true;
                    checkError = ret;
                    lbXLSCheck.Text = "В файле содержатся ошибки, продолжение невозможно";
                }
                else
                {
                    btnStartGIS.Enabled = true;
                    btnError.Visible = false;
                    panel2.Enabled = true;
                    lbXLSCheck.Text = ret.Message;
                    totalXLSRec = ret.Message;
                }
            }
        }

        /// <summary>
        /// A failed check only changes the label; the filter file name stays in the settings.
        /// </summary>
        private void SetFilterXLS()
        {
            if (!string.IsNullOrEmpty(sett.RequestFilterFileName))
            {
                tbRequestFile.Text = sett.RequestFilterFileName;
                lblRequestFilter.Visible = true;
                var ret = CheckXLS.GetCountExcelFile(sett.RequestFilterFileName);
                if (ret.HasError)
                {
                    lblRequestFilter.Text = "В файле фильтра запросов содержатся ошибки, фильтр не будет применяться";
                }
                else
                {
                    lblRequestFilter.Text = "Записей:" + ret.Val;
                }
            }
        }

        /// <summary>
        /// Метод по кнопке выбора файла выгрузки из БД жкх
        /// Обработка ответов
        /// </summary>
        private void btnSelXLS_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog1 = new OpenFileDialog())
            {
                openFileDialog1.Filter = "xls files (*.xls)|*.xls|xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
                // FilterIndex is 1-based, so 2 preselects *.xlsx.
                openFileDialog1.FilterIndex = 2;
                openFileDialog1.RestoreDirectory = true;
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    sett.XLSFileName = openFileDialog1.FileName;
                    sett.Save();
                    // Clearing the cache makes FindRow reread the newly chosen file.
                    _lst = null;
                    SetXLS();
                }
            }
        }


        private void SaveSett()
        {
            sett.OGRN = tbOGRN.Text.Trim();
            sett.stunnel = tbTunnel.Text.Trim();
            // Adds a trailing slash when missing, for example "abc" becomes "abc/".
            if (!string.IsNullOrEmpty(sett.stunnel) && !sett.stunnel.EndsWith("/"))
                sett.stunnel += "/";
            sett.OnlyPositive = chbPositiveOnly.Checked;
            sett.RequestFilterFileName = tbRequestFile.Text;
            // Removes the spaces that a copied thumbprint often contains, for example "ab cd"
            // becomes "abcd".
            sett.ECP = tbECP.Text.Replace(" ", "").Trim();
            sett.userGUID = tbUserGUID.Text.Trim();
            sett.GUID = tbGUID.Text.Trim();
            sett.PIN = tbPIN.Text.Trim();

            sett.Save();
        }

        /// <summary>
        /// Основной метод, запуск получения запросов из ГИС ЖКХ
        /// </summary>
        private void btnStartGIS_Click(object sender, EventArgs e)
        {
            // A new stamp per run gives each run its own log folder, which btnLog_Click later
            // opens.
            logs.strStart = DateTime.Now.Year.ToString()
            + "." + DateTime.Now.Month.ToString().PadLeft(2, '0')
            + "." + DateTime.Now.Day.ToString().PadLeft(2, '0')
            + " " + DateTime.Now.ToLongTimeString().Replace(":", "-");

            btnStartGIS.Enabled = false;
            lbGISProgress.Visible = true;
            SaveSett();
            // A failed license check has already called Application.Exit, so the worker is not
            // started.
            if (!CheckLicense())
                return;
            lbGISProgress.Text = "Начинаем проверку, устанавливаем соединение\r\n";
            // The worker has no completion handler; the timer learns of progress and results only
            // through state, ErrorMsg and op.
            System.ComponentModel.BackgroundWorker bw = new System.ComponentModel.BackgroundWorker();
            bw.DoWork += new System.ComponentModel.DoWorkEventHandler(Bw_StartWork);
            bw.RunWorkerAsync();
        }

        private void Bw_StartWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {


                // Reset so the totals button and the log file reflect this run only.
                LogClass.sb_log = new StringBuilder();
                logs.AppendToWorkLog("Версия ПО:" + lbVers.Text);
                logs.AppendToWorkLog("Запуск работы:" + DateTime.Now.ToString());
                logs.AppendToWorkLog("Лимит:" + Program.limit.ToString());
                logs.AppendToWorkLog("ОГРН:" + sett.OGRN);

                logs.AppendToWorkLog("Auto:" + Program.auto.ToString());
                logs.AppendToWorkLog("Limit:" + Program.limit.ToString());
                logs.AppendToWorkLog("Thread:" + Program.thread.ToString());
                logs.AppendToWorkLog("Отладка (head):" + Program.debug.ToString());
                dt_Start = DateTime.Now;
                state = enState.Download;
                // Until op is assigned, timer1_Tick returns early, so the Download branch starts
                // updating only from here.
                op = new GISOpertionClass(sett, this);

                var ret = op.test();
                if (ret.HasError)
                {
                    // ErrorMsg is set before state, so the timer shows this run's message when it
                    // sees Error.
                    logs.AppendToWorkLog("Ошибка подключения:" + ret.Message);
                    ErrorMsg = ret.Message;
                    state = enState.Error;
                    return;
                }


                RetVal retWork = op.DownLoadList();
                if (retWork.HasError)
                {
                    logs.AppendToWorkLog("Ошибка работы:" + retWork.Message);
                    ErrorMsg = retWork.Message;
                    state = enState.Error;
                    return;
                }

                SendStat();
                // The pause is longer than the one-second timer interval, so at least one more
                // Download tick refreshes the counters before Finish.
                System.Threading.Thread.Sleep(1200);

                state = enState.Finish;
                logs.AppendToWorkLog("Завершение работы");

            }
            catch (Exception ex)
            {
                logs.AppendToWorkLog("Ошибка работы:" + ex.Message);
                ErrorMsg = ex.Message;
                state = enState.Error;
            }
            finally
            {
                // In auto mode the application exits on the UI thread whatever the outcome, and
                // this may happen before the timer shows any message box.
                if (Program.auto)
                {
                    logs.AppendToWorkLog("Принудительное прекращение работы в автом.режиме");
                    this.Invoke(new MethodInvoker(() => { Application.DoEvents(); Application.Exit(); }));
                }
            }
        }

        /// <summary>
        /// Loads the rows lazily from XlsFileName when no cache exists. It returns the first row in
        /// list order whose trimmed GUID and flat both match and whose end date is empty or later
        /// than dt2. It returns null when no row qualifies.
        /// </summary>
        public DolgInfoClass FindRow(string XlsFileName, DateTime dt1, DateTime dt2, string addrGUID, string addrKV)
        {
            if (_lst == null)
                _lst = DolgInfoClass.ReadFromXLS(XlsFileName);

            foreach (DolgInfoClass di in _lst)
            {
                if (di.addrGUID_tr == addrGUID && di.addrKV_tr == addrKV)
                {
                    if (di.isDt2Empty || di.dt2 > dt2)
                        return di;
                }
            }
            return null;
        }

        /// <summary>
        /// Works on the cached _lst, which must already be loaded. Each row gets three tests in
        /// order: an exact match whose debt ended before dt2, a matching GUID with the same digits
        /// in the flat, and a matching letters-and-digits address under a different GUID. The first
        /// row that passes any test is returned, with its search_msg overwritten. A row whose flat
        /// matches exactly but fails the first test also passes the second, because its digits are
        /// equal.
        /// </summary>
        public DolgInfoClass FindNonClearRow(string XlsFileName, DateTime dt1, DateTime dt2, string addrGUID, string addr, string addrKV)
        {
            foreach (DolgInfoClass di in _lst)
            {
                if (di.addrGUID_tr == addrGUID && di.addrKV_tr == addrKV
                    && !di.isDt2Empty && di.dt2 < dt2)
                {
                    di.search_msg = "судебная задолженность найдена, но успела закончиться на дату запроса";
                    return di;
                }
                // 4. Совпадают часть полей Адрес квартиры, ФИАС квартиры для сравнения адреса берем 
                // только буквенные и цифровые символы (кавычки, тире, запятые и точки не сравниваем)
                if (di.addrGUID_tr == addrGUID)
                {
                    // For example, the flats "12А" and "кв.12" both reduce to "12", so they count
                    // as a partial match.
                    var s1 = GetDigit(di.addrKV_tr);
                    var s2 = GetDigit(addrKV);
                    if (s1 == s2)
                    {
                        di.search_msg = "Наименование квартир совпало частично (не совпали только буковки или знаки препинания)";
                        return di;
                    }
                }

                // For example, "ул. Ленина, 5" and "ул Ленина 5" both reduce to "УЛЛЕНИНА5".
                // Cyrillic letters are kept, because char.IsLetterOrDigit accepts them.
                string s11 = GetChars(di.addr.ToUpper());
                string s22 = GetChars(addr.ToUpper());
                if (di.addrGUID_tr != addrGUID && s11 == s22)
                {
                    di.search_msg = "Cовпал адрес, не совпали коды ФИАСа: ФИАС_xls_tr=" + addrGUID + " адрес_xls_tr=" + s22;
                    return di;
                }
            }
            return null;
        }

        string GetChars(string addr)
        {
            var ret = "";
            foreach (char x in addr)
            {
                if (char.IsLetterOrDigit(x))
                    ret += x.ToString();
            }
            return ret;
        }
        string GetDigit(string addrKV)
        {
            var ret = "";
            foreach (char x in addrKV)
            {
                if (char.IsDigit(x))
                    ret += x.ToString();
            }
            return ret;
        }

        string ErrorMsg = "";
        DateTime dt_Start = DateTime.Now;
        /// <summary>
        /// Runs every second on the UI thread and turns the worker's state into screen updates.
        /// </summary>
        void timer1_Tick(object sender, EventArgs e)
        {
            Application.DoEvents();
            if (op == null) return;

            switch (state)
            {
                case enState.WaitStart:
                    {
                        break;
                    }
                case enState.Download:
                    {
                        // Without ES_CONTINUOUS, each call resets the idle timers once, so the
                        // system and the display stay awake as long as the ticks continue during a
                        // download.
                        Win32.SetThreadExecutionState(
                            Win32.EXECUTION_STATE.ES_SYSTEM_REQUIRED |
                            Win32.EXECUTION_STATE.ES_DISPLAY_REQUIRED);


                        // Builds the elapsed text from TimeSpan components. For example, 3725
                        // seconds is 1 h, 2 min, 5 s, shown as "1 ч. 2 мин. 5 сек".
                        var ti = DateTime.Now - dt_Start;
                        var ts = ti.Seconds.ToString() + " сек";

                        if (ti.Minutes >= 1)
                            ts = ti.Minutes.ToString() + " мин. " + ts;
                        if (ti.Hours >= 1)
                            ts = ti.Hours.ToString() + " ч. " + ts;
                        lbGISProgress.Text = "Прошло времени: " + ts + "\r\n" + op.downloadProgress;
                        panel3.Enabled = true;
                        lbTotalRec.Text = "Принято запросов: " + op.dict_req.Count.ToString();
                        btnTotalOpen.Enabled = LogClass.sb_log.Length > 0;
                        btnFindOpen.Enabled = LogClass.FindLstStr.Count > 0;
                        btnNotFoundOpen.Enabled = LogClass.NotFoundLstStr.Count > 0;
                        btnPartialOpen.Enabled = LogClass.ManualLstStr.Count > 0;
                        lbFind.Text = "Найдено: " + LogClass.FindLstStr.Count.ToString();
                        lbNotFound.Text = "Не найдено: " + LogClass.NotFoundLstStr.Count.ToString();
                        lbPartial.Text = "Возможные ошибки: " + LogClass.ManualLstStr.Count.ToString();
                        break;
                    }
                case enState.Finish:
                    {
                        lbGISProgress.Text = "Операция завершена";
                        // The state changes before the modal box because the box keeps pumping
                        // messages and the timer keeps ticking; otherwise the box would open again
                        // every second.
                        state = enState.TotalFinish;
                        MessageBox.Show(this, "Операция завершена");
                        break;
                    }
                case enState.TotalFinish:
                    {
                        btnLog.Visible = true;
                        lbGISProgress.Text = "Операция завершена";
                        break;
                    }
                case enState.Error:
                    {
                        // The state changes before the message box for the same reason as in
                        // Finish, so the error is shown once.
                        state = enState.TotalFinish;
                        MessageBox.Show(ErrorMsg);
                        break;
                    }
                case enState.Compare:
                    {
                        break;
                    }
                case enState.RunAnswer:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// The cached spreadsheet rows. A null value makes the next FindRow reload them.
        /// </summary>
        public List<DolgInfoClass> _lst;

        GISOpertionClass op;
        /// <summary>
        /// Set when the spreadsheet check fails. It blocks the preload at load and supplies the
        /// text for btnError_Click.
        /// </summary>
        RetVal checkError;

        private void BusinessForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                // ReleaseMutex throws when this thread does not own the mutex, as in a refused
                // second instance, and the field is null if it was never created; the empty catch
                // lets the form close anyway.
                InstanceCheckMutex.ReleaseMutex();
                InstanceCheckMutex.Close();
                InstanceCheckMutex = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Открыть файл связанной с ним программой; Mono в Unix так не умеет - файл передаётся xdg-open
        /// </summary>
        private static void OpenFile(string fil)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Process.Start(new ProcessStartInfo("xdg-open", "\"" + fil + "\"") { UseShellExecute = false });
            else
                Process.Start(new ProcessStartInfo() { FileName = fil });
        }

        private void btnTotalOpen_Click(object sender, EventArgs e)
        {
            btnTotalOpen.Enabled = false;
            if (LogClass.sb_log == null || LogClass.sb_log.Length == 0)
                return;
            // WriteTotalWorkLog writes the collected log and returns the path that is opened.
            OpenFile(logs.WriteTotalWorkLog());
            btnTotalOpen.Enabled = true;
        }

        private void btnFindOpen_Click(object sender, EventArgs e)
        {
            OpenFile(logs.WriteTotalFound());
        }

        private void btnNotFoundOpen_Click(object sender, EventArgs e)
        {
            OpenFile(logs.WriteTotalNotFound());
        }

        private void btnPartialOpen_Click(object sender, EventArgs e)
        {
            OpenFile(logs.WriteTotalManual());
        }

        private void btnError_Click(object sender, EventArgs e)
        {
            if (checkError == null || string.IsNullOrEmpty(checkError.Message))
                return;

            // The file in the logs folder under the executable is overwritten on each click.
            var fil = Path.Combine(
                    Path.GetDirectoryName(Application.ExecutablePath), "logs", "res_error.txt");
            File.WriteAllText(fil, "Ошибки в исходном файле" + "\r\n");
            File.AppendAllText(fil, checkError.Message);
            OpenFile(fil);
        }

        private void btnLog_Click(object sender, EventArgs e)
        {
            btnLog.Enabled = false;
            if (LogClass.sb_log == null || LogClass.sb_log.Length == 0)
                return;
            // The run folder named by strStart must already exist, since File.WriteAllText does
            // not create directories.
            var fil = Path.Combine(
                     Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "logs", logs.strStart),
                     "log_work.txt");
            File.WriteAllText(fil, "Лог проведенной работы" + "\r\n");
            File.AppendAllText(fil, LogClass.sb_log.ToString());
            OpenFile(fil);
            btnLog.Enabled = true;
        }

        private void btn_RequestFile_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog1 = new OpenFileDialog())
            {
                openFileDialog1.Filter = "xls files (*.xls)|*.xls|xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
                openFileDialog1.FilterIndex = 2;
                openFileDialog1.RestoreDirectory = true;
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    string FileName = openFileDialog1.FileName;
                    tbRequestFile.Text = FileName;
                    sett.RequestFilterFileName = FileName;
                    sett.Save();
                    SetFilterXLS();
                }
                else
                {
                    // Cancelling the dialog clears the filter and saves, so a later run uses no
                    // filter.
                    lblRequestFilter.Text = "";
                    tbRequestFile.Text = "";
                    sett.RequestFilterFileName = "";
                    sett.Save();
                }
            }
        }

        /// <summary>
        /// Created in BusinessForm_Load and also used from the worker thread during a run.
        /// </summary>
        public LogClass logs;
        private static class Win32
        {
            [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true)]
            public static extern EXECUTION_STATE SetThreadExecutionState(EXECUTION_STATE esFlags);

            [System.FlagsAttribute]
            public enum EXECUTION_STATE : uint
            {
                /// <summary>
                /// Flag values taken from the Windows API; this form passes only ES_SYSTEM_REQUIRED
                /// and ES_DISPLAY_REQUIRED.
                /// </summary>
                ES_AWAYMODE_REQUIRED = 0x00000040,
                ES_CONTINUOUS = 0x80000000,
                ES_DISPLAY_REQUIRED = 0x00000002,
                ES_SYSTEM_REQUIRED = 0x00000001
            }

        }

        /// <summary>
        /// Starts as Download, but the timer ignores it until op is set by the worker.
        /// </summary>
        enState state = enState.Download;
        private void btnShedule_Click(object sender, EventArgs e)
        {
            new SheduleForm() { StartPosition=FormStartPosition.CenterParent}.ShowDialog();
        
        }

        private class MyWebClient : WebClient
        {
            protected override WebRequest GetWebRequest(Uri uri)
            {
                WebRequest w = base.GetWebRequest(uri);
                // Limits each synchronous request made through makeWebRequest to ten seconds.
                w.Timeout = 10000;//10 sec
                return w;
            }
        }
        /// <summary>
        /// The timer does nothing for WaitStart, Compare and RunAnswer. Error, Finish and
        /// TotalFinish take the implicit values 4, 5 and 6.
        /// </summary>
        private enum enState
        {
            WaitStart = 0,
            Download = 1,
            Compare = 2,
            RunAnswer = 3,
            Error,
            Finish,
            TotalFinish,
        }
    }

}
