// Stands in for the native zip plugin behind ZipUtil (the Android "com.tsw.zipper" class): real zip archives with System.IO.Compression, entries named by file name.
using System.IO;
using System.IO.Compression;

public class ZipUtil
{
	public static void Unzip(string zipFilePath, string location)
	{
		ZipFile.ExtractToDirectory(zipFilePath, location, true);
	}

	public static void Zip(string zipFileName, params string[] files)
	{
		File.Delete(zipFileName);
		using (ZipArchive archive = ZipFile.Open(zipFileName, ZipArchiveMode.Create))
			foreach (string file in files)
				if (File.Exists(file)) archive.CreateEntryFromFile(file, Path.GetFileName(file));
	}
}
