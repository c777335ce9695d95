/*
 * Builds paths under the app's personal folder, whose location is read once when the type
 * initializes.
 */
using System;
using System.IO;

namespace CymeVel.Utils
{
	public static class FileHelper
	{
		public static string GetPath(string path)
		{
			return Path.Combine(AppStoragePath, path);
		}

		#region Static objects
		static string GetAppStoragePath()
		{
		    return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
		}

		public static string AppStoragePath { get; } = GetAppStoragePath();
	    #endregion Static objects
    }
}
