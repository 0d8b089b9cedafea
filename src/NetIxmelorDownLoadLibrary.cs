/*
 * Fetches the XML listing of annotation library files for an account, turns it into per-array file
 * lists, filters them by annotation type and passes them to a modal download form. DownloadLibrary
 * asks for credentials in a loop and calls RetrieveLibraryFileList, which builds on
 * GetAllLibraryFilesInfo and FilterByFileTypes. It then calls DownloadLibraryFiles. The proxy
 * settings fixed in the constructor are used by every HTTP download here and are also handed to
 * the form. OnDownloadCompleted handlers and the RemoveEntry callback must be set before these
 * calls to take effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using System.Net;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using IxmelorUtils;

namespace EvsaLia
{
    public class NetIxmelorDownLoadLibrary
    {
        /// <summary>
        /// Returning true drops a listed file. The callback receives the Array name and the parsed
        /// entry, and RemoveNetIxmelorEntry below fits this signature.
        /// </summary>
        public delegate bool RemoveEntryDelegate(string arrayName, LibraryFileDetail libraryFile);

        private readonly string _libraryPath;
        private Action<LibraryFileDetailList> _downloadCompletedAction;
        public RemoveEntryDelegate RemoveEntry;
        /// <summary>
        /// The custom accessors keep handlers in a private delegate, so DownloadLibraryFiles can
        /// attach them to each form it opens and detach them after the dialog closes.
        /// </summary>
        public event Action<LibraryFileDetailList> OnDownloadCompleted
        {
            add { _downloadCompletedAction += value; }
            remove { _downloadCompletedAction -= value; }
        }
        public string NetIxmelorAnnotationListingUrlBase
        {
            get { return _netIxmelorAnnotationListingUrlBase; }
            set { _netIxmelorAnnotationListingUrlBase = value; }
        }
        private string _netIxmelorAnnotationListingUrlBase = "https://annotations.example/analysis/downloads/netaffxapi/GetFileList.jsp?license=IXMELOR&user={0}&password={1}";

        private readonly string _proxyFullAddress = string.Empty;
        private readonly string _proxyUser = string.Empty;
        private readonly string _proxyPassword = string.Empty;

        /// <summary>
        /// With enableProxy false the proxy fields stay empty, so downloads go without any proxy.
        /// When a port is given the address becomes host:port, e.g. proxy and 8080 give proxy:8080.
        /// An empty port keeps the address as it was given.
        /// </summary>
        public NetIxmelorDownLoadLibrary(string libraryPath, bool enableProxy, string proxyAddress,string proxyPort, string proxyUser, string proxyPassword)
        {
            _libraryPath = libraryPath;
            if (enableProxy)
            {
                _proxyFullAddress = string.IsNullOrEmpty(proxyPort) ? proxyAddress : proxyAddress + ":" + proxyPort;
                _proxyUser = proxyUser;
                _proxyPassword = proxyPassword;
            }
        }

        public void DownloadLibraryFiles(IEnumerable<LibraryFileDetailList> libraryFilesForDownload,string requiredType = null)
        {
            // Throws a plain Exception before the form is created when the library folder cannot
            // be written.
            if (!IxmelorUtils.IxmelorUtils.CanWriteToDirectory(_libraryPath))
            {
                throw new Exception(String.Format("No right to download to libary folder: {0}", _libraryPath));
            }
            var libraryFilesForm = new NetIxmelorLibraryFilesForm(libraryFilesForDownload, _libraryPath, false, requiredType);
            if (_downloadCompletedAction != null)
            {
                libraryFilesForm.OnDownloadCompleted += _downloadCompletedAction;
            }
            libraryFilesForm.ProxyAddress = _proxyFullAddress;
            libraryFilesForm.ProxyUser = _proxyUser;
            libraryFilesForm.ProxyPassword = _proxyPassword;
            // Blocks until the form closes. Completion handlers are attached only while it is open
            // and are detached before the form is disposed.
            libraryFilesForm.ShowDialog();
            if (_downloadCompletedAction != null)
            {
                libraryFilesForm.OnDownloadCompleted -= _downloadCompletedAction;
            }
            libraryFilesForm.Dispose();
        }

        /// <summary>
        /// Returns true only when a listing was retrieved with the entered credentials. The ref
        /// parameters pre-fill the account form and receive the trimmed values from the last time
        /// the form was confirmed, even if retrieval then fails.
        /// </summary>
        public bool DownloadLibrary(ref string netIxmelorEmail, ref string netIxmelorPwd, List<string> filterTypes, List<string> downloadTypes, string requiredType = null)
        {
            if (!IxmelorUtils.IxmelorUtils.CanWriteToDirectory(_libraryPath))
            {
                throw new Exception(String.Format("No right to download to libary folder: {0}", _libraryPath));
            }
            List<LibraryFileDetailList> allLibraryFiles = null;
            var identityVerified = false;
            while (!identityVerified)
            {
                using (var netIxmelorAccountForm = new NetIxmelorAccountInfoForm(netIxmelorEmail, netIxmelorPwd))
                {
                    // Cancel leaves the loop with identityVerified still false, so nothing is
                    // downloaded and false is returned.
                    if (netIxmelorAccountForm.ShowDialog() != DialogResult.OK)
                        break;

                    netIxmelorEmail = netIxmelorAccountForm.Email.Trim();
                    netIxmelorPwd = netIxmelorAccountForm.Password.Trim();
                }

                string errMessage;
                if (!RetrieveLibraryFileList(netIxmelorEmail, netIxmelorPwd, filterTypes, downloadTypes, out allLibraryFiles, out errMessage))
                {
                    // Retry reopens the account form pre-filled with the values just entered.
                    // Cancel ends the call with false.
                    if (MessageBox.Show(errMessage, Application.ProductName, MessageBoxButtons.RetryCancel,
                            MessageBoxIcon.Error) == DialogResult.Retry)
                        continue;
                    break;
                }
                identityVerified = true;
            }
            // After any successful retrieval allLibraryFiles is a non-null list, even when it is
            // empty, so the form is then always shown.
            if (identityVerified && allLibraryFiles != null)
            {
                DownloadLibraryFiles(allLibraryFiles, requiredType);
            }
            return identityVerified;
        }
        /// <summary>
        /// Filters in two stages. A whole array is kept when any of its files has a type in
        /// filterFileTypes; its files are then narrowed to downloadFileTypes, and arrays left empty
        /// are dropped. Both comparisons ignore case, and both lists must be non-null. Example:
        /// with filter [CDF] and download [CDF, CSV], an array with CDF, CSV and TXT files keeps
        /// CDF and CSV, while an array with only CSV files is skipped.
        /// </summary>
        private bool RetrieveLibraryFileList(string userEmail, string userPwd,
                                             List<string> filterFileTypes, List<string> downloadFileTypes,
                                             out List<LibraryFileDetailList> resultList, out string errorMessage)
        {
            Dictionary<string, LibraryFileDetailList> allLibraryFiles;
            if (!GetAllLibraryFilesInfo(userEmail, userPwd, out allLibraryFiles, out errorMessage))
            {
                resultList = null;
                return false;
            }

            var filesForFilter = allLibraryFiles.Values.Where(set => set.Any(file => filterFileTypes.Contains(file.AnnotationType, StringComparer.OrdinalIgnoreCase)));
            resultList = new List<LibraryFileDetailList>();

            foreach (var set in filesForFilter)
            {
                var orderedSet = FilterByFileTypes(set, downloadFileTypes);
                if (orderedSet.Count > 0) resultList.Add(orderedSet);
            }
            errorMessage = null;
            return true;
        }

        /// <summary>
        /// Builds a new list with the same name that holds the same LibraryFileDetail instances, in
        /// their original order, whose type matches ignoring case. The Status of the source list is
        /// not carried over.
        /// </summary>
        public LibraryFileDetailList FilterByFileTypes(LibraryFileDetailList libraryFileList, IEnumerable<string> fileTypes)
        {
            var result = new LibraryFileDetailList(libraryFileList.Name);
            foreach (var file in libraryFileList)
            {
                if (fileTypes.Contains(file.AnnotationType, StringComparer.OrdinalIgnoreCase))
                {
                    result.Add(file);
                }
            }
            return result;
        }

        public void DownloadFile(string url, string targetFilePath)
        {
            var wc = new WebClient();
            try
            {
                // Setting Proxy to null below makes WebClient connect directly. Credentials are
                // sent to the proxy only when both user and password are non-empty.
                if (!string.IsNullOrEmpty(_proxyFullAddress))
                {
                    wc.Proxy = new WebProxy(_proxyFullAddress, false);
                    if (!string.IsNullOrEmpty(_proxyUser) && !string.IsNullOrEmpty(_proxyPassword))
                    {
                        wc.Proxy.Credentials = new NetworkCredential(_proxyUser, _proxyPassword);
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
                // Errors from Dispose are swallowed so they cannot replace an exception thrown by
                // the download.
                try
                {
                    wc.Dispose();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The zip stays at targetFilePath after extraction. The null filter extracts every entry
        /// into targetDirectory.
        /// </summary>
        public void DownloadFileAndUnzip(string url, string targetFilePath, string targetDirectory)
        {
            DownloadFile(url, targetFilePath);

            var fastZip = new ICSharpCode.SharpZipLib.Zip.FastZip();
            fastZip.ExtractZip(targetFilePath, targetDirectory, null);
        }

        /// <summary>
        /// Downloads the listing into a temporary file in the library folder, parses it, and
        /// deletes the file in finally whatever happens. Returns false with the text of a non-empty
        /// Status element, while download and parse exceptions propagate to the caller. On success
        /// the dictionary maps each Array name to its surviving files.
        /// </summary>
        public bool GetAllLibraryFilesInfo(string userEmail, string userPwd, out Dictionary<string, LibraryFileDetailList> allLibraryFilesInfo, out string errorMessage)
        {
            var tempFilePath = IxmelorUtils.IxmelorUtils.AddToPath(_libraryPath, "NetIxmelorAnnotFileList.xml");

            try
            {
                DownloadFile(GetNetIxmelorAnnotationListingUrl(userEmail, userPwd), tempFilePath);
                XPathDocument xPathDocument;
                using (var xmlReader = XmlReader.Create(tempFilePath, new XmlReaderSettings { XmlResolver = null, DtdProcessing = DtdProcessing.Parse }))
                {
                    xPathDocument = new XPathDocument(xmlReader);
                }
                var navigator = xPathDocument.CreateNavigator();
                var statusNode = navigator.SelectSingleNode("NetIxmelorAnnotFileList/Status");
                if (statusNode != null && !string.IsNullOrEmpty(statusNode.Value))
                {
                    errorMessage = statusNode.Value;
                    allLibraryFilesInfo = null;
                    return false;
                }

                allLibraryFilesInfo = new Dictionary<string, LibraryFileDetailList>();

                var nodes = navigator.Select("NetIxmelorAnnotFileList/Array");
                if (nodes == null)
                {
                    errorMessage = null;
                    return true;
                }

                // The expected shape is Array[@name] > Annotation[@type] > File[@name,@date,@size]
                // > URL[@size], with the download address as the URL text. Arrays without a name
                // and annotations without a type are skipped.
                foreach (XPathNavigator node in nodes)
                {
                    var libraryType = node.GetAttribute("name", string.Empty);
                    var annotations = node.Select("Annotation");
                    if (!string.IsNullOrEmpty(libraryType) && annotations != null)
                    {
                        var libraryFileDetailList = new LibraryFileDetailList(libraryType);

                        foreach (XPathNavigator annotation in annotations)
                        {
                            var annotationType = annotation.GetAttribute("type", string.Empty);
                            var files = annotation.Select("File");
                            if (!string.IsNullOrEmpty(annotationType) && files != null)
                            {
                                foreach (XPathNavigator file in files)
                                {
                                    var fileName = file.GetAttribute("name", string.Empty);
                                    DateTime fileDate;
                                    // A missing or unparsable date becomes DateTime.MaxValue and a
                                    // missing size becomes 0, so the entry is still kept.
                                    if (!DateTime.TryParse(file.GetAttribute("date", string.Empty), out fileDate))
                                        fileDate = DateTime.MaxValue;
                                    long fileSize;
                                    if (!long.TryParse(file.GetAttribute("size", string.Empty), out fileSize))
                                        fileSize = 0;

                                    var urlNode = file.SelectSingleNode("URL");
                                    // Files that lack a name or URL text are dropped. The zipped
                                    // size comes from the URL element's own size attribute.
                                    if (!string.IsNullOrEmpty(fileName) && urlNode != null && !string.IsNullOrEmpty(urlNode.Value))
                                    {
                                        long zipFileSize;
                                        if (!long.TryParse(urlNode.GetAttribute("size", string.Empty), out zipFileSize))
                                            zipFileSize = 0;
                                        var libraryFileInfo = new LibraryFileDetail()
                                        {
                                            AnnotationType = annotationType.TrimEnd(),
                                            FileName = fileName,
                                            URL = urlNode.Value,
                                            FileDate = fileDate,
                                            FileSize = fileSize,
                                            ZipFileSize = zipFileSize,
                                            FileDownloaded = false
                                        };
                                        // The optional RemoveEntry callback can veto each entry.
                                        // With no callback set, every complete entry is kept.
                                        if (RemoveEntry == null || !RemoveEntry(libraryType, libraryFileInfo))
                                        {
                                            libraryFileDetailList.Add(libraryFileInfo);
                                        }
                                    }
                                }
                            }
                        }
                        // Arrays left empty are not added. A repeated Array name replaces the
                        // earlier list rather than merging with it.
                        if (libraryFileDetailList.Count > 0)
                        {
                            allLibraryFilesInfo[libraryType] = libraryFileDetailList;
                        }
                    }
                }

                errorMessage = null;
                return true;
            }
            finally
            {
                try
                {
                    if (File.Exists(tempFilePath))
                    {
                        File.Delete(tempFilePath);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// A file named NetIxmelorAnnotationListingUrl in the application folder overrides the URL
        /// with its first line. Read errors are ignored, and an empty result falls back to the
        /// settable base. The placeholders are replaced by plain text substitution with URL-escaped
        /// values, e.g. password a+b becomes a%2Bb.
        /// </summary>
        private string GetNetIxmelorAnnotationListingUrl(string userEmail, string userPwd)
        {
            var netIxmelorAnnotationListingUrl = string.Empty;
            try
            {
                var configFilePath = Path.Combine(Application.StartupPath, "NetIxmelorAnnotationListingUrl");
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
            if (string.IsNullOrEmpty(netIxmelorAnnotationListingUrl))
            {
                netIxmelorAnnotationListingUrl = NetIxmelorAnnotationListingUrlBase;
            }
            return netIxmelorAnnotationListingUrl.Replace("{0}", Uri.EscapeDataString(userEmail)).Replace("{1}", Uri.EscapeDataString(userPwd));
        }

        /// <summary>
        /// Fits RemoveEntryDelegate. Drops arrays named exactly HuSNP or whose name contains
        /// Mapping10K or Mapping250K, and entries whose type is exactly Array Set File or contains
        /// chasarrinfo. All checks are case-sensitive.
        /// </summary>
        public static bool RemoveNetIxmelorEntry(string arrayName, LibraryFileDetail libraryFile)
        {
            if (arrayName == "HuSNP"
                || arrayName.Contains("Mapping10K")
                || arrayName.Contains("Mapping250K"))
            {
                return true;
            }
            if (libraryFile.AnnotationType == "Array Set File"
                || libraryFile.AnnotationType.Contains("chasarrinfo"))
            {
                return true;
            }
            return false;
        }
    }
}
