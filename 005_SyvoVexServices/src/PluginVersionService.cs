/*
 * Lists installations of the plugin by scanning the Windows Installer UserData tree under
 * HKEY_LOCAL_MACHINE. The LocalSystem SID key is read as machine-wide, the current user's SID key
 * as per-user, and every other SID key as another user's install. Under each Products subkey, an
 * InstallProperties key whose DisplayName matches the plugin name, ignoring case, becomes one
 * PluginInstallation. DetectOldUserInstallations keeps only the per-user results.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Security.Principal;

namespace SyvoVex.Services
{
	public static class PluginVersionService
	{
		public const string ZenvatroPlugin4RevitDisplayName = "Braledor Plugin 4 Revit";

		/// <summary>
		/// NotInstalled is the default value, but none of the scans here assign it;
		/// DetectOldUserInstallations still filters it out.
		/// </summary>
		public enum InstallationContexts
		{
			NotInstalled = 0,
			Everyone,
			JustCurrentUser,
			OtherUser
		};

		public static List<PluginInstallation> GetListOfInstallations()
		{
			var listOfInstallations = new List<PluginInstallation>();

			const string InstalledProductsKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\{0}\\Products\\";

			//Check "S-1-5-18" for installations for everyone (and current user).
			var everyoneRegistryKey = string.Format(InstalledProductsKey, "S-1-5-18");
			// S-1-5-18 is the well-known LocalSystem SID, under which Windows Installer records
			// installs made for all users.
			CheckInstallationInKey(everyoneRegistryKey, "S-1-5-18", InstallationContexts.Everyone, listOfInstallations);

			//Check current use for Installations for just the current user.
			var currentUserSid = WindowsIdentity.GetCurrent().User.Value;
			var currentRegistryKey = string.Format(InstalledProductsKey, currentUserSid);
			CheckInstallationInKey(currentRegistryKey, currentUserSid, InstallationContexts.JustCurrentUser, listOfInstallations);

			// Check all other users
			CheckOtherUserInstallations(everyoneRegistryKey, currentRegistryKey, listOfInstallations);

			return listOfInstallations;
		}

		private static void CheckInstallationInKey(string registryKey, string sid, InstallationContexts context, List<PluginInstallation> resultList)
		{
			using (var RegistryKey = Registry.LocalMachine.OpenSubKey(registryKey))
			{
				// A SID with no Products key adds nothing rather than failing.
				if (RegistryKey == null) return;

				foreach (var subKeyName in RegistryKey.GetSubKeyNames())
				{
					// Products without an InstallProperties subkey open as null, which
					// IsZenvatroPluginInstallation treats as not matching.
					using (var RegistryKeyVersion = RegistryKey.OpenSubKey(subKeyName + "\\InstallProperties"))
					{
						if (IsZenvatroPluginInstallation(RegistryKeyVersion))
						{
							resultList.Add(CreatePluginInstallation(RegistryKeyVersion, subKeyName, context, sid));
						}
					}
				}
			}
		}

		private static void CheckOtherUserInstallations(string everyOneKey, string justCurrentUserkey, List<PluginInstallation> resultList)
		{
			// Opens the 64-bit registry view explicitly, whatever the bitness of the host process.
			using (var view32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
			{
				var list = view32.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\")
								.GetSubKeyNames();
				foreach (var sid in list)
				{
					var InstalledProductsKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\" + sid + "\\Products\\";
					// Compares the built key paths so the LocalSystem and current-user SIDs,
					// already scanned with their own contexts, are not added again as OtherUser.
					if (InstalledProductsKey == everyOneKey)
						continue;
					if (InstalledProductsKey == justCurrentUserkey)
						continue;
					CheckInstallationInKey(InstalledProductsKey, sid, InstallationContexts.OtherUser, resultList);
				}
			}
		}

		private static bool IsZenvatroPluginInstallation(RegistryKey rk)
		{
			if (rk == null)
				return false;

			var displayName = rk.GetValue("DisplayName")?.ToString();
			return ZenvatroPlugin4RevitDisplayName.Equals(displayName, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Product is set to the Products subkey name; a missing DisplayVersion value makes
		/// ToString throw.
		/// </summary>
		private static PluginInstallation CreatePluginInstallation(RegistryKey rk, string product, InstallationContexts context, string sid) => new PluginInstallation
		{
			Version = rk.GetValue("DisplayVersion").ToString(),
			Product = product,
			InstallationContext = context,
			UserName = GetUserNameFromSID(sid)
		};

		// List all installations except the one in the All Users Files directory
		public static List<PluginInstallation> DetectOldUserInstallations()
		{
			var list = new List<PluginInstallation>();
			foreach (var installation in GetListOfInstallations())
			{
				// Keeps JustCurrentUser and OtherUser entries only.
				if (installation.InstallationContext == InstallationContexts.Everyone ||
					installation.InstallationContext == InstallationContexts.NotInstalled)
					continue;
				list.Add(installation);
			}

			return list;
		}

		/// <summary>
		/// Resolves a SID to an account name such as NT AUTHORITY\SYSTEM; a SID with no mapped
		/// account is returned as the raw SID string.
		/// </summary>
		private static string GetUserNameFromSID(string sid)
		{
			var sIdentifier = new SecurityIdentifier(sid);
			try
			{
				var ntAccount = sIdentifier.Translate(typeof(NTAccount));
				return ntAccount.ToString();
			}
			catch (IdentityNotMappedException)
			{
				return sid;
			}
		}
	}
}
