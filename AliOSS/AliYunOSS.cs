/*
 * Uploads streams and local files to Alibaba Cloud OSS through one OssClient that either
 * constructor creates. The five-argument constructor takes credentials and two bucket names. The
 * parameterless one reads credentials, endpoint and a single bucket from the SYSTEM section of an
 * INI file. putObject chooses a bucket from the enum and reports its outcome only through ErrMsg.
 * putAnswerSheetToOSS always uses the formal bucket, builds a dated key path, and returns a flag
 * while setting FileUrl.
 */
using System;
using System.IO;
using Aliyun.OSS;
using Aliyun.OSS.Common;
using Utils;

namespace AliOSS
{
    public class AliYunOSS
    {
        /// <summary>
        /// Holds the bucket-relative key path, not a full URL, and only putAnswerSheetToOSS sets
        /// it, after a successful upload.
        /// </summary>
        public string FileUrl { get; set; }
        /// <summary>
        /// putObject sets this to "ok" on success; both upload methods put exception text here
        /// instead of throwing.
        /// </summary>
        public string ErrMsg { get; set; }
        string accessKeyid = string.Empty;
        string accessKeySecret = string.Empty;
        string endpoint = "http://oss-cn-hangzhou.aliyuncs.com";
        string bucketOriginal = string.Empty;
        string bucketFormal = string.Empty;
        /// <summary>
        /// Created once in a constructor and shared by every later upload on this instance.
        /// </summary>
        OssClient client = null;
        public AliYunOSS(string accessKeyid, string accessKeySecret, string endpoint, string bucketOriginal, string bucketFormal)
        {
            this.accessKeyid = accessKeyid;
            this.accessKeySecret = accessKeySecret;
            // A null or blank endpoint falls back to the Hangzhou endpoint.
            this.endpoint = string.IsNullOrWhiteSpace(endpoint) ? "http://oss-cn-hangzhou.aliyuncs.com" : endpoint;
            this.bucketOriginal = bucketOriginal;
            this.bucketFormal = bucketFormal;
            client = new OssClient(this.endpoint, this.accessKeyid, this.accessKeySecret);
        }
        /// <summary>
        /// bucketOriginal keeps its empty initial value here, and an empty endpoint read from the
        /// INI file gets no fallback, unlike in the other constructor.
        /// </summary>
        public AliYunOSS()
        {
            try
            {
                accessKeyid = OperateINI.ReadString("SYSTEM", "accessKeyid", "", true, "");
                accessKeySecret = OperateINI.ReadString("SYSTEM", "accessKeySecret", "", true, "");
                endpoint = OperateINI.ReadString("SYSTEM", "endpoint", "", true, "");
                bucketFormal = OperateINI.ReadString("SYSTEM", "bucket", "", true, "");
                client = new OssClient(endpoint, accessKeyid, accessKeySecret);
            }
            catch(Exception ex)
            {
                // Any failure while reading settings or building the client becomes a plain
                // Exception that keeps only the inner message.
                throw new Exception("init oss parameter error:" + ex.Message);
            }
        }

        public void putObject(myAliYunOssUploadObjectType objtype,System.IO.Stream fs,string objkey)
        {
            
             try
            {
                string bucketName = getBucketNameByObjtype(objtype);
                ObjectMetadata objectMetadata = new ObjectMetadata();
                objectMetadata.CacheControl = "No-Cache";
                // The content length comes from fs.Length, so the stream must be able to report
                // its length.
                objectMetadata.ContentLength = fs.Length;
                client.PutObject(bucketName, objkey, fs, objectMetadata);
                this.ErrMsg = "ok";
            }
            catch (OssException ex)
            {
                this.ErrMsg = string.Format("faild with error code:{0};Error info:{1}.\nRequestID:{2}\tHostID{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId);
            }
            catch(Exception ex)
            {
                this.ErrMsg = ex.Message;
            }
        }

        public bool putAnswerSheetToOSS(string v_file, string v_uid,string examid)
        {
            bool flag = false;
            try
            {
                // A missing file makes File.Open throw, and the general catch below records that
                // error.
                using (System.IO.FileStream fs = File.Open(v_file, FileMode.Open))
                {
                    // With no path separator p is -1, so Substring(0) keeps the whole file name.
                    int p = fs.Name.LastIndexOfAny(new[] { '\\', '/' });
                    // The key's date prefix and the
                    // folder year and month below come from separate DateTime.Now reads, so they
                    // can disagree across midnight.
                    string objKey =DateTime.Now.ToString("yyyyMMdd")+"_"+ fs.Name.Substring(p + 1);
                    // The key takes the form year/MM/uid/examid/yyyyMMdd_name, and the month is
                    // padded to two digits, so 3 becomes "03".
                    string objKeyPath = DateTime.Now.Year.ToString() + "/" + DateTime.Now.Month.ToString().PadLeft(2, '0') + "/" + v_uid + "/" + examid + "/" + objKey;
                    ObjectMetadata objectMetadata = new ObjectMetadata();
                    objectMetadata.CacheControl = "No-Cache";
                    objectMetadata.ContentLength = fs.Length;
                    client.PutObject(this.bucketFormal, objKeyPath, fs, objectMetadata);
                    // The flag is set only after PutObject returns without throwing.
                    flag = true;
                    this.FileUrl = objKeyPath;
                }
            }
            catch (OssException ex)
            {
                this.ErrMsg= string.Format("faild with error code:{0};Error info:{1}.\nRequestID:{2}\tHostID{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId);
            }
            catch(Exception ex)
            {
                this.ErrMsg = ex.Message;
            }
            return flag;
        }
        /// <summary>
        /// Any enum value other than the two listed returns an empty bucket name.
        /// </summary>
        string getBucketNameByObjtype(myAliYunOssUploadObjectType objtype)
        {
            string bucket = string.Empty;
            switch (objtype)
            {
                case myAliYunOssUploadObjectType.oringal:
                    bucket = this.bucketOriginal;
                    break;
                case myAliYunOssUploadObjectType.formal:
                    bucket = this.bucketFormal;
                    break;
                default:
                    break;
            }
            return bucket;
        }
    }

    /// <summary>
    /// Selects the target bucket: 0 maps to bucketOriginal and 1 maps to bucketFormal.
    /// </summary>
    public enum myAliYunOssUploadObjectType{
        oringal=0,
        formal=1
    }
}
