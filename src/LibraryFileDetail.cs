/*
 * Holds one downloadable library file as read from the annotation listing: its name, annotation
 * type, download URL, date, unpacked and zipped sizes, and whether it has been downloaded. Both
 * listing parsers fill these objects, and the filtered lists share the same instances.
 */
using System;

namespace EvsaLia
{
    public class LibraryFileDetail
    {
        private string fileName;
        private string annotationType;
        private string url;
        /// <summary>
        /// The parsers set this to DateTime.MaxValue when the listing's date attribute is missing
        /// or cannot be parsed.
        /// </summary>
        private DateTime fileDate;
        private long fileSize;
        private long zipFileSize;
        private bool fileDownloaded;

        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }
        public string AnnotationType
        {
            get { return annotationType; }
            set { annotationType = value; }
        }
        public string URL
        {
            get { return url; }
            set { url = value; }
        }
        public DateTime FileDate
        {
            get { return fileDate; }
            set { fileDate = value; }
        }
        public long FileSize
        {
            get { return fileSize; }
            set { fileSize = value; }
        }
        public long ZipFileSize
        {
            get { return zipFileSize; }
            set { zipFileSize = value; }
        }
        public bool FileDownloaded
        {
            get { return fileDownloaded; }
            set { fileDownloaded = value; }
        }
    }
}
