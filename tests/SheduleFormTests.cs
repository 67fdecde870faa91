/*
 * Drives the scheduling form through reflection, with the stubs folder first on PATH. Creating a
 * task at 06:30 must show its time and an -Auto command line. Deleting must report an error and
 * leave no task file under stubs/tasks.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace RSO_GIS.Tests
{
    public class SheduleFormTests
    {
        [Fact]
        public void CreatesQueriesAndDeletesDailyAutoTask()
        {
            Environment.SetEnvironmentVariable("PATH", TestUtil.Stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            // A null settings path must not stop the form from being built.
            Program.settFile = null;
            var form = new SheduleForm();
            ((DateTimePicker)TestUtil.Field(form, "dtpTime")).Value = new DateTime(2026, 12, 14, 6, 30, 0);
            Label lbTask = (Label)TestUtil.Field(form, "lbTask");

            TestUtil.Call(form, "btnCreate_Click", null, EventArgs.Empty);
            Assert.Contains("Время начала: 06:30", lbTask.Text);
            Assert.Contains("\"" + Application.ExecutablePath + "\" -Auto", lbTask.Text);

            TestUtil.Call(form, "btnDelete_Click", null, EventArgs.Empty);
            Assert.StartsWith("ОШИБКА", lbTask.Text);
            Assert.False(File.Exists(Path.Combine(TestUtil.Stubs, "tasks", "RSO_GIS")));
        }
    }
}
