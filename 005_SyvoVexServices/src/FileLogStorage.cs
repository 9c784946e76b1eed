/*
 * Writes log lines to one text file, reopening it in append mode for every write so that no handle
 * stays open. A failed write is sent to LoggerService after it is reinitialised with null.
 */
using System;
using System.IO;

namespace SyvoVex.Services
{
	internal class FileLogStorage : IZenvatroLogStorage
	{
		private string _logFileName;

		public FileLogStorage(string filePath)
		{
            _logFileName = filePath;
			using (var writer = new StreamWriter(_logFileName, true))
			{
				writer.WriteLine("Init.");
			}
		}

		public string GetLog()
		{
			return File.ReadAllText(_logFileName);
		}

		public void AppendLine(string message)
		{
			try
			{
				using (var writer = new StreamWriter(_logFileName, true))
				{
					writer.WriteLine(message);
				}
			}
			catch (Exception ex)
			{
                LoggerService.Init(null);
                LoggerService.LogException(ex);
			}
		}
	}
}
