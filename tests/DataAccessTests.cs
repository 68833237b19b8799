/*
 * Tests for LocalServices and CheckUpgradeInfo against the SQLite store. They follow a scan row
 * from saving, through being marked in progress and uploaded, to being reset for a new upload
 * round. Each test works in its own batch, so rows left by other tests in the shared store don't
 * affect its queries.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using DataAccess;
using Model;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The collection shares one ServerFixture, which also creates the store tables, and xUnit does
    /// not run tests in the same collection in parallel.
    /// </summary>
    [Collection("stand-ins")]
    public class DataAccessTests
    {
        private readonly LocalServices services = new LocalServices();
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh batch value.
        /// </summary>
        private readonly string batch = Guid.NewGuid().ToString("N");

        private ScanImageData Sheet(int scanNum, string round, params string[] images)
        {
            return new ScanImageData { ClassId = "c1", TeacherId = "t1", ImageName = new List<string>(images), Batch = batch, ScanNum = scanNum, Answerid = "a1", Examid = "e1", Mode = round };
        }

        [Fact]
        public void UpgradeCreatesTheMissingTable()
        {
            // This drops the table the other tests use, so this test only passes if
            // upgradeDataBase recreates it.
            SQLiteHelper.ExecuteNonQuery(SqliteDataAcess.Connection, new SQLiteCommand("DROP TABLE IF EXISTS ScanImageData"), false);
            Assert.True(CheckUpgradeInfo.checkIsUpgrade());

            Assert.True(CheckUpgradeInfo.upgradeDataBase());
            Assert.False(CheckUpgradeInfo.checkIsUpgrade());
        }

        [Fact]
        public void SavedSheetIsPendingWithItsImages()
        {
            Assert.True(services.SaveScanImageData("p1", "s1", Sheet(1, "r1", "a.jpg", "b.jpg")));

            // A saved row comes back with its image list in the order it was given.
            ScanImageData row = Assert.Single(services.GetScanImageData(batch));
            Assert.Equal(new[] { "a.jpg", "b.jpg" }, row.ImageName);
            Assert.Equal(1, row.ScanNum);
            Assert.Equal("t1", row.TeacherId);
        }

        [Fact]
        public void UploadRoundsMoveRowsOutOfTheLists()
        {
            services.SaveScanImageData("p1", "s1", Sheet(1, "r1", "a.jpg"));
            services.SaveScanImageData("p1", "s1", Sheet(2, "r1", "b.jpg"));
            string[] ids = services.GetScanImageData(batch).OrderBy(r => r.ScanNum).Select(r => r.Id).ToArray();

            // Marking a row in progress takes it out of GetScanImageData, but GetScanImageInfo
            // still lists it until it is marked uploaded.
            Assert.True(services.UpDateuploadstate(ids[0]));
            Assert.Equal(ids[1], Assert.Single(services.GetScanImageData(batch)).Id);
            Assert.Equal(2, services.GetScanImageInfo(batch).Count);

            Assert.True(services.SetScanImageIsUpload(ids[0], 1));
            Assert.Equal(ids[1], Assert.Single(services.GetScanImageInfo(batch)).Id);
            // After the upload, the count for the batch in round "r1" is 1.
            Assert.Equal(1, services.GetUploadImagData(batch, "r1"));

            // The second row's upload fails after it was marked in progress; a new round sends it.
            services.UpDateuploadstate(ids[1]);
            Assert.Empty(services.GetScanImageData(batch));
            // reUploadupdate returns true and puts the stuck row back in the pending list. The
            // count of 1 in "r2" afterwards shows that the row now belongs to that round.
            Assert.True(services.reUploadupdate(batch, "r2"));
            Assert.Equal(ids[1], Assert.Single(services.GetScanImageData(batch)).Id);
            services.SetScanImageIsUpload(ids[1], 1);
            Assert.Equal(1, services.GetUploadImagData(batch, "r2"));
            Assert.Empty(services.GetScanImageInfo(batch));
            // With every row uploaded there is nothing left to reset, so it returns false.
            Assert.False(services.reUploadupdate(batch, "r3"));
        }

        [Fact]
        public void ScanNumIsTheBatchMaximumOrZero()
        {
            // A batch with no rows gives 0, so the next sheet is numbered 1.
            Assert.Equal(0, services.GetScanNumByBatch(batch));
            services.SaveScanImageData("p1", "s1", Sheet(3, "r1", "a.jpg"));
            services.SaveScanImageData("p1", "s1", Sheet(1, "r1", "b.jpg"));
            // The result is the highest ScanNum in the batch (3), not the one saved last.
            Assert.Equal(3, services.GetScanNumByBatch(batch));
        }

        [Fact]
        public void EmptyBatchIsRefused()
        {
            // An empty string and null are both rejected with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => services.GetScanImageData(""));
            Assert.Throws<ArgumentNullException>(() => services.GetScanNumByBatch(null));
        }
    }
}
