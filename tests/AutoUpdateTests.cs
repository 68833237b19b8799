using System;
using System.Collections;
using System.IO;
using System.Linq;
using AutoUpdate;
using Xunit;

namespace Tests
{
    [Collection("stand-ins")]
    public class AutoUpdateTests
    {
        private readonly ServerFixture server;
        private readonly string program = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string localList;

        public AutoUpdateTests(ServerFixture server)
        {
            this.server = server;
            Directory.CreateDirectory(program);
            // CheckServerConnect reads %Temp%, which Windows always has.
            Environment.SetEnvironmentVariable("Temp", program);
            // An entry such as "a.txt:1.9:" splits into a.txt, 1.9 and an empty path.
            localList = WriteList(program, "a.txt:1.9:", "b.txt:1.0:");
        }

        /// <summary>
        /// An update list naming the stand-in server, with files as "name:version:path".
        /// </summary>
        private string WriteList(string folder, params string[] files)
        {
            int port = server.Port;
            string list = Path.Combine(folder, "UpdateList.xml");
            File.WriteAllText(list, "<AutoUpdater><Url>http://127.0.0.1:" + port + "/update/</Url><ServerIp>127.0.0.1</ServerIp><ServerPort>" + port + "</ServerPort>"
                + "<Application applicationId=\"test\"><Version>1</Version></Application><Files>"
                + string.Concat(files.Select(f => f.Split(':')).Select(f => "<File Name=\"" + f[0] + "\" Ver=\"" + f[1] + "\" path=\"" + f[2] + "\" />"))
                + "</Files><VerInfo>v</VerInfo><EntryPoint>view.exe</EntryPoint></AutoUpdater>");
            return list;
        }

        [Fact]
        public void NewerAndNewFilesAreCopiedIn()
        {
            string published = Path.Combine(server.Root, "update");
            Directory.CreateDirectory(published);
            string serverList = WriteList(published, "a.txt:1.10:", "b.txt:1.0:", "c.txt:1.0:sub\\");
            AppUpdater updater = new AppUpdater();

            Assert.Equal("0", updater.GetUpdateInfo(localList));
            // Two differences are expected. One is a.txt, where the test expects 1.10 to count as
            // newer than 1.9, as versions rather than as decimals. The other is c.txt, which is
            // absent locally. b.txt matches and is left out, and serverXmlFile is read only after
            // GetUpdateInfo.
            Assert.Equal(2, updater.CheckForUpdate(updater.serverXmlFile, localList, out Hashtable files));
            Assert.Equal(new[] { "a.txt", "1.10", "" }, ((string[])files[0]).Take(3));
            Assert.Equal(new[] { "c.txt", "1.0", "sub\\" }, ((string[])files[1]).Take(3));

            // What "Next" downloads into the temporary folder.
            File.WriteAllText(updater.tempUpdatePath + "a.txt", "a 1.1");
            File.WriteAllText(updater.tempUpdatePath + "c.txt", "c 1.0");
            string current = Environment.CurrentDirectory;
            // CurrentDirectory is process-wide, so it is restored in finally even when the
            // assertion fails.
            Environment.CurrentDirectory = program;
            try
            {
                Assert.True(updater.UpdateFile(files, updater.tempUpdatePath));
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }
            Assert.Equal("a 1.1", File.ReadAllText(Path.Combine(program, "a.txt")));
            Assert.Equal("c 1.0", File.ReadAllText(Path.Combine(program, "sub", "c.txt")));
            // After the update, the local list is expected to be a copy of the server's.
            Assert.Equal(File.ReadAllText(serverList), File.ReadAllText(localList));
        }

        [Fact]
        public void MissingListOrServerIsReported()
        {
            Assert.Equal(-1, new AppUpdater().CheckForUpdate(Path.Combine(program, "none.xml"), localList, out Hashtable files));

            // The server is one shared fixture, so it is started again in finally for the tests
            // that run after this one.
            server.Stop();
            try
            {
                Assert.Equal("2", new AppUpdater().GetUpdateInfo(localList));
            }
            finally
            {
                server.Start();
            }
        }
    }
}
