/*
 * Stores and queries rows of the ScanImageData SQLite table, where each row records a set of
 * scanned image names for one paper, school and batch, with flags for handling, upload and
 * exceptions. SaveScanImageData inserts a row with IsUpload and IsException false and uploadstate
 * "0". The SetScanImageIs* and UpDateuploadstate methods then change that row through its
 * generated Id, and the Get*, count and IsExist* methods list or count rows by paper, school,
 * batch and these flags. Most lookups have a single-school form and a list-of-schools form, which
 * uses a SchoolId IN (...) clause. All SQL runs on the inherited Connection through SQLiteHelper,
 * and string values placed into SQL text pass through EscapeSql first.
 */
using Brarano.Common.Utilities;
using Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace DataAccess
{
    /// <summary>
    /// All members are static and share the Connection inherited from SqliteDataAcess, so every
    /// call works on the same database and the class holds no state of its own.
    /// </summary>
    class ScanImageDataAcess : SqliteDataAcess
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal: O'Neil
        /// becomes O''Neil, which SQLite reads back as O'Neil. A null input returns null.
        /// Concatenation and string.Format turn null into an empty string, so the query then
        /// compares against ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Inserts one row and returns true when the helper reports a positive affected count.
        /// paperId and SchoolId come from the arguments, not from scanImageData. Other exceptions
        /// pass through the catch unchanged.
        /// </summary>
        public static bool SaveScanImageData(string paperId , string SchoolId , ScanImageData scanImageData )
        {

            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                // The insert has no column list, so the sixteen placeholders are matched to the
                // table's columns by position. Their order must follow the table's column order,
                // and the table must have exactly that many columns.
                cmd.CommandText = "insert into ScanImageData values(@Id,@PaperId,@SchoolId,@ClassId,@TeacherId,@ImageName,@IsUpload,@IsException,@Batch,@CreateTime,@UpdateTime,@AnswerId,@ScanNum,@ExamId,@BatchUpLoad,@uploadstate);";
                // Values are assigned by array index below, so entry i must stay the parameter for
                // placeholder i. Reordering either list without the other shifts every value into
                // the wrong column.
                SQLiteParameter[] parameters = {
                    new SQLiteParameter("@Id", DbType.String),
                    new SQLiteParameter("@PaperId", DbType.String),
                    new SQLiteParameter("@SchoolId", DbType.String),
                    new SQLiteParameter("@ClassId", DbType.String),
                    new SQLiteParameter("@TeacherId", DbType.String),
                    new SQLiteParameter("@ImageName", DbType.String),
                    new SQLiteParameter("@IsUpload", DbType.Boolean),
                    new SQLiteParameter("@IsException", DbType.Boolean),
                    new SQLiteParameter("@Batch", DbType.String),
                    new SQLiteParameter("@CreateTime", DbType.DateTime),
                    new SQLiteParameter("@UpdateTime", DbType.DateTime),
                    new SQLiteParameter("@AnswerId",DbType.String),
                    new SQLiteParameter("@ScanNum",DbType.String),
                         new SQLiteParameter("@ExamId",DbType.String),
                         new SQLiteParameter("@BatchUpLoad",DbType.String),
                     new SQLiteParameter("@uploadstate",DbType.String)
                   };
                // A fresh GUID in "D" format (36 characters with hyphens) becomes the row Id.
                // SetScanImageIsHandle, SetScanImageIsUpload, SetScanImageIsException and
                // UpDateuploadstate later locate the row by this exact string.
                parameters[0].Value = Guid.NewGuid().ToString("D");
                parameters[1].Value = paperId;
                parameters[2].Value = SchoolId;
                parameters[3].Value = scanImageData.ClassId;
                parameters[4].Value = scanImageData.TeacherId;
                // The list of image names is stored as JSON text. The readers below parse it back
                // with ParseFormByJson<List<string>>, so both sides must keep the same format.
                parameters[5].Value = JSONHelper.GetJSON<List<string>>(scanImageData.ImageName);
                // New rows start not uploaded and not flagged as an exception. This makes them
                // visible to the IsUpload = 0 queries such as GetScanImageData and
                // GetScanImageInfo.
                parameters[6].Value = false;
                parameters[7].Value = false;
                parameters[8].Value = scanImageData.Batch;
                // Both timestamps are local time in the sortable "s" pattern yyyy-MM-ddTHH:mm:ss.
                // They come from two separate Now calls, so they can differ by a tick. The update
                // methods later write UpdateTime through datetime('now','localtime'), which uses a
                // space instead of the T.
                parameters[9].Value = System.DateTime.Now.ToString("s");
                parameters[10].Value = System.DateTime.Now.ToString("s");
                parameters[11].Value = scanImageData.Answerid;
                parameters[12].Value = scanImageData.ScanNum;
                parameters[13].Value = scanImageData.Examid;
                // scanImageData.Mode is stored in the BatchUpLoad column. GetUploadImagData
                // filters on that column, and reUploadupdate overwrites it for rows that are not
                // yet uploaded.
                parameters[14].Value = scanImageData.Mode;
                // uploadstate starts as "0", so GetScanImageData(batch) returns the row until
                // SetScanImageIsUpload or UpDateuploadstate sets it to '1'.
                parameters[15].Value = "0";


                // cmd only carries the SQL text and its default CommandType (Text). The parameter
                // array is passed to the helper separately, not through cmd.Parameters.
                if (SQLiteHelper.ExecuteNonQuery(Connection,cmd.CommandText,cmd.CommandType,parameters) >0)
                {
                    return true;
                }
                return false;
                
            }
            catch (Exception )
            {
                throw;
            } 
        }

        /// <summary>
        /// Lists the not-yet-uploaded rows of one paper and school. type 0 selects rows with
        /// IsHandle = 0. Any other type value selects rows with IsHandle = 1, which are handled but
        /// still waiting for upload. No match gives an empty list, not null.
        /// </summary>
        public static List<ScanImageData> GetScanImageData(string paperId , string schoolId , int type)
        {
            // Both ids are checked before the database is touched, and an empty string is rejected
            // the same as null.
            if (string.IsNullOrEmpty(paperId))
            {
                throw new ArgumentNullException("paperId");
            }
            if (string.IsNullOrEmpty(schoolId))
            {
                throw new ArgumentNullException("schoolId");
            }
            // The reader is declared outside the try so that finally can close it, including when
            // a row fails to parse partway through the loop.
            System.Data.Common.DbDataReader dr = null;
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                List<ScanImageData> lstScanImageData = new List<ScanImageData>();
                // The two queries differ only in the IsHandle value. Both require IsUpload = 0 and
                // filter by the same paper and school.
                if (type == 0)
                {
                    cmd.CommandText = "select Id,ImageName,IsHandle,IsUpload,ImageInfo,Batch,ExamId,ScanNum from ScanImageData where PaperId = '" + EscapeSql(paperId) + "' and IsHandle = 0 and IsUpload = 0 and SchoolId = '" + EscapeSql(schoolId) + "'";
                }
                else
                {
                    cmd.CommandText = "select Id,ImageName,IsHandle,IsUpload,ImageInfo,Batch,ExamId,ScanNum from ScanImageData where PaperId = '" + EscapeSql(paperId) + "' and IsHandle = 1 and IsUpload = 0 and SchoolId = '" + EscapeSql(schoolId) + "'";
                }
                dr = SQLiteHelper.ExecuteReader(Connection, cmd);
                // The variable is reused, but a new object is created on every row, so each list
                // entry is a separate instance.
                ScanImageData scanImageData = null;
                while (dr.Read())
                {
                    scanImageData = new ScanImageData();
                    scanImageData.Id = dr["Id"].ToString();
                    // ImageName and ImageInfo hold JSON array text. ImageName is written as JSON
                    // at insert, and ImageInfo is whatever SetScanImageIsHandle stored, so both
                    // are parsed back into string lists here.
                    scanImageData.ImageName = JSONHelper.ParseFormByJson<List<string>>(dr["ImageName"].ToString());
                    scanImageData.Batch = dr["Batch"].ToString();
                    // Convert.ToBoolean accepts the stored 0/1 integer, so IsUpload is true only
                    // for a nonzero value.
                    scanImageData.IsUpload = Convert.ToBoolean(dr["IsUpload"]);
                    scanImageData.ImageInfo = JSONHelper.ParseFormByJson<List<string>>(dr["ImageInfo"].ToString());
                   scanImageData.Examid = dr["ExamId"].ToString();
                    // ScanNum goes through ToString and int.Parse. A NULL ScanNum yields "" and
                    // throws FormatException, which reaches the caller after finally closes the
                    // reader.
                    scanImageData.ScanNum = int.Parse(dr["ScanNum"].ToString());
                    lstScanImageData.Add(scanImageData);
                }
                return lstScanImageData;
            }
            catch (Exception )
            {
                throw;
            }
            finally
            {
                if(dr  != null)
                {
                    dr.Close();
                }
              
            }

        }

        /// <summary>
        /// This is the multi-school form of the query above: the rows of the listed schools.
        /// </summary>
        public static List<ScanImageData> GetScanImageData( string paperId, List<string> schoolIds, int type)
        {
            if (string.IsNullOrEmpty(paperId))
            {
                throw new ArgumentNullException("paperId");
            }
            // An empty list is rejected like null, so the IN clause built below always has at
            // least one entry.
            if (schoolIds == null || schoolIds.Count == 0)
            {
                throw new ArgumentNullException("schoolIds");
            }
            System.Data.Common.DbDataReader dr = null;
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                List<ScanImageData> lstScanImageData = new List<ScanImageData>();
                // The type works as in the single-school overload: 0 selects unhandled rows and
                // any other value selects handled ones, both restricted to IsUpload = 0.
                if (type == 0)
                {
                    cmd.CommandText = string.Format("select Id,ImageName,IsHandle,IsUpload,ImageInfo,Batch,ExamId,ScanNum from ScanImageData where PaperId = '{0}' and IsHandle = 0 and IsUpload = 0",EscapeSql(paperId));
                }
                else
                {
                    cmd.CommandText = string.Format("select Id,ImageName,IsHandle,IsUpload,ImageInfo,Batch,ExamId,ScanNum  from ScanImageData where PaperId = '{0}' and IsHandle = 1 and IsUpload = 0", EscapeSql(paperId));
                }
                // Builds one named parameter per school. For ["a","b"] the text gains " and
                // SchoolId in (@SchoolId0,@SchoolId1)", and the loop binds @SchoolId0 = "a" and
                // @SchoolId1 = "b". The index from Select and the loop index must produce the same
                // names.
                cmd.CommandText += " and SchoolId in (" + string.Join(",", schoolIds.Select((sch, index) => "@SchoolId" + index).ToArray()) + ")";
                for (int index = 0; index < schoolIds.Count; index++)
                {
                    cmd.Parameters.AddWithValue("@SchoolId" + index, schoolIds[index]);
                }
                // ExecuteReader receives the whole command object, so the school parameters added
                // to cmd.Parameters go with it.
                dr = SQLiteHelper.ExecuteReader(Connection, cmd);
                ScanImageData scanImageData = null;
                while (dr.Read())
                {
                    scanImageData = new ScanImageData();
                    scanImageData.Id = dr["Id"].ToString();
                    scanImageData.ImageName = JSONHelper.ParseFormByJson<List<string>>(dr["ImageName"].ToString());
                    scanImageData.Batch = dr["Batch"].ToString();
                    scanImageData.IsUpload = Convert.ToBoolean(dr["IsUpload"]);
                    scanImageData.ImageInfo = JSONHelper.ParseFormByJson<List<string>>(dr["ImageInfo"].ToString());
                    scanImageData.Examid = dr["ExamId"].ToString();
                    scanImageData.ScanNum = int.Parse(dr["ScanNum"].ToString());
                    lstScanImageData.Add(scanImageData);
                }
                return lstScanImageData;
            }
            catch (Exception )
            {
                throw;
            }
            finally
            {
                if(dr  != null)
                {
                    dr.Close();
                }
            }
        }
        /// <summary>
        /// Returns the rows of a batch that still need uploading: IsUpload = 0 and uploadstate = 0.
        /// It loads the extra class, teacher, answer and paper ids that the other list queries
        /// leave out.
        /// </summary>
        public static List<ScanImageData> GetScanImageData(string batch)
        {
            if (string.IsNullOrEmpty(batch))
            {
                throw new ArgumentNullException("batch");
            }
            // This variant reads through a DataSet rather than a live reader, so the finally block
            // has nothing to close.
            SQLiteCommand cmd = new SQLiteCommand();
            try
            {
                List<ScanImageData> lstScanImageData = new List<ScanImageData>();
                // Rows leave this result once SetScanImageIsUpload or UpDateuploadstate sets
                // uploadstate to '1'. They come back when reUploadupdate resets it to '0' while
                // IsUpload is still 0.
                cmd.CommandText = string.Format("select Id,classid,teacherid,answerid,paperid,ImageName,Batch,ExamId,ScanNum from ScanImageData where  Batch='{0}' and IsUpload=0 and uploadstate=0", EscapeSql(batch));
                DataSet ds = SQLiteHelper.ExecuteDataSet(Connection, cmd.CommandText, CommandType.Text);
                ScanImageData scanImageData = null;
                // Tables[0] is the single result set of the one select statement.
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    scanImageData = new ScanImageData();
                    scanImageData.Id = dr["Id"].ToString();
                    scanImageData.ClassId = dr["classid"].ToString();
                    scanImageData.Batch = dr["Batch"].ToString();
                    scanImageData.TeacherId = dr["teacherid"].ToString();
                    scanImageData.Answerid = dr["answerid"].ToString();
                    scanImageData.Paperid = dr["paperid"].ToString();
                    scanImageData.ImageName = JSONHelper.ParseFormByJson<List<string>>(dr["ImageName"].ToString());
                    scanImageData.Examid = dr["ExamId"].ToString();
                    // As in the other readers, a NULL or non-numeric ScanNum makes int.Parse
                    // throw.
                    scanImageData.ScanNum = int.Parse(dr["ScanNum"].ToString());
                    lstScanImageData.Add(scanImageData);
                }
                return lstScanImageData;
            }
            catch (Exception )
            {
                throw;
            }
            finally
            {
            }

        }

                /// <summary>
                /// Lists a batch's not-uploaded rows without checking uploadstate. A row marked
                /// only by UpDateuploadstate still appears here, although GetScanImageData(batch)
                /// leaves it out. batchid is not checked: null becomes an empty literal and matches
                /// only rows whose Batch is ''.
                /// </summary>
                public static List<ScanImageData> GetScanImageInfo(string batchid)
        {
            // The reader is declared before the try so finally can close it whether or not the
            // loop completes.
            System.Data.Common.DbDataReader dr = null;
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                List<ScanImageData> lstScanImageData = new List<ScanImageData>();
                cmd.CommandText = string.Format("select Id,ImageName,Batch,ExamId,ScanNum from ScanImageData where  Batch='{0}' and IsUpload=0", EscapeSql(batchid));
                dr = SQLiteHelper.ExecuteReader(Connection, cmd);
                ScanImageData scanImageData = null;
                while (dr.Read())
                {
                    scanImageData = new ScanImageData();
                    scanImageData.Id = dr["Id"].ToString();
                  
                    scanImageData.ImageName = JSONHelper.ParseFormByJson<List<string>>(dr["ImageName"].ToString());
                    scanImageData.Batch = dr["Batch"].ToString();
                    scanImageData.Examid = dr["ExamId"].ToString();
                    scanImageData.ScanNum = int.Parse(dr["ScanNum"].ToString());
                    lstScanImageData.Add(scanImageData);
                }
                return lstScanImageData;
            }
            catch (Exception )
            {
                throw;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                }
            }


        }

           /// <summary>
        /// 查询扫描的图片信息
        /// </summary>
        /// <param name="paperId"></param>
        /// <param name="schoolIds"></param>
        /// <param name="batch"></param>
        /// <returns></returns>
        public static List<ScanImageData> GetScanImageData(string paperId,List<string> schoolIds,  string batch)
        {
            // All three arguments are required. An empty school list is treated the same as null.
            if (string.IsNullOrEmpty(paperId))
            {
                throw new ArgumentNullException("paperId");
            }
            if (schoolIds == null || schoolIds.Count == 0)
            {
                throw new ArgumentNullException("schoolIds");
            }

            if (string.IsNullOrEmpty(batch))
            {
                throw new ArgumentNullException("batch");
            }
        System.Data.Common.DbDataReader dr = null;
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                List<ScanImageData> lstScanImageData = new List<ScanImageData>();
                // This query does not filter on IsHandle, IsUpload or IsException, so it returns
                // every row of the batch for those schools in any state. The schools are quoted
                // inline: ["a","b"] becomes 'a','b', each escaped.
                cmd.CommandText = string.Format("select Id,PaperId,SchoolId,ImageName,Batch,ExamId,ScanNum from ScanImageData where PaperId ='{0}' and SchoolId in ({1}) and Batch='{2}'",EscapeSql(paperId),string.Join(",",schoolIds.Select(sch => string.Format("'{0}'",EscapeSql(sch))).ToArray()),EscapeSql(batch));
                dr = SQLiteHelper.ExecuteReader(Connection, cmd);
                ScanImageData scanImageData = null;
                while (dr.Read())
                {
                    scanImageData = new ScanImageData();
                    scanImageData.Id = dr["Id"].ToString();
                    // Only Id, ImageName, Batch, ExamId and ScanNum are copied, although PaperId
                    // and SchoolId are also selected.
                    scanImageData.ImageName = JSONHelper.ParseFormByJson<List<string>>(dr["ImageName"].ToString());
                    scanImageData.Batch = dr["Batch"].ToString();
                    scanImageData.Examid = dr["ExamId"].ToString();
                    scanImageData.ScanNum = int.Parse(dr["ScanNum"].ToString());
                    lstScanImageData.Add(scanImageData);
                }
                return lstScanImageData;
            }
            catch (Exception )
            {
                throw;
            }
            finally
            {
                if(dr  != null)
                {
                    dr.Close();
                }
            }
        }

        /// <summary>
        /// 查询扫描的图片信息数量
        /// </summary>
        /// <param name="paperId"></param>
        /// <param name="schoolId"></param>
        /// <param name="batch"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static int GetScanImageDataNum(string paperId , string schoolId ,string batch , int type)
        {
            if (string.IsNullOrEmpty(paperId))
            {
                throw new ArgumentNullException("paperId");
            }
            if (string.IsNullOrEmpty(schoolId))
            {
                throw new ArgumentNullException("schoolId");
            }
            try
            {    SQLiteCommand cmd = new SQLiteCommand();
                // type 0 counts every row of the batch regardless of flags, unlike the list
                // query's type 0, which also requires IsHandle = 0 and IsUpload = 0. Other type
                // values count handled rows that are not yet uploaded. batch is not checked, so
                // null becomes ''.
                if (type == 0)
                {
                    cmd.CommandText = "select count(Id) from ScanImageData where PaperId = '" + EscapeSql(paperId) + "' and Batch = '" + EscapeSql(batch)  +  "' and SchoolId = '" + EscapeSql(schoolId) + "'";
                }
                else
                {
                    cmd.CommandText = "select  count(Id) from ScanImageData where PaperId = '" + EscapeSql(paperId) + "' and IsHandle = 1 and IsUpload = 0 and Batch = '" + EscapeSql(batch) + "' and SchoolId = '" + EscapeSql(schoolId) + "'";
                }
                // count(Id) always yields one row, so an unmatched filter gives 0. Convert.ToInt32
                // narrows SQLite's 64-bit count to int.
                return Convert.ToInt32(SQLiteHelper.ExecuteScalar(Connection, cmd));
            }
            catch (Exception )
            {
                throw;
            }
        }

        /// <summary>
        /// This is the multi-school count. Like the list query, it filters with SchoolId IN (...).
        /// </summary>
        public static int GetScanImageDataNum( string paperId, List<string> schoolIds, string batch,  int type)
        {
            if (string.IsNullOrEmpty(paperId))
            {
                throw new ArgumentNullException("paperId");
            }
            if (schoolIds == null || schoolIds.Count == 0)
            {
                throw new ArgumentNullException("schoolIds");
            }
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                // The branches mirror the single-school count: type 0 counts all rows of the
                // batch, and other values count handled rows that are not yet uploaded.
                if (type == 0)
                {
                    // Each school id is escaped and wrapped in quotes, then joined with commas, so
                    // ["a","b"] becomes SchoolId in ('a','b').
                    cmd.CommandText = string.Format("select count(Id) from ScanImageData where PaperId = '{0}' and Batch = '{1}' and SchoolId in ({2})" , EscapeSql(paperId) , EscapeSql(batch) ,string.Join("," , schoolIds.Select(sch => string.Format("'{0}'",EscapeSql(sch))).ToArray()));
                }
                else
                {
                    cmd.CommandText = string.Format("select  count(Id) from ScanImageData where PaperId = '{0}' and IsHandle = 1 and IsUpload = 0 and Batch = '{1}' and SchoolId in ({2})",EscapeSql(paperId),EscapeSql(batch), string.Join(",", schoolIds.Select(sch => string.Format("'{0}'", EscapeSql(sch))).ToArray()));
                }
                return Convert.ToInt32(SQLiteHelper.ExecuteScalar(Connection, cmd));
            }
            catch (Exception )
            {
                throw;
            }
        }

        /// <summary>
        /// Marks a row handled with status and stores imageInfo and imageName as given. It returns
        /// true when a row with that Id was updated and false when none exists. The readers parse
        /// both columns as JSON arrays, so callers should pass serialized list text. A status of 1
        /// is what the handled-row queries select.
        /// </summary>
        public static bool SetScanImageIsHandle(string id , int status, string imageInfo ,string imageName)
        {
            if (string.IsNullOrEmpty(id)){
                throw new ArgumentNullException("id");
            }
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                // status is an int and is written unquoted. UpdateTime is set by SQLite in local
                // time as yyyy-MM-dd HH:MM:SS.
                cmd.CommandText = "update ScanImageData set IsHandle =  " + status + ",ImageInfo = '" + EscapeSql(imageInfo) + "',ImageName = '" + EscapeSql(imageName) +"' ,UpdateTime = datetime('now','localtime')" + " where Id = '" + EscapeSql(id) + "'";
                if (SQLiteHelper.ExecuteNonQuery(Connection,cmd ,true) > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception )
            {
                throw;
            }
        }

        /// <summary>
        /// Besides setting IsUpload, this also sets uploadstate to '1', so the row leaves
        /// GetScanImageData(batch) whatever status is passed. With status 1 the row counts toward
        /// GetScanImageDataIsUpoadNum and GetUploadImagData.
        /// </summary>
        public static bool SetScanImageIsUpload(string id, int status)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException("id");
            }
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                // BatchUpLoad is left unchanged, so an uploaded row keeps the value it had when
                // uploaded, and reUploadupdate no longer touches it.
                cmd.CommandText = "update ScanImageData set IsUpload =  " + status + ",UpdateTime = datetime('now','localtime'),uploadstate =  '1'" + " where Id = '" + EscapeSql(id) + "'";
                if (SQLiteHelper.ExecuteNonQuery(Connection, cmd, true) > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception )
            {
                throw;
            }
        }

        /// <summary>
        /// Sets IsException to status. A value of 1 makes the row count for IsExistException (if
        /// not uploaded) and IsExistImageContentException. ResetException and
        /// ResetImageContentException set it back to 0.
        /// </summary>
        public static bool SetScanImageIsException(string id, int status)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException("id");
            }
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.CommandText = "update ScanImageData set IsException =  " + status + ",UpdateTime = datetime('now','localtime')" + " where Id = '" + EscapeSql(id) + "'";
                if (SQLiteHelper.ExecuteNonQuery(Connection, cmd, true) > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception )
            {
                throw;
            }
        }


        /// <summary>
        /// Counts every row of the paper and school, whatever its flags or batch.
        /// </summary>
        public static int GetScanImageDataNum(string paperId, string schoolId)
        {
            if (string.IsNullOrEmpty(paperId))
            {
                throw new ArgumentNullException("paperId");
            }
            if (string.IsNullOrEmpty(schoolId))
            {
                throw new ArgumentNullException("schoolId");
            }
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                  cmd.CommandText ="select count(Id) from ScanImageData where   PaperId = '" + EscapeSql(paperId) + "'  and SchoolId = '" + EscapeSql(schoolId) + "'";
                return Convert.ToInt32(SQLiteHelper.ExecuteScalar(Connection, cmd));
            }
            catch (Exception )
            {
                throw;
            }
        }

        /// <summary>
        /// Same total count across several schools, with the ids quoted inline in the IN list.
        /// </summary>
        public static int GetScanImageDataNum( string paperId,List<string> schoolIds)
        {
            if (string.IsNullOrEmpty(paperId))
            {
                throw new ArgumentNullException("paperId");
            }
            if (schoolIds == null || schoolIds.Count == 0)
            {
                throw new ArgumentNullException("schoolIds");
            }
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.CommandText = string.Format("select count(Id) from ScanImageData where   PaperId = '{0}' and SchoolId in ({1})",EscapeSql(paperId),string.Join("," , schoolIds.Select(sch => string.Format("'{0}'" , EscapeSql(sch))).ToArray()));
                return Convert.ToInt32(SQLiteHelper.ExecuteScalar(Connection, cmd));
            }
            catch (Exception )
            {
                throw;
            }
        }

        /// <summary>
        /// Counts rows that are both uploaded and handled. Compared with
        /// GetScanImageDataNum(paperId, schoolId), it gives progress: 10 rows in total and 7 here
        /// means 3 are still pending.
        /// </summary>
        public static int GetScanImageDataIsUpoadNum(string paperId, string schoolId)
        {
            if (string.IsNullOrEmpty(paperId))
            {
                throw new ArgumentNullException("paperId");
            }
            if (string.IsNullOrEmpty(schoolId))
            {
                throw new ArgumentNullException("schoolId");
            }
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.CommandText = "select count(Id) from ScanImageData where   PaperId = '" + EscapeSql(paperId) + "'  and IsUpload = 1  and IsHandle = 1 and SchoolId = '" + EscapeSql(schoolId) + "'";
                return Convert.ToInt32(SQLiteHelper.ExecuteScalar(Connection, cmd));
            }
            catch (Exception )
            {
                throw;
            }
        }

        /// <summary>
        /// List form of the uploaded-and-handled count. An empty or null list throws before any SQL
        /// is built.
        /// </summary>
        public static int GetScanImageDataIsUpoadNum( string paperId,List<string> schoolIds)
        {
            if (string.IsNullOrEmpty(paperId))
            {
                throw new ArgumentNullException("paperId");
            }
            if (schoolIds == null || schoolIds.Count == 0)
            {
                throw new ArgumentNullException("schoolId");
            }
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.CommandText = string.Format("select count(Id) from ScanImageData where   PaperId = '{0}' and IsUpload = 1  and IsHandle = 1 and SchoolId in ({1}) ", EscapeSql(paperId) ,string.Join("," , schoolIds.Select(sch => string.Format("'{0}'" , EscapeSql(sch))).ToArray()));
                return Convert.ToInt32(SQLiteHelper.ExecuteScalar(Connection, cmd));
            }
            catch (Exception )
            {
                throw;
            }
        }

        /// <summary>
        /// 图片是否有异常
        /// </summary>
        /// <returns></returns>
        public static bool IsExistException(string paperId,string schoolId)
        {
            // Reports whether any not-yet-uploaded row of the paper and school is flagged as an
            // exception. Rows already uploaded are ignored, unlike in
            // IsExistImageContentException.
            if (string.IsNullOrEmpty(paperId)){
                throw new ArgumentNullException("paperId");
            }
            if (string.IsNullOrEmpty(schoolId))
            {
                throw new ArgumentNullException("schoolId");
            }
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.CommandText = "select count(Id) from ScanImageData where IsException = 1 and  PaperId = '" + EscapeSql(paperId) + "' and IsUpload = 0 and SchoolId = '" + EscapeSql(schoolId) + "'";
                // A count above zero means at least one such row, so a single flagged row is
                // enough for true.
                return (Convert.ToInt32(SQLiteHelper.ExecuteScalar(Connection, cmd)) > 0);
            }
            catch (Exception )
            {

                throw;
            }
        }

        /// <summary>
        /// Clears the exception flag only on rows that are not yet uploaded, matching the set that
        /// IsExistException inspects. Nothing is returned, so the caller cannot tell how many rows
        /// changed.
        /// </summary>
        public static void ResetException(string paperId, string schoolId)
        {
            if (string.IsNullOrEmpty(paperId))
            {
                throw new ArgumentNullException("paperId");
            }
            if (string.IsNullOrEmpty(schoolId))
            {
                throw new ArgumentNullException("schoolId");
            }
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.CommandText = "update ScanImageData set IsException = 0 where PaperId = '"+EscapeSql(paperId) +"' and  IsUpload = 0 and SchoolId = '"+EscapeSql(schoolId)+"'";
                SQLiteHelper.ExecuteNonQuery(Connection, cmd, true);
            }
            catch (Exception )
            {
                
                throw;
            }
        }

        /// <summary>
        /// Checks for an uploaded, handled row whose ImageName text equals imageName exactly. The
        /// column holds whatever was last written: JSON from SaveScanImageData or the text passed
        /// to SetScanImageIsHandle. imageName must therefore be in that same form. It is not
        /// checked, and null becomes ''.
        /// </summary>
        public static bool IsExistImageData(string paperId , string schoolId , string imageName)
        {
            if (string.IsNullOrEmpty(paperId))
            {
                throw new ArgumentNullException("paperId");
            }
            if (string.IsNullOrEmpty(schoolId))
            {
                throw new ArgumentNullException("schoolId");
            }
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.CommandText = "Select count(Id) from ScanImageData where PaperId = '" + EscapeSql(paperId) + "' and  IsUpload = 1 and IsHandle=1 and SchoolId = '" + EscapeSql(schoolId) + "' and ImageName= '" + EscapeSql(imageName) + "'";
                if (Convert.ToInt32(SQLiteHelper.ExecuteScalar(Connection, cmd)) > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception )
            {
                
                throw;
            }
        }

        /// <summary>
        /// Deletes every row of one batch for a paper and school, whatever its flags. It then runs
        /// VACUUM, which rebuilds the whole database file to release the freed space. There is no
        /// try block, so failures go straight to the caller.
        /// </summary>
        public static void DeleteBatchData( string PaperId, string SchoolId, string Batch)
        {
            if (string.IsNullOrEmpty(PaperId))
            {
                throw new ArgumentNullException("PaperId");
            }
            if (string.IsNullOrEmpty(SchoolId))
            {
                throw new ArgumentNullException("SchoolId");
            }
            if (string.IsNullOrEmpty(Batch))
            {
                throw new ArgumentNullException("Batch");
            }
            // The delete and the VACUUM are separate commands. VACUUM acts on the entire database,
            // not only this table, so its cost grows with the file.
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = string.Format("DELETE FROM ScanImageData where PaperId='{0}' and SchoolId='{1}' and Batch='{2}'",EscapeSql(PaperId),EscapeSql(SchoolId),EscapeSql(Batch));
            SQLiteHelper.ExecuteNonQuery(Connection,command,true);
            SQLiteCommand vacuum = new SQLiteCommand();
            vacuum.CommandText = "VACUUM";
            SQLiteHelper.ExecuteNonQuery(Connection,vacuum,false);
        }

        /// <summary>
        /// Same delete across several schools. The ids are quoted inline, and the whole database is
        /// vacuumed afterwards.
        /// </summary>
        public static void DeleteBatchData( string PaperId, List<string> SchoolIds, string Batch)
        {
            if (string.IsNullOrEmpty(PaperId))
            {
                throw new ArgumentNullException("PaperId");
            }
            if (SchoolIds == null || SchoolIds.Count == 0)
            {
                throw new ArgumentNullException("SchoolIds");
            }
            if (string.IsNullOrEmpty(Batch))
            {
                throw new ArgumentNullException("Batch");
            }
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = string.Format("DELETE FROM ScanImageData where PaperId='{0}' and SchoolId in ({1}) and Batch='{2}'", EscapeSql(PaperId), string.Join(",",SchoolIds.Select(sch => string.Format("'{0}'" , EscapeSql(sch))).ToArray()), EscapeSql(Batch));
            SQLiteHelper.ExecuteNonQuery(Connection, command, true);
            SQLiteCommand vacuum = new SQLiteCommand();
            vacuum.CommandText = "VACUUM";
            SQLiteHelper.ExecuteNonQuery(Connection, vacuum, false);
        }

        /// <summary>
        /// Reports whether any row of the paper and school is flagged as an exception, including
        /// rows already uploaded.
        /// </summary>
        public static bool IsExistImageContentException(string paperId, string schoolId)
        {
            if (string.IsNullOrEmpty(paperId))
            {
                throw new ArgumentNullException("paperId");
            }
            if (string.IsNullOrEmpty(schoolId))
            {
                throw new ArgumentNullException("schoolId");
            }


            try
            {
                SQLiteCommand command = new SQLiteCommand();
                command.CommandText = string.Format("select count(Id) from ScanImageData where paperid='{0}' and SchoolId = '{1}' and IsException = 1", EscapeSql(paperId), EscapeSql(schoolId));
                if (Convert.ToInt32(SQLiteHelper.ExecuteScalar(Connection, command)) > 0) return true;
                return false;
            }
            catch (Exception )
            {

                throw;
            }
        }

        /// <summary>
        /// List form of the exception check. One flagged row in any listed school makes it return
        /// true.
        /// </summary>
        public static bool IsExistImageContentException(string paperId, List<string> schoolIds)
        {
            if (string.IsNullOrEmpty(paperId))
            {
                throw new ArgumentNullException("paperId");
            }
            if (schoolIds == null || schoolIds.Count == 0)
            {
                throw new ArgumentNullException("schoolIds");
            }


            try
            {
                SQLiteCommand command = new SQLiteCommand();
                command.CommandText = string.Format("select count(Id) from ScanImageData where paperid='{0}' and SchoolId  in ({1}) and IsException = 1", EscapeSql(paperId) , string.Join("," , schoolIds.Select(sch => string.Format("'{0}'" , EscapeSql(sch))).ToArray()));
                if (Convert.ToInt32(SQLiteHelper.ExecuteScalar(Connection, command)) > 0) return true;
                return false;
            }
            catch (Exception )
            {

                throw;
            }
        }
     

        /// <summary>
        /// Clears IsException on every row of the paper and school, uploaded or not. SQLite counts
        /// every row the WHERE matched, even ones already 0, so this returns false only when the
        /// paper and school have no rows at all.
        /// </summary>
        public static bool ResetImageContentException(string paperId, string schoolId)
        {
            if (string.IsNullOrEmpty(paperId))
            {
                throw new ArgumentNullException("paperId");
            }
            if (string.IsNullOrEmpty(schoolId))
            {
                throw new ArgumentNullException("schoolId");
            }


            try
            {
                SQLiteCommand command = new SQLiteCommand();
                command.CommandText = string.Format("update ScanImageData set IsException=0  where paperid='{0}' and SchoolId = '{1}'",EscapeSql(paperId),EscapeSql(schoolId));
                if (SQLiteHelper.ExecuteNonQuery(Connection,command,true) > 0) return true;
                return false;
            }
            catch (Exception )
            {

                throw;
            }
        }

        /// <summary>
        /// List form of the full reset. It returns true when any listed school has a row for the
        /// paper.
        /// </summary>
        public static bool ResetImageContentException(string paperId, List<string> schoolIds)
        {
            if (string.IsNullOrEmpty(paperId))
            {
                throw new ArgumentNullException("paperId");
            }
            if (schoolIds == null || schoolIds.Count == 0)
            {
                throw new ArgumentNullException("schoolIds");
            }


            try
            {
                SQLiteCommand command = new SQLiteCommand();
                command.CommandText = string.Format("update ScanImageData set IsException=0  where paperid='{0}' and SchoolId in  ({1})", EscapeSql(paperId), string.Join("," , schoolIds.Select(sch => string.Format("'{0}'" , EscapeSql(sch))).ToArray()));
                if (SQLiteHelper.ExecuteNonQuery(Connection, command, true) > 0) return true;
                return false;
            }
            catch (Exception )
            {

                throw;
            }
        }

        /// <summary>
        /// With no paperId, or an empty one, this deletes every row in the table. Otherwise it
        /// deletes only that paper's rows. VACUUM then compacts the database file in both cases.
        /// </summary>
        public static void RemoveData(string paperId = null)
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "DELETE FROM ScanImageData" ;
            // Null and the empty string are both treated as "no filter", so RemoveData("") clears
            // the whole table.
            if (paperId != null && !"".Equals(paperId))
            {
                command.CommandText += " WHERE PaperId = '" + EscapeSql(paperId) + "'";
            }
            SQLiteHelper.ExecuteNonQuery(Connection, command, true);
            SQLiteCommand vacuum = new SQLiteCommand();
            vacuum.CommandText = "VACUUM";
            SQLiteHelper.ExecuteNonQuery(Connection, vacuum, false);
        }

        /// <summary>
        /// Returns the highest ScanNum recorded for the batch, or 0 when the batch has no rows. For
        /// rows with 1, 2 and 3 it returns 3.
        /// </summary>
        public static int GetScanNumByBatch(string batch)
        {
            int num = 0;
            if (string.IsNullOrEmpty(batch))
            {
                throw new ArgumentNullException("batch");
            }
            try
            {
                SQLiteCommand command = new SQLiteCommand();
                // max over no rows is NULL, and ifnull turns that into 0. The DBNull check below
                // therefore only matters if the helper returns DBNull itself.
                command.CommandText = string.Format("select ifnull(max(ScanNum),0) ScanNum from ScanImageData where  Batch='{0}'", EscapeSql(batch));
                object result = SQLiteHelper.ExecuteScalar(Connection, command);
                if (result != DBNull.Value)
                {
                    num = Convert.ToInt32(result);
                }
                return num;
            }
            catch (Exception )
            {
                
                throw;
            }
        }

        /// <summary>
        /// Counts the batch's uploaded rows whose BatchUpLoad equals the given value. This value is
        /// set from Mode at insert and replaced by reUploadupdate on rows not yet uploaded.
        /// BatchUpLoadValue is not checked, and null becomes ''.
        /// </summary>
        public static int GetUploadImagData(string batch, string BatchUpLoadValue)   //通过批次查找上传明细数量
        {
            if (string.IsNullOrEmpty(batch))
            {
                throw new ArgumentNullException("batch");
            }
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.CommandText = "select count(Id) from ScanImageData where Batch = '"+EscapeSql(batch)+"' and IsUpload = 1 and BatchUpLoad = '"+ EscapeSql(BatchUpLoadValue) + "'";
                return Convert.ToInt32(SQLiteHelper.ExecuteScalar(Connection, cmd));
            }
            catch (Exception )
            {

                throw ;
            }

        }

        
        /// <summary>
        /// For the batch's rows that are not yet uploaded, this stores a new BatchUpLoad value and
        /// resets uploadstate to '0', so GetScanImageData(batch) returns them again. Example: in a
        /// batch of 10 rows, 6 are uploaded under "A". Calling reUploadupdate with "B" tags the
        /// other 4 with "B". Once those upload, GetUploadImagData gives 4 for "B" and 6 for "A". It
        /// returns false when no un-uploaded rows remain.
        /// </summary>
        public static bool reUploadupdate(string batch, string BatchUpLoadValue)
        {
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
              
                cmd.CommandText = "update ScanImageData set BatchUpLoad =  '" + EscapeSql(BatchUpLoadValue) +"',uploadstate =  '0'" + " where Batch = '" + EscapeSql(batch) + "' and IsUpload = 0";
                if (SQLiteHelper.ExecuteNonQuery(Connection, cmd, true) > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception )
            {
                throw;
            }

        }

        /// <summary>
        /// Sets only uploadstate to '1', leaving IsUpload and UpdateTime unchanged. The row drops
        /// out of GetScanImageData(batch), but GetScanImageInfo still lists it because IsUpload
        /// stays 0. It returns false when no row has that Id.
        /// </summary>
        public static bool UpDateuploadstate(string strid)
        {
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();

                cmd.CommandText = "update ScanImageData set uploadstate =  '1'" + " where Id = '" + EscapeSql(strid) + "'";
                if (SQLiteHelper.ExecuteNonQuery(Connection, cmd, true) > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                throw;
            }

        }





    }
}
