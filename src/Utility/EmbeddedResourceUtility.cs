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
			Assembly assm = Assembly.GetExecutingAssembly();
			Stream resrs = assm.GetManifestResourceStream(resourcePath);
			if(resrs != null)
			{
				StreamReader reader = new StreamReader(resrs);
				try
				{
					contents = reader.ReadToEnd();
				}
				finally
				{
					reader.Close(); resrs.Close();
				}
			}
			return contents;
		}
	}
}
