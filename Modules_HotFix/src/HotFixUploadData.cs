/*
 * Plain record of one hot-fix download attempt, covering versions, sizes, counts, file names,
 * status, failure reason, timings, network state and device id.
 */
namespace Modules_HotFix
{
    public class HotFixUploadData
    {
        public string uid;
        public string version;
        public string targetVersion;
        public double downloadSize;
        public long downloadCount;
        public string downloadFileName;//下载文件名
        public string currStatus;//状态
        public string failReason;//失败原因
        public string downloadFailFileName;//下载失败文件
        public double totalDownloadTime;//下载文件总时长
        public double averageTime;
        public string networkStatus;//网络状态
        public string deviceId;//设备id
    }
}
