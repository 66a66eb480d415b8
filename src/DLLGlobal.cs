/*
 * Keeps a per-user run count in the current user's registry and reports whether that count is
 * still within 250 runs. The registry is read and written only on the first call in a process, and
 * later calls reuse the static count.
 */
using System;
using Microsoft.Win32;
using System.Reflection;

namespace Valsatia.Forms
{
    class DLLGlobal
    {
        /// <summary>
        /// Zero means the registry has not yet been read in this process.
        /// </summary>
        private static int RunCount = 0;

        internal static bool CheckDemo()
        {
            if (Utilities.IsDesignMode())
                return true;
            if (RunCount == 0)
            {
                // Get the main key
                RegistryKey rk = Registry.CurrentUser;
                // Open the software subkey
                RegistryKey sk1 = rk.OpenSubKey("Software", true);
                // Add this application to the registry 
                RegistryKey key = sk1.CreateSubKey("DState");
                RegistryKey k = key.CreateSubKey("Comp2");

                string ver1 = Assembly.GetExecutingAssembly().GetName().Version.ToString();

                RunCount = (int)k.GetValue("Value", 0);
                RunCount++;
                // Restart the count when the stored version differs
                if (ver1 != (string)k.GetValue("Version", ""))
                    RunCount = 1;

                k.SetValue("Value", (int)RunCount);
                k.SetValue("Version", ver1);

                k.Close();
                key.Close();
                sk1.Close();
                rk.Close();
            }

            // For example, a stored count of 250 under the same version becomes 251, and the check
            // fails.
            if (RunCount > 250)
                return false;
            return true;
        }
	}
}
