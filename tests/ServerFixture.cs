using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using AutoUpdate;
using DataAccess;
using Utils;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The stand-in server on the port that config.ini names, serving a new temporary root with
    /// the bucket that config.ini names; and the store.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor, so Root, Bucket and Port are set before
        /// the folder is created and the server started.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
        public readonly string Bucket = OperateINI.ReadString("SYSTEM", "bucket", "", true, "");
        /// <summary>
        /// Only the port of the configured endpoint is used; Start checks for the server on
        /// 127.0.0.1.
        /// </summary>
        public readonly int Port = new Uri(OperateINI.ReadString("SYSTEM", "endpoint", "", true, "")).Port;
        private Process server;

        public ServerFixture()
        {
            // The bucket folder is created before the server starts, so it exists from the first
            // request.
            Directory.CreateDirectory(Path.Combine(Root, Bucket));
            Start();
            // The store, as Shell makes it on load.
            if (CheckUpgradeInfo.checkIsUpgrade())
                CheckUpgradeInfo.upgradeDataBase();
        }

        public void Start()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "bin", "stubs", "StandInServer.exe");
            // Runs the executable under mono with the port and root folder as arguments. Its path
            // is taken relative to the test base directory.
            server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + Port + " \"" + Root + "\"") { UseShellExecute = false });
            // Polls up to 100 times at 100 ms, about ten seconds. If the port never answers, the
            // tests still run.
            for (int i = 0; i < 100 && !IsConnect.CheckServerState("127.0.0.1", Port); i++)
            {
                Thread.Sleep(100);
            }
        }

        public void Stop()
        {
            server.Kill();
            // Waiting for the process to exit after Kill lets a later Start use the port again.
            server.WaitForExit();
        }

        public void Dispose()
        {
            Stop();
        }
    }

    /// <summary>
    /// Links the collection name used by the test classes to this fixture.
    /// </summary>
    [CollectionDefinition("stand-ins")]
    public class StandIns : ICollectionFixture<ServerFixture>
    {
    }
}
