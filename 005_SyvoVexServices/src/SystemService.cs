/*
 * Looks in the current user's Explorer registry data for a file extension to tell whether any
 * program is registered to open it.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;

namespace SyvoVex.Services
{
    public static class SystemService
    {
        public static bool HasAssociatedProgram(string ext)
        {
            var list = new List<string>();

            var accessibleExt = $"Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\{ext}";

            // OpenSubKey returns null when the key is missing, so an extension with no such key
            // leaves the list empty.
            using (var subkey = Registry.CurrentUser.OpenSubKey($"{accessibleExt}\\OpenWithProgids"))
            {
                if (subkey is not null)
                {
                    var valuesSub = subkey.GetValueNames();

                    foreach (var valueSub in valuesSub)
                    {
                        list.Add(valueSub);
                    }
                }
            }

            // True when the OpenWithProgids key has at least one value name, whatever data the
            // values hold.
            return list.Any();
        }
    }
}
