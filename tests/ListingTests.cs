/*
 * Checks the listing readers and their helpers against listings and zips a TestFolder writes.
 * GetAllLibraryFilesInfo and RetrieveLibraryFileList each run with a good account, a password
 * holding '#', and a refused account; the second reads its URL pattern from a setting file beside
 * the program. Parallel runs are off for the assembly, as that file and the open-forms list
 * Dialogs reads are shared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvsaLia.Tests
{
    public class ListingTests
    {
        [Fact]
        public void GetAllLibraryFilesInfo_ReadsSetsDropsRemovedEntriesAndReportsStatus()
        {
            using (var folder = new TestFolder())
            {
                // Both listings sit in Root under the names {0}-{1}.xml gives for demo with each
                // password.
                folder.WriteSampleListing("demo-secret.xml");
                folder.WriteRefusal("demo-wrong.xml");
                var library = folder.NewLibrary();

                Dictionary<string, LibraryFileDetailList> sets;
                string error;
                Assert.True(library.GetAllLibraryFilesInfo("demo", "secret", out sets, out error));
                Assert.Null(error);
                // Mapping10K_Xba142 is gone as a removed entry, while Mouse430_2 stays though it
                // has no library file, as this call takes no type lists.
                Assert.Equal(new[] { "HG-U133A", "Mouse430_2" }, sets.Keys.OrderBy(k => k));
                // The array-set file is absent and names keep the listing's case.
                Assert.Equal(new[] { "HG-U133A.cdf", "HG-U133A.annot.csv" }, sets["HG-U133A"].Select(f => f.FileName));
                LibraryFileDetail cdf = sets["HG-U133A"][0];
                Assert.Equal("Library Files", cdf.AnnotationType);
                Assert.Equal(folder.Url("HG-U133A.cdf.zip"), cdf.URL);
                Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), cdf.FileDate);
                // Size comes from the File element and zipped size from the URL element, 123 and
                // 45 in the sample.
                Assert.Equal(123, cdf.FileSize);
                Assert.Equal(45, cdf.ZipFileSize);
                // Reading leaves no copy of the listing in the library folder.
                Assert.False(File.Exists(Path.Combine(folder.Library, "NetIxmelorAnnotFileList.xml")));

                // A '#' in the password must not start a URL fragment, or this copied listing
                // would not be found.
                File.Copy(Path.Combine(folder.Root, "demo-secret.xml"), Path.Combine(folder.Root, "demo-p#1.xml"));
                Assert.True(library.GetAllLibraryFilesInfo("demo", "p#1", out sets, out error));
                Assert.Equal(2, sets.Count);

                Assert.False(library.GetAllLibraryFilesInfo("demo", "wrong", out sets, out error));
                Assert.Equal("Invalid user or password.", error);
                Assert.Null(sets);
            }
        }

        [Fact]
        public void RetrieveLibraryFileList_ReadsTheListingNamedBesideTheProgram()
        {
            // The setting file sits beside the test runner, so finally removes it even when an
            // assertion fails.
            string setting = Path.Combine(Application.StartupPath, "NetIxmelorAnnotationListingUrl");
            using (var folder = new TestFolder())
            {
                try
                {
                    folder.WriteSampleListing("demo-secret.xml");
                    folder.WriteRefusal("demo-wrong.xml");
                    File.WriteAllText(setting, folder.Url("{0}-{1}.xml") + "\n");
                    var reader = new NetIxmelorLibraryFiles { StoreDirectory = folder.Library };
                    // Drops only names starting with Mapping10K, leaving the other two sets to the
                    // type filters.
                    reader.RemoveEntry = (kind, entry) => kind == NetIxmelorLibraryFiles.NameOrValue.NAME && entry.StartsWith("Mapping10K");

                    // Mouse430_2 lacks the required library type and the array-set type is not in
                    // the second list, so one set of two files remains, typed and named in lower
                    // case.
                    Assert.True(reader.RetrieveLibraryFileList("demo", "secret",
                        new List<string> { "library files" }, new List<string> { "library files", "annotation files" }));
                    LibraryFileDetailList set = reader.LibraryFiles.Values.Single();
                    Assert.Equal("HG-U133A", set.Name);
                    Assert.Equal(new[] { "library files", "annotation files" }, set.Select(f => f.AnnotationType));
                    Assert.Equal(new[] { "hg-u133a.cdf", "hg-u133a.annot.csv" }, set.Select(f => f.FileName));
                    Assert.Equal(folder.Url("HG-U133A.cdf.zip"), set[0].URL);
                    Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), set[0].FileDate);
                    Assert.Equal(123, set[0].FileSize);
                    Assert.Equal(45, set[0].ZipFileSize);
                    // Nothing is written to the store folder.
                    Assert.Empty(Directory.GetFiles(folder.Library));

                    File.Copy(Path.Combine(folder.Root, "demo-secret.xml"), Path.Combine(folder.Root, "demo-p#1.xml"));
                    Assert.True(reader.RetrieveLibraryFileList("demo", "p#1", null, null));

                    Assert.False(reader.RetrieveLibraryFileList("demo", "wrong", null, null));
                    Assert.Equal("Invalid user or password.", reader.ErrorMessage);
                    // A refusal clears LibraryFiles and puts the Status text in ErrorMessage.
                    Assert.Null(reader.LibraryFiles);
                }
                finally
                {
                    File.Delete(setting);
                }
            }
        }

        [Fact]
        public void FilterByFileTypes_KeepsTheGivenTypesIgnoringCase()
        {
            var set = new LibraryFileDetailList("HG-U133A")
            {
                new LibraryFileDetail { FileName = "a.cdf", AnnotationType = "Library Files" },
                new LibraryFileDetail { FileName = "a.csv", AnnotationType = "Annotation Files" }
            };
            var library = new NetIxmelorDownLoadLibrary("lib", false, null, null, null, null);

            // The type match ignores case, and the copy keeps the set's name.
            LibraryFileDetailList filtered = library.FilterByFileTypes(set, new[] { "library files" });

            Assert.Equal("HG-U133A", filtered.Name);
            Assert.Equal("a.cdf", filtered.Single().FileName);
        }

        [Fact]
        public void DownloadFileAndUnzip_PutsTheFileInTheFolder()
        {
            using (var folder = new TestFolder())
            {
                var library = new NetIxmelorDownLoadLibrary(folder.Library, false, null, null, null, null);

                library.DownloadFileAndUnzip(folder.Zip("a.cdf"), Path.Combine(folder.Root, "copy.zip"), folder.Library);

                // Only the extracted entry's content in the library folder is checked.
                Assert.Equal("content of a.cdf", File.ReadAllText(Path.Combine(folder.Library, "a.cdf")));
            }
        }

        [Fact]
        public void LibraryFileDetailList_FindsByTypeFileAndUrl()
        {
            var cdf = new LibraryFileDetail { FileName = "a.cdf", AnnotationType = "Library Files", URL = "http://host/a.cdf.zip" };
            var csv = new LibraryFileDetail { FileName = "a.csv", AnnotationType = "Annotation Files", URL = "http://host/a.csv.zip" };
            var set = new LibraryFileDetailList("A") { cdf, csv };

            Assert.Same(csv, set.GetFileDetailForAnnotationType("Annotation Files"));
            Assert.Same(cdf, set.GetFileDetailForFile("a.cdf"));
            // A different host still finds a.csv, so this lookup does not compare whole URLs; a
            // null URL finds nothing.
            Assert.Same(csv, set.GetFileDetailForURL("http://other/a.csv.zip"));
            Assert.Null(set.GetFileDetailForAnnotationType("Array Set File"));
            Assert.Null(set.GetFileDetailForFile("b.cdf"));
            Assert.Null(set.GetFileDetailForURL(null));
        }
    }
}
