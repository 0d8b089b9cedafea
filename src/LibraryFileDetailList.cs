/*
 * Groups the file entries of one array under its name, together with a download status. Entries
 * can be looked up by annotation type, by file name or by URL, and each lookup returns the first
 * match in list order or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvsaLia
{
    public class LibraryFileDetailList : List<LibraryFileDetail> {
		public string Name { get; private set; }

		public LibraryFileDetailList(string name) {
			this.Name = name;
		}

		public DownloadStatus Status {
			get; set;
		}

		public LibraryFileDetail GetFileDetailForAnnotationType(string annotType) {
            foreach (var fileDetail in this) {
                if (fileDetail.AnnotationType == annotType)
                {
                    return fileDetail;
                }
			}
            return null;
		}

		public LibraryFileDetail GetFileDetailForFile(string fileName) {
            foreach (var fileDetail in this) {
                if (fileDetail.FileName == fileName)
				{
					return fileDetail;
				}
			}
			return null;
		}

		public LibraryFileDetail GetFileDetailForURL(string url) {
            foreach (var fileDetail in this) {
                // This is a substring match: the first entry whose FileName occurs anywhere in the
                // URL wins. A null or empty URL matches nothing.
                if (!string.IsNullOrEmpty(url) && url.Contains(fileDetail.FileName)) {
					return fileDetail;
				}
			}
			return null;
		}
	}
}
