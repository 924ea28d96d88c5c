/*
 * Packs and unpacks zip files by calling static Java methods through AndroidJavaClass, so it works
 * only on Android.
 */
using UnityEngine;

public class ZipUtil
{
	public static void Unzip(string zipFilePath, string location)
	{
		using (AndroidJavaClass zipper = new AndroidJavaClass ("com.tsw.zipper"))
		{
			zipper.CallStatic ("unzip", zipFilePath, location);
		}
	}
	
	public static void Zip(string zipFileName, params string[] files)
	{
		using (AndroidJavaClass zipper = new AndroidJavaClass ("com.tsw.zipper"))
		{
			zipper.CallStatic ("zip", zipFileName, files);
		}
	}
}
