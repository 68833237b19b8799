/*
 * Tests the client's network calls against the server from ServerFixture. HardwareInfo's client
 * report is checked in the interface's log file under the server root. Saved sheets are uploaded
 * through AliYunOSS in the same order as Shell.Upload, and the test then checks the store's counts
 * and the files the server wrote under the bucket.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AliOSS;
using DataAccess;
using Model;
using Utils;
using view;
using Xunit;

namespace Tests
{
    [Collection("stand-ins")]
    public class ViewTests
    {
        private readonly ServerFixture server;

        /// <summary>
        /// xUnit passes in the collection's single fixture, which gives access to its root folder
        /// and bucket.
        /// </summary>
        public ViewTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void ClientInfoReachesTheInterface()
        {
            new HardwareInfo().upgradeInfo("u9");

            // The server logs each call to a file named after the UpgradeInterFace setting plus
            // ".log" in its root; the last line belongs to this call.
            string log = File.ReadAllLines(Path.Combine(server.Root, OperateINI.ReadString("SYSTEM", "UpgradeInterFace", "", true, "") + ".log")).Last();
            // The test host's folder has no UpdateList.xml, so the MachineInfo goes empty.
            Assert.StartsWith("uid=u9 data={\"currentdir\":null,", log);
            // The token's whole JSON is compared exactly.
            Assert.EndsWith("token={\"appid\":\"YOUR_APP_ID\",\"ts\":\"1457450385\",\"sign\":\"YOUR_SIGN\"}", log);
        }

        [Fact]
        public void SavedSheetsGoUpInTheirRound()
        {
            LocalServices services = new LocalServices();
            string batch = Guid.NewGuid().ToString("N"), folder = Path.GetTempPath();
            foreach (string sheet in new[] { "v1", "v2" })
            {
                List<string> images = new List<string> { Path.Combine(folder, sheet + "a.jpg"), Path.Combine(folder, sheet + "b.jpg") };
                // Each file's content is its own path, so no uploaded file is empty.
                images.ForEach(image => File.WriteAllText(image, image));
                // ScanNum is one past the batch maximum, so "v1" gets 1 and "v2" gets 2.
                services.SaveScanImageData("p1", "s1", new ScanImageData { ClassId = "c1", TeacherId = "u9", ImageName = images, Batch = batch, ScanNum = services.GetScanNumByBatch(batch) + 1, Answerid = "a1", Examid = "e9", Mode = "round1" });
            }

            // The upload as Shell runs it.
            AliYunOSS oss = new AliYunOSS();
            // Like Shell, but without the client report and without recording errors.
            foreach (ScanImageData row in services.GetScanImageData(batch))
            {
                // The row is marked in progress before its images are sent.
                services.UpDateuploadstate(row.Id);
                if (row.ImageName.All(image => oss.putAnswerSheetToOSS(image, row.TeacherId, row.Examid)))
                    services.SetScanImageIsUpload(row.Id, 1);
            }

            // Both sheets were saved in "round1", so both count as uploaded in that round.
            Assert.Equal(2, services.GetUploadImagData(batch, "round1"));
            Assert.Empty(services.GetScanImageInfo(batch));
            // Files are stored under bucket/year/month/teacher/exam. The pattern should find all
            // four images of the two sheets.
            Assert.Equal(4, Directory.GetFiles(Path.Combine(server.Root, server.Bucket, DateTime.Now.ToString("yyyy/MM"), "u9", "e9"), "*_v*.jpg").Length);
        }
    }
}
