using System;
using System.Globalization;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace IxmelorUtils
{
    public static class IxmelorUtils
    {
        /// <summary>
        /// True only when a file can be created and removed in dir.
        /// </summary>
        public static bool CanWriteToDirectory(string dir)
        {
            try
            {
                string probe = Path.Combine(dir, Guid.NewGuid().ToString("N") + ".tmp");
                using (File.Create(probe))
                {
                }
                File.Delete(probe);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static string AddToPath(string dir, string fileName)
        {
            return Path.Combine(dir, fileName);
        }

        /// <summary>
        /// The name without its folder and extension.
        /// </summary>
        public static string GetFileTitle(string name)
        {
            return Path.GetFileNameWithoutExtension(name);
        }

        public static void SetCurrentCulture()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
        }

        /// <summary>
        /// Grants the local Users group read and write on the file. Throws where access-control
        /// lists are not supported.
        /// </summary>
        public static void AddUserFileReadWriteAccess(string file)
        {
            FileSecurity security = File.GetAccessControl(file);
            SecurityIdentifier users = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
            security.AddAccessRule(new FileSystemAccessRule(users, FileSystemRights.Read | FileSystemRights.Write, AccessControlType.Allow));
            File.SetAccessControl(file, security);
        }
    }
}
