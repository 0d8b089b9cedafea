using System;
using System.Collections.Generic;
using EvsaLia;

namespace Example
{
    /// <summary>
    /// Does what a calling program does: asks for the account, then downloads the chosen sets into
    /// the library folder given as the argument. The listing URL is the first line of the file
    /// NetIxmelorAnnotationListingUrl beside Example.exe.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            string folder = args.Length > 0 ? args[0] : Environment.CurrentDirectory;
            var library = new NetIxmelorDownLoadLibrary(folder, false, null, null, null, null);
            library.RemoveEntry = NetIxmelorDownLoadLibrary.RemoveNetIxmelorEntry;
            library.OnDownloadCompleted += set => Console.WriteLine("{0}: {1}", set.Name, set.Status);

            string email = string.Empty, password = string.Empty;
            try
            {
                bool accepted = library.DownloadLibrary(ref email, ref password,
                    new List<string> { "Library Files" }, new List<string> { "Library Files", "Annotation Files" });
                Console.WriteLine(accepted ? "Account {0} accepted." : "No account was accepted.", email);
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
