/*
 * Runs the VelbeNix main form on its own STA thread, clicks its OK button as a user would after
 * the form is shown, and polls the text box until the timed test upload reports completion. It
 * then checks that both the service-check error and the one red-letter invoice upload appear, and
 * that the upload reached UploadServer.exe.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using VelbeNix;

namespace LanmeNex.Tests
{
    [TestFixture]
    public class VelbeNixTests
    {
        [Test]
        public void OkButtonRunsTimedTestUploadIntoTheTextBox()
        {
            TestData.Seed(new[] { "91330100A" }, "91330100A,A001,100.00", "91330100A,A002,-50.00");
            Process uploadServer = TestData.StartUploadServer();
            FrmMain form = null;
            ManualResetEvent shown = new ManualResetEvent(false);
            Thread ui = new Thread(() =>
            {
                form = new FrmMain();
                form.Shown += (sender, e) => shown.Set();
                Application.Run(form);
            });
            // WinForms controls need a single-threaded apartment thread, so the thread is set to
            // STA before Start.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            try
            {
                // 窗体显示之后再点击，与用户的使用一致
                Assert.IsTrue(shown.WaitOne(30000));
                // btnOk and textBox1 are private fields of FrmMain, so reflection is used to reach
                // them.
                Button btnOk = (Button)typeof(FrmMain).GetField("btnOk", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                TextBox textBox1 = (TextBox)typeof(FrmMain).GetField("textBox1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                // The click must run on the UI thread that owns the form, hence Invoke.
                form.Invoke(new Action(btnOk.PerformClick));

                string text = "";
                // Polls up to 60 times at 500 ms intervals, about 30 seconds, reading the text box
                // on the UI thread each time.
                for (int i = 0; i < 60 && !text.Contains("结束测试上传"); i++)
                {
                    Thread.Sleep(500);
                    text = (string)form.Invoke(new Func<string>(() => textBox1.Text));
                }

                // 本机没有服务控制管理器，服务检测的异常显示在文本框中
                StringAssert.Contains("检测打印服务异常", text);
                // Only A002 is negative among the seeded invoices, so one invoice is reported.
                StringAssert.Contains("机器：91330100A，物理机器IP：127.0.0.1，上传赤字发票1张", text);
                Assert.AreEqual("A002,-50.00", TestData.Uploaded("91330100A").Trim());
            }
            finally
            {
                // The form is closed on its own thread; Join allows 5 seconds for Application.Run
                // to return before the upload server is killed.
                form.Invoke(new Action(form.Close));
                ui.Join(5000);
                uploadServer.Kill();
            }
        }
    }
}
