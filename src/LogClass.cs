/*
 * Records progress and results in text files under a "logs" folder beside the executable, in a
 * subfolder named by strStart. Each Append method adds an entry to a static collection shared by
 * every instance and appends the same line to a running file. Each WriteTotal method overwrites a
 * "_full" file with a heading plus the whole collection and returns that file's path. strStart
 * should be set before any call, because DirCheck builds dirPath from it and the file-name
 * properties read dirPath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace RSO_GIS
{
    public class LogClass
    {
        #region AWORK
        public string fName_work
        {
            get
            {
                return Path.Combine(dirPath, "log_work.txt");
            }
        }

        /// <summary>
        /// Static, so one lock covers the shared work-log buffer and its file across all instances.
        /// </summary>
        private static readonly object locker = new object();
        public string strStart;
        public string dirPath;
        

        /// <summary>
        /// Rebuilds dirPath on every call, so changing strStart redirects later writes;
        /// Path.Combine throws if strStart is null.
        /// </summary>
        private void DirCheck()
        {
            dirPath = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "logs", strStart);
            DirectoryInfo d = new DirectoryInfo(dirPath);
            if (!d.Exists)
            {
                d.Create();
            }
        }



        /// <summary>
        /// Static, so every instance adds to one buffer, which holds each timestamped line for
        /// WriteTotalWorkLog.
        /// </summary>
        public static StringBuilder sb_log = new StringBuilder();

        public void AppendToWorkLog(string msg)
        {
            DirCheck();
            lock (locker)
            {
                // DateTime.Now is read separately for the buffer and the file, and its format
                // follows the current culture.
                sb_log.AppendLine(DateTime.Now.ToString() + " " + msg);
                File.AppendAllText(fName_work, DateTime.Now.ToString() + " " + msg + "\r\n");
            }

        }

        internal string WriteTotalWorkLog()
        {
            DirCheck();
            string sPath = Path.Combine(dirPath,"log_work" + "_full" + ".txt");
            // WriteAllText replaces any earlier full log, so each call writes a fresh snapshot of
            // the buffer.
            File.WriteAllText(sPath, "Лог проведенной работы\r\n");
            File.AppendAllText(sPath, sb_log.ToString());
            return sPath;
        }


        #endregion
        #region FOUND


        public string fName_found
        {
            get
            {

                return Path.Combine(dirPath, "res_found.txt");

            }
        }

        public static List<string> FindLstStr = new List<string>();
        public void AppendToFound(string msg)
        {
            DirCheck();

            FindLstStr.Add(msg);
            File.AppendAllText(fName_found, msg + "\r\n");

        }

        internal string WriteTotalFound()
        {
            DirCheck();
            string sPath = Path.Combine(dirPath, "res_found" + "_full" + ".txt");
            File.WriteAllText(sPath, "Найденные должники по запросу\r\n");
            // AppendAllLines ends every entry with a newline, matching the "\r\n" used by
            // AppendToFound.
            File.AppendAllLines(sPath, FindLstStr.ToArray());
            return sPath;
        }
        #endregion
        #region NOTFOUND
        public string fName_NOTfound
        {
            get { return Path.Combine(dirPath, "res_NOTfound.txt"); }
        }
        public static List<string> NotFoundLstStr = new List<string>();
        public void AppendToNOTFound(string msg)
        {
            DirCheck();
            NotFoundLstStr.Add(msg);
            File.AppendAllText(fName_NOTfound, msg + "\r\n");

        }
        internal string WriteTotalNotFound()
        {
            DirCheck();
            string sPath = Path.Combine(dirPath, "res_NOTfound" + "_full" + ".txt");
            File.WriteAllText(sPath, "Запросы, по которым мы ничего не нашли\r\n\r\n");
            File.AppendAllLines(sPath, NotFoundLstStr.ToArray());
            return sPath;
        }
        #endregion
        #region ManualCheck

        public string fName_Manual
        {
            // With strStart "A" this gives logs\A\res_Manual_A.txt.
            get { return Path.Combine(dirPath, "res_Manual" + "_"+strStart+".txt"); }
        }

        public static List<string> ManualLstStr = new List<string>();
        public void AppendToManual(string msg)
        {
            DirCheck();

            ManualLstStr.Add(msg);
            File.AppendAllText(fName_Manual, msg + "\r\n");

        }



        internal string WriteTotalManual()
        {
            DirCheck();
            // Inserts "_full" before the extension, so res_Manual_A.txt becomes
            // res_Manual_A_full.txt.
            string sPath = Path.Combine(dirPath, Path.GetFileNameWithoutExtension(fName_Manual) + "_full" + Path.GetExtension(fName_Manual));
            File.WriteAllText(sPath, "Запросы, по которым информация найдена частично\r\n\r\n");
            File.AppendAllLines(sPath, ManualLstStr.ToArray());
            return sPath;
        }




        #endregion






    }
}
