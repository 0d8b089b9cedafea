/*
 * Downloads the same kind of XML listing and reads it with a forward-only XmlTextReader,
 * collecting per-array file lists into LibraryFiles. RetrieveLibraryFileList works as a small
 * state machine. Attributes of Array, Annotation, File and URL elements update the current list,
 * the current type and the pending file fields, and the URL text then completes an entry.
 * StoreDirectory, the proxy properties and the optional RemoveEntry callback must be set before
 * the call. Afterwards LibraryFiles and ErrorMessage hold the outcome.
 */
using System.Collections.Generic;
using System.IO;
using System;
using System.Net;

using System.Windows.Forms;
using IxmelorUtils;

namespace EvsaLia
{
    public class NetIxmelorLibraryFiles
    {
        /// <summary>
        /// NAME calls pass an array name and VALUE calls pass an annotation type. Returning true
        /// removes the whole current array.
        /// </summary>
        public delegate bool RemoveEntryDelegate(NameOrValue entryType, string entry);
        public enum NameOrValue
        {
            NAME,
            VALUE
        };

        private const string NetIxmelorAnnotationListingUrlBase = "https://annotations.example/analysis/downloads/netaffxapi/GetFileList.jsp?license=IXMELOR&user={0}&password={1}";
        private Dictionary<string,LibraryFileDetailList> libraryFiles;

        public RemoveEntryDelegate RemoveEntry;

        public Dictionary<string, LibraryFileDetailList> LibraryFiles { get { return libraryFiles;} }

	    public string StoreDirectory { get; set; }
	    public string ProxyAddress { get; set; }
	    public string ProxyUser { get; set; }
	    public string ProxyPassword { get; set; }

	    public string ErrorMessage { get; private set; }

	    /// <summary>
	    /// Uses the same override rule as the other downloader: the first line of
	    /// NetIxmelorAnnotationListingUrl in the application folder wins, otherwise the fixed
	    /// constant is used. {0} and {1} receive the URL-escaped e-mail and password.
	    /// </summary>
	    private static string GetNetIxmelorAnnotationListingUrl(string userEmail, string userPwd)
        {
            var netIxmelorAnnotationListingUrl = string.Empty;
            try
            {
                string configFilePath = Path.Combine(Application.StartupPath, "NetIxmelorAnnotationListingUrl");
                if (File.Exists(configFilePath))
                {
                    TextReader streamReader = new StreamReader(configFilePath);
                    netIxmelorAnnotationListingUrl = streamReader.ReadLine();
                    streamReader.Close();
                }
            }
            catch
            {
            }
            if(string.IsNullOrEmpty(netIxmelorAnnotationListingUrl))
            {
                netIxmelorAnnotationListingUrl = NetIxmelorAnnotationListingUrlBase;
            }
            return netIxmelorAnnotationListingUrl.Replace("{0}", Uri.EscapeDataString(userEmail)).Replace("{1}", Uri.EscapeDataString(userPwd));
        }

