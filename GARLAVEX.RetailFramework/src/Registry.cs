using System;
using System.Globalization;
using Microsoft.Win32;

namespace GARLAVEX.RetailFramework
{
	/// <summary>
	/// Summary description for Registry.
	/// </summary>
	public class Registry
	{
		private const string Backslash = "\\";
		private const string Forwardslash = "/";
		// regRegistryPathFormat is the format for the registry
		// key path under the root key.
		private const string	regRegistryPathFormat = @"{0}\{1}";

		protected static bool CreateRegistryPath(string RegistryRoot, string RegistryPath)
		{
			RegistryKey iwsBaseKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryRoot, true);
			if (iwsBaseKey == null)
				return false;

			bool fRetValue = true;
			// Split the path, which is assumed to be delimited by
			// backslashes.
			string[] astrPath = RegistryPath.Split(new char[] {'\\', '/'});
			string	strPath = "";
			// Loop across all the path elements.
			foreach (string strPathElement in astrPath)
			{
				if (strPath != "")
					strPath += '\\';
				strPath += strPathElement;
				// Try to create them.
				RegistryKey iwsSub = iwsBaseKey.CreateSubKey(strPath);
				if (iwsSub == null) 
				{
					// If one of them fails, then just bail.
					fRetValue = false;
					break;
				}
				iwsSub.Close();
			}

			iwsBaseKey.Close();
			return fRetValue;
		}

		protected static RegistryKey OpenRegistryKey(string RegistryRoot, string RegistryPath, Boolean fWritable)
		{
			// Form the full registry path.
			string strIwsRegistryPath = String.Format(regRegistryPathFormat, RegistryRoot, RegistryPath);
			// Try to open the registry at that path.
			RegistryKey iwsLocation = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strIwsRegistryPath, fWritable);
			// If we failed to open the registry key and if we want to write a value.
			if (iwsLocation == null)
			{
				// Try to create the path, if we succeeded try to
				// open the key again.
				if (fWritable && CreateRegistryPath(RegistryRoot, RegistryPath))
				{
					iwsLocation = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strIwsRegistryPath, fWritable);
				}
			}

			return iwsLocation;
		}

		public static string GetStringKey(string RegistryRoot, string RegistryPath, string RegistryKey, string strDefault)
		{
			string strRetValue = strDefault;
			// Try to open the registry key, we want to open it read-only.
			RegistryKey iwsLocation = OpenRegistryKey(RegistryRoot, RegistryPath, false);
			if (iwsLocation != null)
			{
				// If we opened it, just attempt to get the value, 
				// if we fail just return the default.
				try
				{
					strRetValue = iwsLocation.GetValue(RegistryKey).ToString();
				}
				catch
				{
					strRetValue = strDefault;
				}

				iwsLocation.Close();
			}

			return strRetValue;
		}

		public static int GetIntegerKey(string RegistryRoot, string RegistryPath, string RegistryKey, int defaultValue)
		{
			string strTemp = GetStringKey(RegistryRoot, RegistryPath, RegistryKey, null);
			if (strTemp == null)
				return defaultValue;
			return Int32.Parse(strTemp, NumberFormatInfo.InvariantInfo);
		}

		public static void SetStringKey(string RegistryRoot, string RegistryPath, string RegistryKey, string strSave)
		{
			// Try to open the registry, we want to open it writable.
			RegistryKey iwsLocation = OpenRegistryKey(RegistryRoot, RegistryPath, true);
			if (iwsLocation != null)
			{
				// In here we just attempt to set the value.
				try
				{
					iwsLocation.SetValue(RegistryKey, strSave);
				}
				catch
				{
				}

				iwsLocation.Close();
			}
		}

		public static void SetIntegerKey(string RegistryRoot, string RegistryPath, string RegistryKey, int iSave)
		{
			// We'll just convert it to a string and save as a string value.
			string strSave = iSave.ToString();
			SetStringKey(RegistryRoot, RegistryPath, RegistryKey, strSave);
		}
	}
}
