using System;
using System.IO;
using AliOSS;
using Utils;
using Xunit;

namespace Tests
{
    [Collection("stand-ins")]
    public class AliOSSTests
    {
        private readonly ServerFixture server;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test writes its images into a fresh
        /// temporary folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public AliOSSTests(ServerFixture server)
        {
            this.server = server;
            Directory.CreateDirectory(folder);
        }

        private string Image(string name)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, "image " + name);
            return path;
        }

        [Fact]
        public void AnswerSheetsGoUnderTheirDatedKeys()
        {
            AliYunOSS oss = new AliYunOSS();
            // The expected key is yyyy/MM/u1/e1/yyyyMMdd_ followed by the file name, taken from
            // the current time.
            string prefix = DateTime.Now.ToString("yyyy/MM") + "/u1/e1/" + DateTime.Now.ToString("yyyyMMdd") + "_";
            foreach (string name in new[] { "a.jpg", "b.jpg" })
            {
                // The second argument is Assert's failure message, so a failed upload shows
                // ErrMsg.
                Assert.True(oss.putAnswerSheetToOSS(Image(name), "u1", "e1"), oss.ErrMsg);
                Assert.Equal(prefix + name, oss.FileUrl);
                Assert.Equal("image " + name, File.ReadAllText(Path.Combine(server.Root, server.Bucket, prefix + name)));
            }
        }

        [Fact]
        public void FailedAnswerSheetGivesItsError()
        {
            AliYunOSS oss = new AliYunOSS("id", "secret", OperateINI.ReadString("SYSTEM", "endpoint", "", true, ""), "", "nosuch");
            Assert.False(oss.putAnswerSheetToOSS(Image("a.jpg"), "u1", "e1"));
            Assert.Contains("NoSuchBucket", oss.ErrMsg);
            Assert.Null(oss.FileUrl);

            oss = new AliYunOSS();
            Assert.False(oss.putAnswerSheetToOSS(Path.Combine(folder, "missing.jpg"), "u1", "e1"));
            Assert.Contains("missing.jpg", oss.ErrMsg);
        }

        [Fact]
        public void PutObjectStoresInTheBucketOfItsType()
        {
            AliYunOSS oss = new AliYunOSS();
            oss.putObject(myAliYunOssUploadObjectType.formal, new MemoryStream(new byte[] { 1, 2, 3 }), "x/obj.bin");
            Assert.Equal("ok", oss.ErrMsg);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(server.Root, server.Bucket, "x/obj.bin")));

            // Here the fourth argument is the existing bucket and the fifth is not; the test
            // expects an oringal upload to land in the existing one.
            oss = new AliYunOSS("id", "secret", OperateINI.ReadString("SYSTEM", "endpoint", "", true, ""), server.Bucket, "nosuch");
            oss.putObject(myAliYunOssUploadObjectType.oringal, new MemoryStream(new byte[] { 1 }), "x/orig.bin");
            Assert.Equal("ok", oss.ErrMsg);
            Assert.Equal(new byte[] { 1 }, File.ReadAllBytes(Path.Combine(server.Root, server.Bucket, "x/orig.bin")));
        }
    }
}
