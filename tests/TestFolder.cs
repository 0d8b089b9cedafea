using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace EvsaLia.Tests
{
    /// <summary>
    /// A temporary folder holding what the server would: zips and listings, reached by file:// URLs,
    /// and an empty library folder beside them.
    /// </summary>
    internal sealed class TestFolder : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "evsalia-" + Guid.NewGuid().ToString("N"));
        public readonly string Library;

        public TestFolder()
        {
            Library = Path.Combine(Root, "lib");
            Directory.CreateDirectory(Library);
        }

        /// <summary>
        /// A library on this folder, reading the listing "{user}-{password}.xml" and dropping what
        /// RemoveNetIxmelorEntry drops.
        /// </summary>
        public NetIxmelorDownLoadLibrary NewLibrary()
        {
            var library = new NetIxmelorDownLoadLibrary(Library, false, null, null, null, null);
            library.NetIxmelorAnnotationListingUrlBase = Url("{0}-{1}.xml");
            library.RemoveEntry = NetIxmelorDownLoadLibrary.RemoveNetIxmelorEntry;
            return library;
        }

        public string Url(string name)
        {
            return new Uri(Root).AbsoluteUri + "/" + name;
        }

        /// <summary>Writes name.zip holding one entry (by default name itself) and returns its URL.</summary>
        public string Zip(string name, string entryName = null)
        {
            using (var zip = ZipFile.Open(Path.Combine(Root, name + ".zip"), ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry(entryName ?? name).Open()))
            {
                writer.Write("content of " + name);
            }
            return Url(name + ".zip");
        }

        public string Write(string name, string text)
        {
            File.WriteAllText(Path.Combine(Root, name), text);
            return Url(name);
        }

        /// <summary>
        /// The listing both readers are given: HG-U133A with library, annotation and array-set
        /// files, Mouse430_2 with annotation files only, and Mapping10K_Xba142.
        /// </summary>
        public string WriteSampleListing(string name)
        {
            var xml = new StringBuilder("<NetIxmelorAnnotFileList>");
            xml.Append("<Array name=\"HG-U133A\">")
                .Append(Annotation("Library Files", "HG-U133A.cdf"))
                .Append(Annotation("Annotation Files", "HG-U133A.annot.csv"))
                .Append(Annotation("Array Set File", "HG-U133A.ars"))
                .Append("</Array><Array name=\"Mouse430_2\">")
                .Append(Annotation("Annotation Files", "Mouse430_2.annot.csv"))
                .Append("</Array><Array name=\"Mapping10K_Xba142\">")
                .Append(Annotation("Library Files", "Mapping10K_Xba142.cdf"))
                .Append("</Array></NetIxmelorAnnotFileList>");
            return Write(name, xml.ToString());
        }

        /// <summary>The server's answer to a refused account: Status "Invalid user or password.".</summary>
        public string WriteRefusal(string name)
        {
            return Write(name, "<NetIxmelorAnnotFileList><Status>Invalid user or password.</Status></NetIxmelorAnnotFileList>");
        }

        private string Annotation(string type, string file)
        {
            return "<Annotation type=\"" + type + "\"><File name=\"" + file + "\" date=\"2026-01-02T03:04:05\" size=\"123\">"
                + "<URL size=\"45\">" + Zip(file) + "</URL></File></Annotation>";
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
