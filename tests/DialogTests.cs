using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace EvsaLia.Tests
{
    public class DialogTests
    {
        /// <summary>
        /// Fills both boxes and clicks OK; if Click finds no usable OK button it returns false and
        /// the step waits for the next tick.
        /// </summary>
        private static Func<Form, bool> Account(string email, string password)
        {
            return Dialogs.On<NetIxmelorAccountInfoForm>(form =>
            {
                Dialogs.Find<TextBox>(form, "emailTextBox").Text = email;
                Dialogs.Find<TextBox>(form, "passwordTextBox").Text = password;
                return Dialogs.Click(form, "OK");
            });
        }

        /// <summary>
        /// look sees the list before any box changes; then exactly the rows named in sets are
        /// checked, all others cleared, and Download is clicked.
        /// </summary>
        private static Func<Form, bool> CheckAndDownload(Action<ListView> look, params string[] sets)
        {
            return Dialogs.On<NetIxmelorLibraryFilesForm>(form =>
            {
                ListView list = Dialogs.Find<ListView>(form, "libFilesListView");
                look(list);
                foreach (ListViewItem item in list.Items)
                    item.Checked = sets.Contains(item.Text);
                return Dialogs.Click(form, "Download");
            });
        }

        /// <summary>
        /// Second column of the named row, or empty when it has none; Single throws if the name is
        /// missing or repeated.
        /// </summary>
        private static string Row(ListView list, string set)
        {
            ListViewItem item = list.Items.Cast<ListViewItem>().Single(i => i.Text == set);
            return item.SubItems.Count > 1 ? item.SubItems[1].Text : "";
        }

        [Fact]
        public void DownloadLibrary_AcceptedAccountDownloadsTheChosenFilteredSet()
        {
            using (var folder = new TestFolder())
            {
                // The pattern {0}-{1}.xml makes user demo with the password typed below read this
                // listing.
                folder.WriteSampleListing("demo-secret.xml");
                string email = "", password = "";
                string[] rows = null;
                bool accepted;
                using (new Dialogs(Account("demo", "secret"),
                    CheckAndDownload(list => rows = list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray(), "HG-U133A")))
                {
                    // The required type is given in lower case while the listing says Library
                    // Files, so the match must ignore case.
                    accepted = folder.NewLibrary().DownloadLibrary(ref email, ref password,
                        new List<string> { "library files" }, new List<string> { "Library Files", "Annotation Files" });
                }

                Assert.True(accepted);
                Assert.Equal("secret", password);
                // Only HG-U133A is offered: Mouse430_2 has no library file and the Mapping10K set
                // is dropped as a removed entry.
                Assert.Equal(new[] { "HG-U133A" }, rows);
                // The array-set file is not fetched because its type is in neither list; names are
                // sorted since folder order is not fixed.
                Assert.Equal(new[] { "HG-U133A.annot.csv", "HG-U133A.cdf" },
                    Directory.GetFiles(folder.Library).Select(Path.GetFileName).OrderBy(f => f));
            }
        }

        [Fact]
        public void DownloadLibrary_RefusedAccountShowsTheStatusAndCancelReturnsFalse()
        {
            using (var folder = new TestFolder())
            {
                // The steps must meet the forms in this order: account form, message box with the
                // server status, then the account form again after Retry, closed with Cancel.
                folder.WriteRefusal("demo-wrong.xml");
                string email = "demo", password = "wrong", shown = null;
                bool accepted;
                using (new Dialogs(Account("demo", "wrong"),
                    Dialogs.OnMessage((box, text) => { shown = text; return Dialogs.Click(box, "Retry"); }),
                    Dialogs.On<NetIxmelorAccountInfoForm>(form => Dialogs.Click(form, "Cancel"))))
                {
                    accepted = folder.NewLibrary().DownloadLibrary(ref email, ref password, new List<string>(), new List<string>());
                }

                Assert.False(accepted);
                Assert.Equal("Invalid user or password.", shown);
            }
        }

        [Fact]
        public void DownloadLibrary_RefusesAFolderThatCannotBeWritten()
        {
            using (var folder = new TestFolder())
            {
                string missing = Path.Combine(folder.Root, "missing"), email = "", password = "";
                // The folder does not exist, so the call must fail before it uses the null type
                // lists or opens a dialog.
                var library = new NetIxmelorDownLoadLibrary(missing, false, null, null, null, null);

                Exception ex = Assert.Throws<Exception>(() => library.DownloadLibrary(ref email, ref password, null, null));

                Assert.Equal("No right to download to libary folder: " + missing, ex.Message);
            }
        }

        [Fact]
        public void DownloadLibraryFiles_ReportsEachSetAndSkipsFilesNewerThanTheListing()
        {
            using (var folder = new TestFolder())
            {
                // a.cdf is present with known text and an old listing date, so it must be left
                // alone; a.csv is absent and must come from its zip.
                File.WriteAllText(Path.Combine(folder.Library, "a.cdf"), "installed");
                var current = new LibraryFileDetail { FileName = "a.cdf", URL = folder.Zip("a.cdf"), FileDate = new DateTime(2000, 1, 1) };
                var missing = new LibraryFileDetail { FileName = "a.csv", URL = folder.Zip("a.csv"), FileDate = new DateTime(2000, 1, 1) };
                var set = new LibraryFileDetailList("A") { current, missing };
                var completed = new List<LibraryFileDetailList>();
                var library = folder.NewLibrary();
                // The test expects exactly one report, for this set.
                library.OnDownloadCompleted += s => { lock (completed) completed.Add(s); };

                using (new Dialogs(CheckAndDownload(list => { }, "A")))
                {
                    library.DownloadLibraryFiles(new[] { set });
                }

                Assert.Same(set, completed.Single());
                Assert.Equal(DownloadStatus.Successful, set.Status);
                Assert.False(current.FileDownloaded);
                Assert.Equal("installed", File.ReadAllText(Path.Combine(folder.Library, "a.cdf")));
                Assert.True(missing.FileDownloaded);
                Assert.Equal("content of a.csv", File.ReadAllText(Path.Combine(folder.Library, "a.csv")));
            }
        }

        [Fact]
        public void LibraryFilesForm_RowsTellWhatIsInstalledForTheRequiredType()
        {
            using (var folder = new TestFolder())
            {
                // Only x.cdf, c.cdf and d.csv exist.
                foreach (string name in new[] { "x.cdf", "c.cdf", "d.csv" })
                    File.WriteAllText(Path.Combine(folder.Library, name), "");
                Func<string, string, LibraryFileDetail> file = (name, type) => new LibraryFileDetail { FileName = name, AnnotationType = type };
                var sets = new[]
                {
                    new LibraryFileDetailList("Installed") { file("x.cdf", "Library Files") },
                    new LibraryFileDetailList("Partial") { file("c.cdf", "Library Files"), file("a.csv", "Annotation Files"), file("b.csv", "Annotation Files") },
                    new LibraryFileDetailList("OtherType") { file("d.csv", "Annotation Files"), file("d.cdf", "Library Files") },
                    new LibraryFileDetailList("Absent") { file("e.cdf", "Library Files") }
                };

                // With Library Files required, a row says currently installed when every file
                // exists, lists each missing file followed by '; ' when the required file exists
                // but others do not, and stays empty when the required file is absent, as for
                // OtherType even though d.csv exists.
                using (var form = new NetIxmelorLibraryFilesForm(sets, folder.Library, false, "Library Files"))
                {
                    ListView list = Dialogs.Find<ListView>(form, "libFilesListView");
                    Assert.Equal("currently installed", Row(list, "Installed"));
                    Assert.Equal("Missing Files: a.csv; b.csv; ", Row(list, "Partial"));
                    Assert.Equal("", Row(list, "OtherType"));
                    Assert.Equal("", Row(list, "Absent"));
                }
            }
        }

        [Fact]
        public void LibraryFilesForm_RefusesAZipWhoseEntriesLeaveTheFolder()
        {
            using (var folder = new TestFolder())
            {
                // The only entry is named ../x, which would land in Root beside the library folder
                // if extracted as named.
                var set = new LibraryFileDetailList("Evil") { new LibraryFileDetail { FileName = "x", URL = folder.Zip("evil", "../x") } };
                string shown = null;
                DialogResult result;
                var unreached = new LibraryFileDetailList("Unreached");
                // Both sets are checked, and the closing message must name each of them.
                using (var form = new NetIxmelorLibraryFilesForm(new[] { set, unreached }, folder.Library, false))
                using (new Dialogs(CheckAndDownload(list => { }, "Evil", "Unreached"),
                    Dialogs.OnMessage((box, text) => { shown = text; return Dialogs.Click(box, "OK"); })))
                {
                    // A handler that throws ends the work; the dialog still reports and closes.
                    form.OnDownloadCompleted += s => { throw new InvalidOperationException(); };
                    result = form.ShowDialog();
                }

                // The dialog still ends with OK; the failed set leaves no x outside the library
                // folder.
                Assert.Equal(DialogResult.OK, result);
                Assert.Equal(DownloadStatus.Failed, set.Status);
                Assert.False(File.Exists(Path.Combine(folder.Root, "x")));
                Assert.Contains("Evil", shown);
                Assert.Contains("Unreached", shown);
            }
        }
    }
}
