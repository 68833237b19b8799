/*
 * Carries the data for one scan: class, teacher, answer, paper and exam ids, a batch, mode, an
 * upload flag, and lists of image names, bytes and info.
 */
using System.Collections.Generic;

namespace Model
{
    public class ScanImageData
    {
        public string Id { get; set; }
        public string ClassId { get; set; }
        public string TeacherId { get; set; }
        public List<string> ImageName { get; set; }
        public bool IsUpload { get; set; }

        public List<byte[]> ImageBytes { get; set; }
        public List<string> ImageInfo { get; set; }

        public string Batch { get; set; }

        /// <summary>
        /// Nothing here keeps ScanNum equal to the counts of the image lists.
        /// </summary>
        public int ScanNum { get; set; }
        public string Answerid { get; set; }
        public string Paperid { get; set; }

        public string Mode { get; set; }
        public string Examid { get; set; }

    }
}
