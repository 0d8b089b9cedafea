/*
 * Shows a checklist of library file sets, marks each one as fully installed or lists its missing
 * files, and downloads the checked sets on a BackgroundWorker. The Download button builds one
 * DownloadRequestData per checked item and passes a shared DownloadWorkerData to DownloadWork.
 * DownloadWork calls Download for each set, and Download calls DownloadAndUncompressFile for each
 * file that has a URL; ZipEntriesStayInside checks every zip before it is extracted. The worker
 * reaches controls only through Invoke-based helpers, and Abort sets the shared Interrupt flag
 * that the loops poll. When the worker ends, ResetUI restores the controls, grants file access,
 * reports failed sets and closes the dialog with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Net;

using IxmelorUtils;

namespace EvsaLia
{
    /// <summary>
    /// Result that DownloadWork writes onto each LibraryFileDetailList it processes: Successful or
    /// Failed, depending on what Download returns.
    /// </summary>
    public enum DownloadStatus
    {
        None,
        Successful,
        Failed
    }

    public partial class NetIxmelorLibraryFilesForm : Form
    {
        #region Private

        /// <summary>
        /// Filter that AddLibToList reads: when null or empty, every set is considered; otherwise a
        /// set qualifies only if one of its present files has this AnnotationType.
        /// </summary>
        private string _requiredType;
        private IEnumerable<LibraryFileDetailList> libFiles;
        private string libPath;

        private delegate void SetArrayLabelTextCallback(string text);

        /// <summary>
        /// One queued set together with its outcome. Status stays false until Download returns
        /// true, so sets skipped after an abort count as failed in ResetUI.
        /// </summary>
        private class DownloadRequestData
        {
            public LibraryFileDetailList Array
            {
                get { return array; }
                set { array = value; }
            }
            public bool Status
            {
                get { return status; }
                set { status = value; }
            }

            private LibraryFileDetailList array;
            private bool status;

            public DownloadRequestData(LibraryFileDetailList a)
            {
                this.array = a;
                this.status = false;
            }
        }

        /// <summary>
        /// State shared between the UI thread and the worker. Abort writes Interrupt, and
        /// DownloadWork, Download and DownloadAndUncompressFile poll it between and during files.
        /// </summary>
        private class DownloadWorkerData
        {
            public List<DownloadRequestData> Data
            {
                get { return data; }
                set { data = value; }
            }
            public bool Interrupt
            {
                get { return interrupt; }
                set { interrupt = value; }
            }

            private List<DownloadRequestData> data;
            private bool interrupt;

            public DownloadWorkerData(List<DownloadRequestData> d)
            {
                this.data = d;
                this.interrupt = false;
            }
        }

        /// <summary>
        /// Both fields stay non-null from the Download click until ResetUI clears them. FormClosing
        /// tests downloadWorker to keep the dialog open during that time.
        /// </summary>
        private BackgroundWorker downloadWorker;
        private DownloadWorkerData workerData;

        #endregion

        /// <summary>
        /// Read by DownloadAndUncompressFile for each file. An empty address turns off any proxy,
        /// and credentials are attached only when both user and password are non-empty.
        /// </summary>
        public string ProxyAddress { get; set; }
        public string ProxyUser { get; set; }
        public string ProxyPassword { get; set; }

        /// <summary>
        /// _requiredType, libFiles and libPath must all be assigned before
        /// AddLibFilesShowMissingFiles runs, because AddLibToList reads all three.
        /// </summary>
        public NetIxmelorLibraryFilesForm(IEnumerable<LibraryFileDetailList> files, string path, bool annotationFiles, string requiredType = null)
        {
            _requiredType = requiredType;

            InitializeComponent();

            libFiles = files;
            libPath = path;

            AddLibFilesShowMissingFiles();

            // Only the caption texts change; the list and the download logic are the same for
            // annotation files.
            if (annotationFiles)
            {
                this.Text = "NetIxmelor Annotation Files";
                label1.Text = "Select the annotation files to download.";
            }
        }

        private void AddLibFilesShowMissingFiles()
        {
            foreach (LibraryFileDetailList lib in libFiles)
            {
                AddLibToList(lib);
            }

            libFilesListView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
        }

        /// <summary>
        /// Each file is checked on disk under libPath. Present files can satisfy the _requiredType
        /// filter, and absent files are collected for the status column. For example, a set of
        /// three files with one missing gets a light steel blue row reading "Missing Files: b.dat;
        /// ".
        /// </summary>
        private void AddLibToList(LibraryFileDetailList lib)
        {
            List<string> missingFiles = new List<string>();
            string missingFilesText = string.Empty;
            // The item is added, and its Tag set, before the checks below. The Download click
            // reads the set back from Tag.
            ListViewItem libItem = libFilesListView.Items.Add(lib.Name);
            libItem.Tag = lib;

            bool show = string.IsNullOrEmpty(_requiredType);

            foreach (LibraryFileDetail f in lib)
            {
                if (File.Exists(Path.Combine(libPath, f.FileName)))
                {
                    if (f.AnnotationType == _requiredType)
                    {
                        show = true;
                    }
                }
                else
                {
                    missingFiles.Add(f.FileName);
                }
            }

            // When the filter is not met, or when every file is missing (for example 3 of 3), the
            // method returns before the row is coloured and before a status column is added.
            if (!show || missingFiles.Count == lib.Count)
                return;

            if (missingFiles.Count > 0)
            {
                missingFilesText = "Missing Files: ";
                foreach (string s in missingFiles)
                    missingFilesText += s + "; ";

                libItem.BackColor = Color.LightSteelBlue;
                libItem.SubItems.Add(missingFilesText);
            }
            else
            {
                libItem.BackColor = Color.LightGray;
                libItem.SubItems.Add("currently installed");
            }

            libFilesListView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
        }

        /// <summary>
        /// Invoke is synchronous, so a worker-thread caller waits until the label has actually
        /// changed.
        /// </summary>
        private void SetArrayLabelText(string text)
        {
            if (arrayLabel.InvokeRequired)
            {
                this.Invoke(new SetArrayLabelTextCallback(SetArrayLabelText), new object[] { text });
            }
            else
            {
                arrayLabel.Text = text;
            }
        }

        /// <summary>
        /// Raised once per processed set, on the worker thread, after that set's Status has been
        /// set. Handlers that touch controls must marshal to the UI thread themselves.
        /// </summary>
        public event Action<LibraryFileDetailList> OnDownloadCompleted;

        #region Worker Methods

        private delegate void UpdateProgressMeterCallback(int percent);
        private delegate void StepProgressMeterCallback();
        private delegate void InitializeProgressMaxValueCallback(int maxValue);

        private delegate void ResetUICallback(DownloadWorkerData data);

        /// <summary>
        /// The label is updated before the Interrupt check, so after an abort it may name a set
        /// that is never tried. The remaining sets keep Status false.
        /// </summary>
        private void DownloadWork(object sender, DoWorkEventArgs e)
        {
            IxmelorUtils.IxmelorUtils.SetCurrentCulture();

            DownloadWorkerData data = e.Argument as DownloadWorkerData;
            // Result is set first, so it is available even if a set throws.
            e.Result = data;

            // Overall bar maximum equals the number of sets, and the bar steps by 1 per set. For
            // example, with 3 sets it fills in three steps.
            InitializeOverallProgressMaxValue(data.Data.Count);
            foreach (DownloadRequestData r in data.Data)
            {
                SetArrayLabelText(r.Array.Name);

                if (data.Interrupt)
                    break;

                r.Status = Download(r.Array, data);
                if (r.Status)
                {
                    r.Array.Status = DownloadStatus.Successful;
                }
                else
                {
                    r.Array.Status = DownloadStatus.Failed;
                }

                if (OnDownloadCompleted != null)
                {
                    OnDownloadCompleted(r.Array);
                }

                StepOverallProgressMeter();
            }
        }

        private void DownloadCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Result is workerData, but reading it throws when the work ended in an exception, so the
            // field is read instead and the queued sets are still reported.
            ResetUI(workerData);
        }

        /// <summary>
        /// Downloads one zip to libPath\name.zip and polls every 100 ms until it finishes or
        /// Interrupt is set. On interrupt the download is cancelled and the method waits until the
        /// client is idle. It extracts into libPath only when no entry leaves that folder. The zip
        /// is then deleted in every outcome. Any exception, a rejected archive or an interrupt
        /// makes it return false.
        /// </summary>
        private bool DownloadAndUncompressFile(string file, string name, DownloadWorkerData data)
        {
            if (data.Interrupt)
                return false;

            ICSharpCode.SharpZipLib.Zip.FastZip z = new ICSharpCode.SharpZipLib.Zip.FastZip();

            WebClient web = new WebClient();
            if (!string.IsNullOrEmpty(ProxyAddress))
            {
                web.Proxy = new WebProxy(ProxyAddress);
                if (!string.IsNullOrEmpty(ProxyUser) && !string.IsNullOrEmpty(ProxyPassword))
                {
                    web.Proxy.Credentials = new NetworkCredential(ProxyUser, ProxyPassword);
                }
            }
            else
            {
                web.Proxy = null;
            }

            bool status = true;
            string dl = libPath + @"\" + name + ".zip";

            try
            {
                web.DownloadProgressChanged += web_DownloadProgressChanged;
                web.DownloadFileAsync(new Uri(file, UriKind.Absolute), dl);
                // DownloadFileAsync returns at once. This loop turns it into a blocking call on
                // the worker thread while keeping Abort responsive.
                while (web.IsBusy && !data.Interrupt)
                {
                    System.Threading.Thread.Sleep(100);
                }
                if (data.Interrupt)
                {
                    web.CancelAsync();
                    while (web.IsBusy)
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                }
                if (!data.Interrupt)
                {
                    if (ZipEntriesStayInside(dl, libPath))
                    {
                        z.ExtractZip(dl, libPath, "");
                    }
                    else
                    {
                        status = false;
                    }
                }
            }
            catch
            {
                status = false;
            }

            // Deletion errors are ignored so that a locked temp zip cannot change the result
            // already decided above.
            try
            {
                if (File.Exists(dl))
                {
                    File.Delete(dl);
                }
            }
            catch
            {
            }

            if (data.Interrupt)
            {
                status = false;
            }

            return status;
        }


        /// <summary>
        /// Resolves each entry name against the target folder and rejects the archive if any entry
        /// ends up outside it. With root C:\lib\, the entry "sub/a.dll" resolves to
        /// C:\lib\sub\a.dll and is accepted, while "../x.dll" resolves to C:\x.dll and makes the
        /// method return false.
        /// </summary>
        private static bool ZipEntriesStayInside(string zipFile, string targetDir)
        {
            string rootDir = Path.GetFullPath(string.IsNullOrEmpty(targetDir) ? "." : targetDir)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string root = rootDir + Path.DirectorySeparatorChar;
            using (ICSharpCode.SharpZipLib.Zip.ZipFile zf = new ICSharpCode.SharpZipLib.Zip.ZipFile(zipFile))
            {
                foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry entry in zf)
                {
                    // Leading separators are trimmed so that a rooted entry like "/a.dll" is
                    // treated as relative to the root rather than as a drive-absolute path.
                    string name = entry.Name.Replace('/', Path.DirectorySeparatorChar)
                        .TrimStart(Path.DirectorySeparatorChar);
                    string full = Path.GetFullPath(Path.Combine(root, name));
                    // An entry that resolves exactly to the root folder itself, such as a "./"
                    // directory entry, is allowed.
                    if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(full, rootDir, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private void web_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            UpdateFileProgressMeter(e.ProgressPercentage);
        }

        /// <summary>
        /// Files with an empty URL are skipped. A present file is re-downloaded unless its local
        /// write time is strictly later than FileDate, so an equal time triggers a download. The
        /// first failure returns false and the set's later files are not tried. A null set counts
        /// as success.
        /// </summary>
        private bool Download(LibraryFileDetailList lib, DownloadWorkerData data)
        {
            if (lib != null)
            {
                foreach (LibraryFileDetail f in lib)
                {
                    if (!string.IsNullOrEmpty(f.URL))
                    {
                        string filePath = IxmelorUtils.IxmelorUtils.AddToPath(libPath, f.FileName);
                        if (File.Exists(filePath))
                        {
                            FileInfo fInfo = new FileInfo(filePath);
                            DateTime lwTime = fInfo.LastWriteTime;
                            // Sub-second precision is dropped: a 10:00:00.7 local write compares as
                            // 10:00:00.
                            DateTime localLibFile = new DateTime(lwTime.Year,
                                                                 lwTime.Month,
                                                                 lwTime.Day,
                                                                 lwTime.Hour,
                                                                 lwTime.Minute,
                                                                 lwTime.Second,
                                                                 DateTimeKind.Local);
                            if (localLibFile > f.FileDate)
                            {
                                continue;
                            }
                        }
                        if (!DownloadAndUncompressFile(f.URL, lib.Name, data))
                        {
                            return false;
                        }
                        f.FileDownloaded = true;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Any exception from Invoke or from setting Value is swallowed, so a progress update
        /// cannot stop the download thread.
        /// </summary>
        private void UpdateFileProgressMeter(int percent)
        {
            try
            {
                if (fileProgressBar.InvokeRequired)
                {
                    this.Invoke(new UpdateProgressMeterCallback(UpdateFileProgressMeter), new object[] { percent });
                }
                else
                {
                    fileProgressBar.Value = percent;
                }
            }
            catch
            {
            }
        }

        private void StepOverallProgressMeter()
        {
            if (overallProgressBar.InvokeRequired)
            {
                this.Invoke(new StepProgressMeterCallback(StepOverallProgressMeter));
            }
            else
            {
                overallProgressBar.PerformStep();
            }
        }

        private void InitializeOverallProgressMaxValue(int maxValue)
        {
            if (overallProgressBar.InvokeRequired)
            {
                this.Invoke(new InitializeProgressMaxValueCallback(InitializeOverallProgressMaxValue), new object[] { maxValue });
            }
            else
            {
                overallProgressBar.Maximum = maxValue;
            }
        }

        /// <summary>
        /// Runs on the UI thread. Unchecking every item raises ItemChecked, which disables
        /// Download, so Download is enabled again only afterwards.
        /// </summary>
        private void ResetUI(DownloadWorkerData data)
        {
            if (libFilesListView.InvokeRequired)
            {
                this.Invoke(new ResetUICallback(ResetUI), new object[] { data });
                return;
            }

            try
            {
                foreach (ListViewItem l in libFilesListView.Items)
                {
                    l.Checked = false;
                }

                arrayLabel.Visible = false;
                fileProgressBar.Visible = false;
                overallProgressBar.Visible = false;
                abortButton.Visible = false;

                downloadButon.Enabled = true;
                cancelButton.Enabled = true;
                libFilesListView.Enabled = true;

                if (data != null)
                {
                    AddReadWriteRights(data);
                }

                Cursor.Current = Cursors.Default;

                bool downloadStatus = true;
                string msg = "The following library files failed to download:";
                if (data != null)
                {
                    foreach (DownloadRequestData d in data.Data)
                    {
                        if (!d.Status)
                        {
                            msg += "\r\n" + d.Array.Name;
                            downloadStatus = false;
                        }
                    }
                }

                // These fields must be cleared before Close below; otherwise FormClosing would
                // cancel the close because a worker still exists.
                workerData = null;
                downloadWorker = null;

                if (!downloadStatus)
                {
                    MessageBox.Show(this, msg, "Download Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // OK is returned even when some sets failed. The failures are reported only
                // through the message box.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch
            {
                this.Close();
            }
        }

        /// <summary>
        /// Grants user read/write access to every file listed in each requested set that exists,
        /// whether or not it was just downloaded. It then does the same for the readme files
        /// matching the pattern at the top level of libPath. Per-file failures are ignored.
        /// </summary>
        private void AddReadWriteRights(DownloadWorkerData data)
        {
            string file = string.Empty;
            int i;
            foreach (DownloadRequestData d in data.Data)
            {
                for (i = 0; i < d.Array.Count; ++i)
                {
                    file = IxmelorUtils.IxmelorUtils.AddToPath(libPath, d.Array[i].FileName);
                    if (File.Exists(file))
                    {
                        try
                        {
                            IxmelorUtils.IxmelorUtils.AddUserFileReadWriteAccess(file);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            string pattern = "*.IXMELOR_README.*";
            string[] info = Directory.GetFiles(libPath, pattern, SearchOption.TopDirectoryOnly);
            if (info != null && info.Length > 0)
            {
                foreach (string f in info)
                {
                    try
                    {
                        IxmelorUtils.IxmelorUtils.AddUserFileReadWriteAccess(f);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Both bars are reset to 0 so that a second download run starts from empty.
        /// </summary>
        private void EnableAbortUI()
        {
            Cursor.Current = Cursors.WaitCursor;

            arrayLabel.Visible = true;
            fileProgressBar.Visible = true;
            overallProgressBar.Visible = true;
            fileProgressBar.Value = 0;
            overallProgressBar.Value = 0;

            downloadButon.Enabled = false;
            cancelButton.Enabled = false;
            abortButton.Visible = true;

            libFilesListView.Enabled = false;
        }

        /// <summary>
        /// Requests are built in list order from the checked items. The Tag cast yields the
        /// LibraryFileDetailList that AddLibToList stored.
        /// </summary>
        private void downloadButon_Click(object sender, EventArgs e)
        {
            List<DownloadRequestData> works = new List<DownloadRequestData>();

            int count = libFilesListView.Items.Count;
            for (int i = 0; i < count; ++i)
            {
                ListViewItem li = libFilesListView.Items[i];
                if (li.Checked)
                {
                    LibraryFileDetailList d = li.Tag as LibraryFileDetailList;
                    works.Add(new DownloadRequestData(d));
                }
            }

            // No worker is created, so the dialog simply closes with OK.
            if (works.Count == 0)
            {
                this.DialogResult = DialogResult.OK;
                return;
            }

            EnableAbortUI();

            // workerData is kept in a field as well as passed to the worker, so Abort and
            // DownloadCompleted can reach the same object.
            workerData = new DownloadWorkerData(works);
            downloadWorker = new BackgroundWorker();
            downloadWorker.WorkerSupportsCancellation = true;
            downloadWorker.DoWork += new DoWorkEventHandler(DownloadWork);
            downloadWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(DownloadCompleted);
            downloadWorker.RunWorkerAsync(workerData);
        }

        /// <summary>
        /// Only raises the flag. The worker stops at its next poll, and ResetUI closes the dialog
        /// when the worker completes.
        /// </summary>
        private void abortButton_Click(object sender, EventArgs e)
        {
            if (downloadWorker != null && workerData != null)
            {
                workerData.Interrupt = true;
            }
        }

        #endregion

        /// <summary>
        /// Download is enabled only while at least one item is checked.
        /// </summary>
        private void libFilesListView_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            downloadButon.Enabled = libFilesListView.CheckedItems.Count > 0;
        }

        private void NetIxmelorLibraryFilesForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Abort carries a DialogResult value. Clearing DialogResult and cancelling the close
            // while a worker exists keeps the modal dialog open until the work finishes.
            if (downloadWorker != null)
            {
                this.DialogResult = DialogResult.None;
                e.Cancel = true;
            }
        }
    }
}
