/*
 * Exposes the data layer's scan-image operations as instance methods. Each method passes its
 * arguments unchanged to the static method of the same name on ScanImageDataAcess and returns that
 * result as is. The class has no fields, so instances share nothing beyond what ScanImageDataAcess
 * holds, and any required call order comes from that class rather than from here.
 */
using Model;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
namespace DataAccess
{
    public class LocalServices
    {
        /// <summary>
        /// 获取某批次已扫描的图像数据
        /// </summary>
        /// <param name="batch"></param>
        /// <returns></returns>
        public List<ScanImageData> GetScanImageData(string batch)
        {
            // The list is returned exactly as the data layer builds it, with no copying or
            // filtering here.
            return ScanImageDataAcess.GetScanImageData(batch);
        }
        public List<ScanImageData> GetScanImageInfo(string batchid)
        {
            return ScanImageDataAcess.GetScanImageInfo(batchid);
        }
        /// <summary>
        /// 添加扫描图像
        /// </summary>
        /// <param name="paperId"></param>
        /// <param name="schoolId"></param>
        /// <param name="scanImageData"></param>
        public bool SaveScanImageData(string paperId, string schoolId, ScanImageData scanImageData)
        {
            return ScanImageDataAcess.SaveScanImageData(paperId, schoolId, scanImageData);
        }
        /// <summary>
        /// 更新图片上传状态
        /// </summary>
        /// <param name="id"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool SetScanImageIsUpload(string id, int status)
        {
            // The status is an int here, and how it maps onto the stored upload flag is decided
            // inside ScanImageDataAcess.
            return ScanImageDataAcess.SetScanImageIsUpload(id, status);
        }
        /// <summary>
        /// 根据batch  获取ScanNum
        /// </summary>
        /// <param name="batch"></param>
        /// <returns></returns>
        public int GetScanNumByBatch(string batch)
        {
            return ScanImageDataAcess.GetScanNumByBatch(batch);
        }
        public int GetUploadImagData(string batch, string BatchUpLoadValue)
        {
            return ScanImageDataAcess.GetUploadImagData(batch, BatchUpLoadValue);
        }
        public bool reUploadupdate(string batch, string BatchUpLoadValue)
        {
            return ScanImageDataAcess.reUploadupdate(batch, BatchUpLoadValue);
        }

        /// <summary>
        /// Only a record id is passed, so the new state value is chosen inside ScanImageDataAcess
        /// rather than by the caller.
        /// </summary>
        public bool UpDateuploadstate(String strId)
        {
            return ScanImageDataAcess.UpDateuploadstate(strId);
        }
    }
}
