// Stands in for the native zip plugin that src/ZipUtil.cs calls through the Android bridge: real zip archives with System.IO.Compression, entries named by file name.
using System.IO;
using System.IO.Compression;

namespace com.tsw
{
	public static class zipper
	{
		public static void unzip(string zipFilePath, string location)
		{
			ZipFile.ExtractToDirectory(zipFilePath, location, true);
		}

		public static void zip(string zipFileName, string[] files)
		{
			File.Delete(zipFileName);
			using (ZipArchive archive = ZipFile.Open(zipFileName, ZipArchiveMode.Create))
				foreach (string file in files)
					if (File.Exists(file)) archive.CreateEntryFromFile(file, Path.GetFileName(file));
		}
	}
}
