/*
 * Reads a text resource embedded in the executing assembly by its full manifest name, and returns
 * its contents, or null when no resource has that name.
 */
using System;
using System.IO;
using System.Reflection;

namespace Syteto.SQLTester.Utility
{
	/// <summary>
	/// Class that helps you read string/text contents of embedded resources.
	/// </summary>
	public static class EmbeddedResourceUtility
	{
		public static String GetEmbeddedResourceText(String resourcePath)
		{
			String contents = null;
			Assembly assembly = Assembly.GetExecutingAssembly();
			Stream resourceStream = assembly.GetManifestResourceStream(resourcePath);
			if(resourceStream != null)
			{
				// StreamReader decodes as UTF-8 unless a byte-order mark says otherwise.
				StreamReader reader = new StreamReader(resourceStream);
				try
				{
					contents = reader.ReadToEnd();
				}
				finally
				{
					// Both the reader and the stream are closed in finally, so they are released
					// even when reading throws.
					reader.Close(); resourceStream.Close();
				}
			}
			return contents;
		}
	}
}
