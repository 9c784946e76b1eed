/*
 * Stores schedule editor layouts as one indented JSON document in the user data folder. Each
 * change reads the whole list, edits it in memory and writes all of it back. Load, Save and Delete
 * catch and log any exception, so a missing, blank or unreadable file gives an empty list and a
 * failed write goes unnoticed by callers. Save matches layouts by name, while Delete matches them
 * by Id.
 */
using Newtonsoft.Json;
using SyvoVex.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SyvoVex.Services
{
	public static class ScheduleEditorLayoutService
	{
		private static string FilePath => Path.Combine(RegistryService.UserDataFolderPath, "ScheduleEditorLayouts.json");

		public static IList<ScheduleEditorLayout> Load()
		{
			try
			{
				return ReadAll();
			}
			catch (Exception ex)
			{
				LoggerService.LogException(ex);
				return new List<ScheduleEditorLayout>();
			}
		}

		public static void Save(ScheduleEditorLayout layout)
		{
			try
			{
				List<ScheduleEditorLayout> layouts = ReadAll();
				// Names are compared ignoring case, so saving "Doors" replaces a stored "doors" in
				// the same position rather than adding a second entry.
				int index = layouts.FindIndex(l => string.Equals(l.Name, layout.Name, StringComparison.OrdinalIgnoreCase));
				if (index >= 0)
				{
					layouts[index] = layout;
				}
				else
				{
					layouts.Add(layout);
				}

				WriteAll(layouts);
			}
			catch (Exception ex)
			{
				LoggerService.LogException(ex);
			}
		}

		public static void Delete(string layoutId)
		{
			try
			{
				List<ScheduleEditorLayout> layouts = ReadAll();
				layouts.RemoveAll(l => l.Id == layoutId);
				WriteAll(layouts);
			}
			catch (Exception ex)
			{
				LoggerService.LogException(ex);
			}
		}

		private static List<ScheduleEditorLayout> ReadAll()
		{
			if (!File.Exists(FilePath))
			{
				return new List<ScheduleEditorLayout>();
			}

			string json = File.ReadAllText(FilePath);
			if (string.IsNullOrWhiteSpace(json))
			{
				return new List<ScheduleEditorLayout>();
			}

			ScheduleEditorLayoutStore store = JsonConvert.DeserializeObject<ScheduleEditorLayoutStore>(json);

			// A JSON value of null or a store without a Layouts list both come back as an empty
			// list, never null.
			return store?.Layouts?.ToList() ?? new List<ScheduleEditorLayout>();
		}

		private static void WriteAll(List<ScheduleEditorLayout> layouts)
		{
			ScheduleEditorLayoutStore store = new ScheduleEditorLayoutStore
			{
				Layouts = layouts
			};

			string json = JsonConvert.SerializeObject(store, Formatting.Indented);

			string directory = Path.GetDirectoryName(FilePath);
			// The folder is created before the first write, because File.WriteAllText throws when
			// the directory is missing.
			if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}

			File.WriteAllText(FilePath, json);
		}
	}
}
