/*
 * Decides whether the local SQLite ScanImageData table needs rebuilding and performs the rebuild.
 * checkIsUpgrade reads the table's stored CREATE statement from sqlite_master and returns true
 * when the table is absent or its definition lacks ScanNum. upgradeDataBase then drops the table
 * and recreates it with the full column set, discarding any rows it held.
 */
using System;
using System.Linq;
using System.Data.SQLite;
using System.Data;

namespace DataAccess
{
    public class CheckUpgradeInfo : SqliteDataAcess
    {
        public static Boolean upgradeDataBase()
        {
            // Both statements go in one command text, so the drop always runs before the create
            // and the new definition replaces any older one.
            string sql = "DROP TABLE IF EXISTS ScanImageData;" +
                "\r\n" + "CREATE TABLE[ScanImageData] ([Id] VARCHAR(64) NOT NULL, [PaperId] VARCHAR(64) NOT NULL, [SchoolId] VARCHAR(64) NOT NULL, [ClassId] VARCHAR(64) NOT NULL, [TeacherId] VARCHAR(64) NOT NULL, [ImageName] VARCHAR(500), [IsUpload] BOOLEAN DEFAULT 'false', [IsException] BOOLEAN, [Batch] VARCHAR(100), [CreateTime] datetime NOT NULL, [UpdateTime] datetime NOT NULL, [AnswerId] varchar(64), [ScanNum] int (32), [ExamId] varchar(64), [BatchUpLoad] VARCHAR(100), [uploadstate] VARCHAR(50));";
            SQLiteCommand sqlcmd = new SQLiteCommand();
            sqlcmd.CommandText = sql;
            int rows = SQLiteHelper.ExecuteNonQuery(SqliteDataAcess.Connection, sqlcmd, true);

            if (rows < 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        public static Boolean checkIsUpgrade()
        {
            string sql = "select * from sqlite_master where name='ScanImageData' and sql like '%ScanNum%'";
            DataSet ds = SQLiteHelper.ExecuteDataSet(Connection, sql, CommandType.Text);
            // A matching row means the stored schema already mentions ScanNum, so false here means
            // no upgrade is needed.
            if (ds.Tables[0].Rows.Count > 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
