// Stand-in for the Aliyun OSS SDK's object metadata: the two headers that AliYunOSS sets.
namespace Aliyun.OSS
{
    public class ObjectMetadata
    {
        public string CacheControl { get; set; }
        public long ContentLength { get; set; }
    }
}
