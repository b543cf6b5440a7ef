/*
 * Drives the PrtServer service through reflection against a seeded database and a freshly started
 * UploadServer.exe. The first test clears the registry run flag, starts the service, waits for the
 * uploads, and then checks that a second start uses the longer timer. The second test shows that a
 * machine whose upload is refused does not stop the next one.
 */
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using LanmeNex.Core;
using LanmeNex.Core.Registry;
using Microsoft.Win32;
using NUnit.Framework;

namespace LanmeNex.Tests
{
    [TestFixture]
    public class PrtServerTests
    {
        private Process uploadServer;

        [SetUp]
        public void SetUp()
        {
            // Starting the server also empties the upload directory, so Uploaded only sees files
            // from this test.
            uploadServer = TestData.StartUploadServer();
        }

        [TearDown]
        public void TearDown()
        {
            uploadServer.Kill();
        }

        private static void Call(PrtServer.PrtServer server, string method, params object[] args)
        {
            // OnStart, OnStop and UploadTask are non-public instance methods, so they are looked
            // up by name and invoked on the given server.
            typeof(PrtServer.PrtServer).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(server, args);
        }

        private static double TimerInterval()
        {
            // m_TimerUpload is a private static field, so its Interval is read through reflection
            // without an instance.
            return ((System.Timers.Timer)typeof(PrtServer.PrtServer).GetField("m_TimerUpload", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Interval;
        }

        [Test]
        public void FirstRunUploadsRedLetterInvoicesThenLaterStartsAreNotFirstRuns()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(uinvConst.RegStatics, true))
            {
                // Removing the prtclient value makes the next start count as a first run.
                if (key != null) key.DeleteValue("prtclient", false);
            }
            // Only A002, A003 and B001 are negative, so 91330100C has nothing to upload.
            TestData.Seed(new[] { "91330100A", "91330100B", "91330100C" },
                "91330100A,A001,100.00", "91330100A,A002,-50.00", "91330100A,A003,-20.50",
                "91330100B,B001,-300.00", "91330100C,C001,80.00");

            PrtServer.PrtServer server = new PrtServer.PrtServer();
            Call(server, "OnStart", new object[] { new string[0] });
            // A first run schedules the upload after 10000 ms.
            Assert.AreEqual(10000, TimerInterval());
            // Polls up to 40 times at 500 ms intervals, about 20 seconds, until both A and B files
            // exist.
            for (int i = 0; i < 40 && (TestData.Uploaded("91330100B") == null || TestData.Uploaded("91330100A") == null); i++)
            {
                Thread.Sleep(500);
            }
            Call(server, "OnStop");

            // The lines arrive ordered by invoice number, matching the ORDER BY fphm in the export
            // query.
            Assert.AreEqual(new[] { "A002,-50.00", "A003,-20.50" }, TestData.Uploaded("91330100A").Trim().Split('\n'));
            Assert.AreEqual("B001,-300.00", TestData.Uploaded("91330100B").Trim());
            // With no red-letter invoices, no request is sent, so no file exists for C.
            Assert.IsNull(TestData.Uploaded("91330100C"));

            // 首次执行后写入的标记使再次启动不再是首次：按 PrtInterval 至 PrtIntervalEnd 计时
            server = new PrtServer.PrtServer();
            Call(server, "OnStart", new object[] { new string[0] });
            double interval = TimerInterval();
            Call(server, "OnStop");
            // Later starts use the configured PrtInterval range, which must be at least 600000 ms
            // here.
            Assert.GreaterOrEqual(interval, 600000);
            // The first run has written "1" to the prtclient flag.
            Assert.AreEqual("1", RegisterHelper.GetValue(Registry.LocalMachine, uinvConst.RegStatics, "prtclient", null));
        }

        [Test]
        public void MachineWhoseUploadFailsDoesNotStopTheNext()
        {
            // 税号为空的机器被上传服务器拒绝(400)
            TestData.Seed(new[] { "", "91330100B" }, ",X001,-1.00", "91330100B,B001,-300.00");
            // UploadTask reads the static configuration, so InitConfig must run before it.
            XxfpManager.InitConfig();

            // The empty tax code gets a 400 from UploadServer.exe, which makes WebClient throw;
            // B's file proves the loop went on to the next machine.
            Call(new PrtServer.PrtServer(), "UploadTask", CancellationToken.None);

            Assert.AreEqual("B001,-300.00", TestData.Uploaded("91330100B").Trim());
        }
    }
}
