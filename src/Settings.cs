/*
 * Keeps connection and signing settings in a plain key=value text file and maps that file to a
 * Settings object. Load and Save choose the file by the same rule: settRSO.dat next to the
 * executable if it exists, otherwise the one in the user's application data folder.
 * Program.settFile overrides both. The password and PIN are stored XOR-transformed and
 * Base64-encoded behind a "SHA:" prefix, and EncodeDecrypt is its own inverse.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace RSO_GIS
{
    public class Settings
    {
        public string login;
        public string passw;
        public string OGRN;
        public string stunnel;
        public bool OnlyPositive;
        public string XLSFileName;
        public string RequestFilterFileName;
        public string ECP;
        public string GUID;
        public string userGUID;
        public string PIN;
        public string server;

        public static Newtonsoft.Json.Converters.IsoDateTimeConverter IsoDateTimeConvert = new Newtonsoft.Json.Converters.IsoDateTimeConverter();

        /// <summary>
        /// Builds the service endpoint from stunnel, adding a slash when one is missing so the path
        /// is not glued onto the last segment. stunnel must be set, because the getter calls
        /// EndsWith on it.
        /// </summary>
        public string addr
        {
            get
            {
                string res= stunnel;
                if (!res.EndsWith("/"))
                    res+="/";
                res += "ext-bus-debtreq-service/services/DebtRequestsAsync";
                return res;
            }
        }

        /// <summary>
        /// Default location. Load and Save overwrite this static field, and the chosen path stays
        /// in effect for later calls.
        /// </summary>
        static string fName = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "settRSO.dat");

        public static Settings Load()
        {
            string locFName = Path.Combine(Application.StartupPath, "settRSO.dat");

            if(File.Exists(locFName))
                fName = locFName;
            if (Program.settFile != null)
                fName = Program.settFile;

            Settings r1 = new Settings();
            if (File.Exists(fName))
            {
                string[] str1 = File.ReadAllLines(fName);
                try
                {
                    foreach (var str in str1)
                    {
                        // Splits at the first '=' only, so values may contain '='. Both sides are
                        // trimmed, and lines without '=' or with unknown keys are ignored.
                        string[] str2 = str.Split(new char[] { '=' }, 2);
                        if (str2.Length >= 2)
                        {
                            string n1 = str2[0].Trim();
                            string v1 = str2[1].Trim();
                            switch (n1)
                            {
                                case "login":
                                    r1.login = v1;
                                    break;
                                case "passw":
                                    // A value with the "SHA:" prefix is Base64-decoded into UTF-8
                                    // text and then XORed back to plain text. Values without the
                                    // prefix are taken literally.
                                    if (v1.StartsWith("SHA:"))
                                    {
                                        string base64 = v1.Substring(4);
                                        byte[] bytes = Convert.FromBase64String(base64);
                                        string encoded = Encoding.UTF8.GetString(bytes);
                                        v1 = Settings.EncodeDecrypt(encoded, secretKey);
                                    }
                                    r1.passw = v1;
                                    break;
                                case "xls":
                                    r1.XLSFileName = v1;
                                    break;
                                case "OGRN":
                                    r1.OGRN = v1;
                                    break;
                                case "stunnel":
                                    r1.stunnel = v1;
                                    break;
                                case "userGUID":
                                    r1.userGUID = v1;
                                    break;
                                case "GUID":
                                    r1.GUID = v1;
                                    break;
                                case "ECP":
                                    r1.ECP = v1;
                                    break;
                                case "RequestFilterFileName":
                                    r1.RequestFilterFileName = v1;
                                    break;
                                case "PIN":
                                    if (v1.StartsWith("SHA:"))
                                    {
                                        string base64 = v1.Substring(4);
                                        byte[] bytes = Convert.FromBase64String(base64);
                                        string encoded = Encoding.UTF8.GetString(bytes);
                                        v1 = Settings.EncodeDecrypt(encoded, secretKey);
                                    }
                                    r1.PIN = v1;
                                    break;

                                case "server":
                                    r1.server = v1;
                                    break;

                                case "OnlyPositive":
                                    // bool.Parse accepts only true or false text, in any case.
                                    // Anything else throws, and the empty catch then stops
                                    // reading: later lines are dropped, while fields read earlier
                                    // keep their values.
                                    r1.OnlyPositive = bool.Parse(v1);
                                    break;
                            }
                        }
                    }
                }
                catch { }
            }
            return r1;
        }
        
        /// <summary>
        /// Rewrites the whole file in a fixed order. The passw, PIN and server lines are written
        /// only when non-empty, so a later Load leaves those fields null. Other null fields are
        /// written as "key=" and come back as empty strings.
        /// </summary>
        public void Save()
        {
            
            string str = "login=" + login + "\r\n";
            if (!string.IsNullOrEmpty(passw))
            {
                // Reverse of Load: XOR each character, take the UTF-8 bytes, Base64-encode them
                // and add the prefix.
                string encoded = EncodeDecrypt(passw, secretKey);
                string base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(encoded));
                str += "passw=SHA:" + base64 + "\r\n";
            }
            str += "xls=" + XLSFileName + "\r\n";
            str += "OGRN=" + OGRN + "\r\n";
            str += "stunnel=" + stunnel + "\r\n";
            str += "RequestFilterFileName=" + RequestFilterFileName + "\r\n";
            str += "userGUID=" + userGUID + "\r\n";
            str += "GUID=" + GUID + "\r\n";
            str += "ECP=" + ECP + "\r\n";
            if (!string.IsNullOrEmpty(PIN))
            {
                string encoded = EncodeDecrypt(PIN, secretKey);
                string base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(encoded));
                str += "PIN=SHA:" + base64 + "\r\n";
            }
            str += "OnlyPositive=" + OnlyPositive.ToString() + "\r\n";
            if (!string.IsNullOrEmpty(server))
                str += "server=" + server + "\r\n";

            string locFName = Path.Combine(Application.StartupPath, "settRSO.dat");

            if (File.Exists(locFName))
                fName = locFName;
            if (Program.settFile != null)
                fName = Program.settFile;

            File.WriteAllText(fName, str);
        }

        static ushort secretKey = 136;

        /// <summary>
        /// XORs every character with the key. Applying it twice with the same key returns the
        /// original text, which is why one method both encodes and decodes.
        /// </summary>
        public static string EncodeDecrypt(
    string str, ushort secretKey)
        {
            string res="";

            foreach (char item in str)
            {
                res += EncodeDecryptChar(item, secretKey);
            }

            return res;
        }

        public static char EncodeDecryptChar(
            char character, ushort secretKey)
        {
            character = (char)(character ^ secretKey);

            return character;
        }
    }
}
