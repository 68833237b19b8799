// Stand-in for the Aliyun OSS SDK's error: what the server's error answer carries.
using System;

namespace Aliyun.OSS.Common
{
    public class OssException : Exception
    {
        public string ErrorCode { get; }
        public string RequestId { get; }
        public string HostId { get; }

        public OssException(string errorCode, string message, string requestId, string hostId) : base(message)
        {
            ErrorCode = errorCode;
            RequestId = requestId;
            HostId = hostId;
        }
    }
}
