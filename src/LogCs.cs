using System;
using System.IO;
using System.Windows.Forms;

namespace RSO_GIS
{
    public interface IUseLogging
    {
        void AppendToCSLog(string msg, string fileName);
    }

    /// <summary>
    /// Запись строки с датой в файл рядом с программой
    /// </summary>
    public class LogCs : IUseLogging
    {
        public void AppendToCSLog(string msg, string fileName)
        {
            string fName = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), fileName);
            File.AppendAllText(fName, DateTime.Now.ToString() + " " + msg + "\r\n");
        }
    }
}