        /// <summary>
        /// Replaces LibraryFiles on every call. On any failure LibraryFiles becomes null,
        /// ErrorMessage holds the exception message and false is returned. The type lists are
        /// compared with the lower-cased annotation type, so their entries must be lower case, and
        /// a null list means no restriction.
        /// </summary>
        public bool RetrieveLibraryFileList(string userEmail, string userPwd,
            List<string> filterFileTypes, List<string> downloadFileTypes)
        {
            libraryFiles = new Dictionary<string, LibraryFileDetailList>();

            string tempFilePath = IxmelorUtils.IxmelorUtils.AddToPath(StoreDirectory, "NetIxmelorSDK.xml");
            System.Xml.XmlTextReader reader = null;
            try
            {
                // Parser state carried across reader nodes: whether File entries of the current
                // Annotation are collected, whether a Status text is expected, the current type,
                // and the pending File attributes.
                bool inAnnotationFile = false;
                bool gettingStatus = false;
                string fileType = string.Empty;
                string fileName = string.Empty;
                long fileSize = 0;
                long zipFileSize = 0;
                bool removeEntry = false;
                DateTime fileDate = DateTime.MaxValue;
                LibraryFileDetailList fileList = null;
                DownloadFile(GetNetIxmelorAnnotationListingUrl(userEmail, userPwd), tempFilePath);
                using (reader = new System.Xml.XmlTextReader(tempFilePath))
                {
                    // A null XmlResolver stops the reader from fetching external resources
                    // referenced by the document.
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case System.Xml.XmlNodeType.Element:
                                string name = reader.Name;
                                // Only an attribute-less Status element arms the error check,
                                // because any element with attributes clears the flag again.
                                if (name == "Status")
                                    gettingStatus = true;
                                if (reader.HasAttributes)
                                {
                                    gettingStatus = false;
                                    for (int i = 0; i < reader.AttributeCount; i++)
                                    {
                                        reader.MoveToAttribute(i);
                                        if ((name == "Array") && (reader.Name == "name"))
                                        {
                                            // A name already in LibraryFiles continues that list.
                                            // Otherwise a new list is started, but it enters the
                                            // dictionary only when a matching annotation type
                                            // appears.
                                            string arrayName = IxmelorUtils.IxmelorUtils.GetFileTitle(reader.Value);
                                            if (!libraryFiles.ContainsKey(arrayName))
                                            {
                                                fileList = new LibraryFileDetailList(arrayName);
                                            }
                                            else
                                            {
                                                fileList = libraryFiles[arrayName];
                                            }
                                            // The removal flag is reset for each Array and stays
                                            // set until the next one, so one vetoed annotation
                                            // type removes the whole array.
                                            removeEntry = false;
                                            if (RemoveEntry != null &&
                                                RemoveEntry(NameOrValue.NAME, fileList.Name))
                                            {
                                                removeEntry = true;
                                            }
                                        }
                                        else if ((name == "Annotation") && (reader.Name == "type"))
                                        {
                                            if (RemoveEntry != null &&
                                                RemoveEntry(NameOrValue.VALUE, reader.Value))
                                            {
                                                removeEntry = true;
                                            }
                                            
                                            string lowerValue = reader.Value.ToLower();
                                            // The array enters LibraryFiles as soon as one of its
                                            // annotation types passes filterFileTypes. Entries
                                            // collected earlier under other types are in the same
                                            // list object, so they are included.
                                            if ((filterFileTypes == null) || (filterFileTypes != null && filterFileTypes.Contains(lowerValue)))
                                            {
                                                if (!libraryFiles.ContainsKey(fileList.Name))
                                                {
                                                    libraryFiles[fileList.Name] = fileList;
                                                }
                                            }

                                            // downloadFileTypes decides whose File entries are
                                            // collected. For example, with [cdf] an Annotation of
                                            // type CDF is collected as cdf and other types are
                                            // skipped.
                                            if ((downloadFileTypes == null) || (downloadFileTypes != null && downloadFileTypes.Contains(lowerValue)))
                                            {
                                                inAnnotationFile = true;
                                                fileType = lowerValue;
                                            }
                                        }
                                        else if ((name == "File") && (reader.Name == "name"))
                                        {
                                            if (inAnnotationFile)
                                            {
                                                // Recorded only while inside a collected annotation,
                                                // and stored lower-cased.
                                                fileName	 = reader.Value.ToLower();
                                            }
                                        }
                                            else if ((name == "File") && (reader.Name == "size"))
                                        {
                                            if (inAnnotationFile)
                                            {
                                                // TryParse writes 0 on failure, so an unreadable
                                                // size stays 0.
                                                fileSize = 0L;
                                                long.TryParse(reader.Value.ToLower(), out fileSize);
                                            }
                                        }
                                        else if ((name == "File") && (reader.Name == "date"))
                                        {
                                            if (inAnnotationFile)
                                            {
                                                if (!DateTime.TryParse(reader.Value.ToLower(), out fileDate))
                                                    fileDate = DateTime.MaxValue;
                                            }
                                        }
                                        else if ((name == "URL") && (reader.Name == "size"))
                                        {
                                            if (inAnnotationFile)
                                            {
                                                zipFileSize = 0L;
                                                long.TryParse(reader.Value.ToLower(), out zipFileSize);
                                            }
                                        }
                                    }
                                }
                                break;
                            case System.Xml.XmlNodeType.Text:
                                // The URL text completes an entry once a type and a File name are
                                // pending. Size, date and zipped size are not reset between files,
                                // so a File without those attributes keeps the previous file's
                                // values. Clearing fileName stops a further text node from adding
                                // a duplicate.
                                if ((inAnnotationFile) && (fileList != null) && (fileType != string.Empty) && (fileName != string.Empty))
                                {
                                    var libraryFileInfo = new LibraryFileDetail();
                                    libraryFileInfo.URL = reader.Value;
                                    libraryFileInfo.AnnotationType = fileType;
                                    libraryFileInfo.FileName = fileName;
                                    libraryFileInfo.FileSize = fileSize;
                                    libraryFileInfo.FileDate = fileDate;
                                    libraryFileInfo.ZipFileSize = zipFileSize;
                                    libraryFileInfo.FileDownloaded = false;
                                    fileList.Add(libraryFileInfo);
                                    fileName = string.Empty;
                                }
                                else if (gettingStatus)
                                {
                                    gettingStatus = false;
                                    ErrorMessage = reader.Value;
                                    reader.Close();
                                    File.Delete(tempFilePath);
                                    throw (new Exception(ErrorMessage));
                                }
                                break;
                            case System.Xml.XmlNodeType.EndElement:
                                // Leaving an Annotation ends collection, so File elements are only
                                // taken inside a matching annotation.
                                name = reader.Name;
                                if (name == "Annotation")
                                {
                                    inAnnotationFile = false;
                                    fileType = string.Empty;
                                }
                                // Checked at every end tag, so a flagged array is removed again
                                // even if a later Annotation re-added it.
                                if (removeEntry)
                                {
                                    libraryFiles.Remove(fileList.Name);
                                }
                                break;
                            case System.Xml.XmlNodeType.Attribute:
                                break;
                        }
                    }
                }
                // On success the temp file is deleted before true is returned.
                File.Delete(tempFilePath);
                return (true);
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                libraryFiles = null;
                if (File.Exists(tempFilePath))
                {
                    // The reader is closed first because it may still hold the temporary file
                    // open.
                    if (reader != null)
                    {
                        reader.Close();
                    }
                    File.Delete(tempFilePath);
                }
                return false;
            }
        }

        /// <summary>
        /// Uses ProxyAddress as given, without appending a port. Credentials are sent only when
        /// both user and password are set, and a null Proxy means a direct connection.
        /// </summary>
        public void DownloadFile(string url, string targetFilePath)
        {
            var wc = new System.Net.WebClient();
            try
            {
                if (!string.IsNullOrEmpty(ProxyAddress))
                {
                    wc.Proxy = new System.Net.WebProxy(ProxyAddress, false);
                    if (!string.IsNullOrEmpty(ProxyUser) && !string.IsNullOrEmpty(ProxyPassword))
                    {
                        wc.Proxy.Credentials = new System.Net.NetworkCredential(ProxyUser, ProxyPassword);
                    }
                    else
                    {
                        wc.Proxy.Credentials = null;
                    }
                }
                else
                {
                    wc.Proxy = null;
                }
                wc.DownloadFile(url, targetFilePath);
            }
            finally
            {
                // Dispose errors are swallowed so they do not replace a download exception.
                try
                {
                    wc.Dispose();
                }
                catch
                {
                }
            }
        }
    }
}
