/*
 * Manages one daily Windows Task Scheduler task named RSO_GIS, which starts this executable with
 * -Auto, plus -Sett with the settings file when one is set. Every action runs schtasks through
 * Schtasks, which shows the output in lbTask. Create and delete re-query the task to refresh the
 * label only when schtasks exits with 0.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace RSO_GIS
{
    /// <summary>
    /// Расписание: ежедневный запуск программы в автоматическом режиме (-Auto) Планировщиком заданий Windows
    /// </summary>
    public partial class SheduleForm : Form
    {
        const string taskName = "RSO_GIS";

        public SheduleForm()
        {
            InitializeComponent();
        }

        private void SheduleForm_Load(object sender, EventArgs e)
        {
            ShowTask();
        }

        private void btnCreate_Click(object sender, EventArgs e)
        {
            // Inner quotes are written as \" so the executable path stays one token inside the
            // outer quoted /TR value.
            string tr = "\\\"" + Application.ExecutablePath + "\\\" -Auto";
            if (Program.settFile != null)
                tr += " -Sett=\\\"" + Program.settFile + "\\\"";
            // /F replaces an existing task of the same name. The start time is the picker's HH:mm.
            if (Schtasks("/Create /F /SC DAILY /TN " + taskName + " /ST " + dtpTime.Value.ToString("HH:mm") + " /TR \"" + tr + "\""))
                ShowTask();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (Schtasks("/Delete /F /TN " + taskName))
                ShowTask();
        }

        private void ShowTask()
        {
            Schtasks("/Query /TN " + taskName + " /V /FO LIST");
        }

        /// <summary>
        /// Запуск schtasks, его вывод - в lbTask
        /// </summary>
        private bool Schtasks(string args)
        {
            try
            {
                ProcessStartInfo pi = new ProcessStartInfo("schtasks", args);
                pi.UseShellExecute = false;
                pi.CreateNoWindow = true;
                pi.RedirectStandardOutput = true;
                pi.RedirectStandardError = true;
                using (Process p = Process.Start(pi))
                {
                    // Standard output is read to the end before standard error, and both are shown
                    // together. Exit code 0 is success, and a start failure shows its message and
                    // returns false.
                    string res = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                    p.WaitForExit();
                    lbTask.Text = res.Trim();
                    return p.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                lbTask.Text = "Ошибка запуска schtasks: " + ex.Message;
                return false;
            }
        }
    }
}
