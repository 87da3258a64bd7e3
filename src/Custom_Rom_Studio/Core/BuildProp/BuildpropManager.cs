/*
 * Holds build.prop key/value pairs for the Custom ROM Studio area, kept under the roaming
 * application-data folder in DroidManager\CustomRomStudio\Buildprop: Build.prop for the built-in
 * set and Build.prop-New for the user set. RefreshLists loads both files, and CreateList splits
 * each "key:value" line at its first colon into parallel key and value lists. getSpecificValue,
 * getKeys and KeyExists read the lists. SaveValues(key, value), EditExisting and DeleteKey change
 * them, and SaveValues() rewrites both files. EditExisting reads the flag its KeyExists call has
 * just set, and getKeys fills a WPF ListBox from a thread-pool thread.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Collections.Generic;
using DroidManager.Core;

namespace DroidManager.Custom_Rom_Studio.Core.BuildProp
{
	internal class BuildpropManager
	{
		private StringReader str;
		private StringReader str2;
		/// <summary>
		/// lstKey/lstValue (Build.prop) and lstNewKeys/lstNewValues (Build.prop-New) are parallel:
		/// the value at index i belongs to the key at index i, and each line of a multi-line value
		/// is its own entry.
		/// </summary>
		private List<string> lstKey;
		private List<string> lstValue;
		private string userValuesPath;
		private string builtInValuesPath;
		private List<string> lstNewKeys;
		private List<string> lstNewValues;
		/// <summary>
		/// Set by KeyExists to 0 when the key was found in the built-in list and to 1 when it is
		/// only in the user list. It is untouched when nothing matched.
		/// </summary>
		private int flag;

		public BuildpropManager()
		{
			try
			{
				builtInValuesPath = Path.Combine(new string[]
					{
						Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData),
						"DroidManager",
						"CustomRomStudio",
						"Buildprop",
						"Build.prop"
					});
				userValuesPath = Path.Combine(new string[]
					{
						Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData),
						"DroidManager",
						"CustomRomStudio",
						"Buildprop",
						"Build.prop-New"
					});
				// Runs when the user file is missing. The empty writer is opened and closed only
				// to leave a zero-length file.
				if (!Directory.Exists(userValuesPath) && !File.Exists(userValuesPath))
				{
					// On a fresh PC the folder is made first, so the empty user file can be created.
					Directory.CreateDirectory(Path.GetDirectoryName(userValuesPath));
					using (FileStream fileStream = new FileStream(userValuesPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
					{
						using (new StreamWriter(fileStream))
							;
					}
				}
				RefreshLists();
			}
			catch (Exception ex)
			{
				// Errors here are only shown, not logged.
				MessageBox.Show("Failed to load local build.prop file." + ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		public void RefreshLists()
		{
			lstNewKeys = new List<string>();
			lstNewValues = new List<string>();
			lstValue = new List<string>();
			lstKey = new List<string>();
			try
			{
				// OpenOrCreate makes a missing file as empty. A failure reading the user file is
				// ignored, while one on the built-in file below is shown.
				using (FileStream fileStream = new FileStream(userValuesPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
				{
					using (StreamReader streamReader = new StreamReader(fileStream))
						str = new StringReader(streamReader.ReadToEnd());
				}
			}
			catch (Exception ex)
			{
			}
			try
			{
				using (FileStream fileStream = new FileStream(builtInValuesPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
				{
					using (StreamReader streamReader = new StreamReader(fileStream))
						str2 = new StringReader(streamReader.ReadToEnd());
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			// The lists are filled before this returns, so callers can read keys right away.
			CreateList(new List<StringReader>
					{
						str,
						str2
					});
		}

		private void CreateList(object obj)
		{
			List<StringReader> stringReaderList = (List<StringReader>)obj;
			StringReader stringReader1 = stringReaderList[0];
			StringReader stringReader2 = stringReaderList[1];
			try
			{
				// A line with no colon, even an empty one, makes IndexOf give -1, and Substring
				// then throws before any Add. The catch logs it and skips the rest of that text,
				// with both lists still the same length.
				while (stringReader1.Peek() != -1)
				{
					string s = stringReader1.ReadLine();
					lstNewKeys.Add(s.Substring(0, s.IndexOf(":")));
					lstNewValues.Add(s.Substring(s.IndexOf(":") + 1));
				}
			}
			catch (Exception ex)
			{
				LogWriter.WriteError(ex.Message, "Reading Custom Build.prop Values", new string[]
						{
							"Stack Trace:",
							ex.StackTrace
						});
			}
			try
			{
				while (stringReader2.Peek() != -1)
				{
					string s = stringReader2.ReadLine();
					lstKey.Add(s.Substring(0, s.IndexOf(":")));
					lstValue.Add(s.Substring(s.IndexOf(":") + 1));
				}
			}
			catch (Exception ex)
			{
				LogWriter.WriteError(ex.Message, "Reading Default Build.prop Values", new string[]
						{
							"Stack Trace:",
							ex.StackTrace
						});
			}
		}

		/// <summary>
		/// Returns the built-in values when Key is in lstKey, and the user values only otherwise.
		/// Each value is followed by "\n", and an unknown key gives "". Matching is case-sensitive.
		/// </summary>
		public string getSpecificValue(string Key)
		{
			string str = "";
			if (lstKey.Contains(Key))
			{
				for (int index = 0; index < lstKey.Count; ++index)
				{
					if (lstKey[index] == Key)
						str = str + lstValue[index] + "\n";
				}
			}
			else
			{
				for (int index = 0; index < lstNewKeys.Count; ++index)
				{
					if (lstNewKeys[index] == Key)
						str = str + lstNewValues[index] + "\n";
				}
			}
			return str;
		}

		public void getKeys(ListBox lstBuildProp)
		{
			lstBuildProp.Items.Clear();
			// Items.Clear runs on the caller's thread, which must own the box. Filling happens
			// later on a pool thread.
			ThreadPool.QueueUserWorkItem(AddItemsToListBox, lstBuildProp);
		}

		/// <summary>
		/// Each run of equal neighbouring keys becomes one item, with the key as Content and its
		/// values as Tag. Keys [a, a, b] with values [1, 2, 3] give a with "1\n2\n" and b with "3",
		/// because the last entry, when alone, gets no newline. The user loop adds its own items,
		/// so a key in both lists appears twice.
		/// </summary>
		private void AddItemsToListBox(object obj)
		{
			try
			{
				ListBox l = (ListBox)obj;
				int index1 = 0;
				string value = "";
				string key = "";
				while (index1 < lstKey.Count)
				{
					if (index1 != lstKey.Count - 1)
					{
						key = lstKey[index1];
						value = value + lstValue[index1] + "\n";
						if (lstKey[index1] != lstKey[index1 + 1])
						{

							// key and value are captured variables. Invoke waits, up to its
							// timeout, for the add on the UI thread before value is reset.
							l.Dispatcher.Invoke((Action)(() => l.Items.Add(new ListBoxItem
							{
								Content = key,
								Tag = value,
								Height = 30.0
							})), TimeSpan.FromSeconds(1.0), System.Windows.Threading.DispatcherPriority.Background);
							value = "";
						}
						++index1;
					}
					else
					{
						// At the last entry, close the run it continues, or add it alone.
						if (index1 != 0 && lstKey[index1] == lstKey[index1 - 1])
						{
							key = lstKey[index1];
							value = value + lstValue[index1] + "\n";
							l.Dispatcher.Invoke((Action)(() => l.Items.Add(new ListBoxItem
							{
								Content = key,
								Tag = value,
								Height = 30.0
							})), TimeSpan.FromMilliseconds(550.0), System.Windows.Threading.DispatcherPriority.Background);
						}
						else
						{
							key = lstKey[index1];
							value = lstValue[index1];
							l.Dispatcher.Invoke((Action)(() => l.Items.Add(new ListBoxItem
							{
								Content = key,
								Tag = value,
								Height = 30.0
							})), TimeSpan.FromMilliseconds(550.0), System.Windows.Threading.DispatcherPriority.Background);
						}
						++index1;
					}
				}
				// The custom keys start with no text left over from the built-in loop.
				value = "";
				for (int index2 = 0; index2 < lstNewKeys.Count; ++index2)
				{
					if (index2 != lstNewKeys.Count - 1)
					{
						key = lstNewKeys[index2];
						value = value + lstNewValues[index2] + "\n";
						if (lstNewKeys[index2] != lstNewKeys[index2 + 1])
						{
							l.Dispatcher.Invoke((Action)(() => l.Items.Add(new ListBoxItem
							{
								Content = key,
								Tag = value,
								Height = 30.0
							})), TimeSpan.FromMilliseconds(550.0), System.Windows.Threading.DispatcherPriority.Background);
							value = "";
						}
					}
					else
					{
						if (index2 != 0 && lstNewKeys[index2] == lstNewKeys[index2 - 1])
						{
							key = lstNewKeys[index2];
							value = value + lstNewValues[index2] + "\n";
							l.Dispatcher.Invoke((Action)(() => l.Items.Add(new ListBoxItem
							{
								Content = key,
								Tag = value,
								Height = 30.0
							})), TimeSpan.FromMilliseconds(550.0), System.Windows.Threading.DispatcherPriority.Background);
						}
						else
						{
							key = lstNewKeys[index2];
							value = lstNewValues[index2];
							l.Dispatcher.Invoke((Action)(() => l.Items.Add(new ListBoxItem
							{
								Content = key,
								Tag = value,
								Height = 30.0
							})), TimeSpan.FromMilliseconds(550.0), System.Windows.Threading.DispatcherPriority.Background);
						}
					}
				}
			}
			catch (Exception ex)
			{
				LogWriter.WriteError(ex.Message, "Loading Custom Build.prop Values", new string[]
						{
							"Stack Trace:",
							ex.StackTrace
						});
			}
		}

		/// <summary>
		/// Adds one user entry per line of value after the existing ones and rewrites both files;
		/// "a\nb" under x adds x:a and x:b. It returns false only when the loop throws, as for a
		/// null value, since SaveValues() handles its own errors.
		/// </summary>
		public bool SaveValues(string key, string value)
		{
			try
			{
				StringReader stringReader = new StringReader(value);
				string str = "";
				while (stringReader.Peek() != -1)
				{
					str = stringReader.ReadLine();
					lstNewKeys.Add(key);
					lstNewValues.Add(str);
				}
				SaveValues();
				return true;
			}
			catch (Exception ex)
			{
				LogWriter.WriteError(ex.Message, "Saving Custom Build.prop Value", new string[]
						{
							"Stack Trace: ",
							ex.StackTrace
						});
				return false;
			}
		}

		/// <summary>
		/// Tries the name as given, in lower case and in upper case. Built-in keys are checked
		/// first.
		/// </summary>
		public bool KeyExists(string value)
		{
			if (lstKey.Contains(value.ToLower()) || lstKey.Contains(value.ToUpper()) || lstKey.Contains(value))
			{
				flag = 0;
				return true;
			}
			if (!lstNewKeys.Contains(value.ToLower()) && !lstNewKeys.Contains(value.ToUpper()) && !lstNewKeys.Contains(value))
				return false;
			flag = 1;
			return true;
		}

		/// <summary>
		/// Returns false when the key is unknown. The lines of newValue replace the key's values in
		/// place, from where Key first appears; extra lines are inserted there and leftover values
		/// removed. Only the lists change: the caller writes them with SaveValues().
		/// </summary>
		public bool EditExisting(string Key, string newValue)
		{
			if (KeyExists(Key))
			{
				StringReader stringReader = new StringReader(newValue);
				if (flag == 0)
				{
					int index = lstKey.IndexOf(Key);
					// KeyExists also matches the key in other case; only the key as given is edited.
					if (index < 0)
						return false;
					// Example: lstKey [a, a, b] with values [1, 2, 3]. New value "x" overwrites
					// entry 0, and the removal loop drops entry 1, giving [a, b] with [x, 3].
					// "x\ny\nz" overwrites two entries and inserts a:z before b. An empty newValue
					// removes the run and returns true.
					while (stringReader.Peek() != -1)
					{
						if (index < lstKey.Count && lstKey[index] == Key)
							lstValue[index] = stringReader.ReadLine();
						else
						{
							lstKey.Insert(index, Key);
							lstValue.Insert(index, stringReader.ReadLine());
						}
						++index;
					}
					// Only the run beginning at the first match is touched, so the same key
					// further down, after another key, stays.
					for (; index < lstKey.Count && lstKey[index] == Key; )
					{
						lstKey.RemoveAt(index);
						lstValue.RemoveAt(index);
					}
					return true;
				}
				int index1 = lstNewKeys.IndexOf(Key);
				if (index1 < 0)
					return false;
				while (stringReader.Peek() != -1)
				{
					if (index1 == lstNewValues.Count || lstNewKeys[index1] != Key)
					{
						lstNewKeys.Insert(index1, Key);
						lstNewValues.Insert(index1, stringReader.ReadLine());
					}
					else
						lstNewValues[index1] = stringReader.ReadLine();
					++index1;
				}
				for (; index1 < lstNewKeys.Count && lstNewKeys[index1] == Key; )
				{
					lstNewKeys.RemoveAt(index1);
					lstNewValues.RemoveAt(index1);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// The built-in list comes first, and a key found there is removed only from
		/// lstKey/lstValue. Matching is exact-case, unlike KeyExists. Both files are rewritten even
		/// if nothing matched.
		/// </summary>
		public void DeleteKey(string Key)
		{
			if (lstKey.Contains(Key))
			{
				for (int index = 0; index < lstKey.Count; ++index)
				{
					if (lstKey[index] == Key)
					{
						lstKey.RemoveAt(index);
						lstValue.RemoveAt(index);
						// Stepping back re-checks the entry that slid into this index.
						--index;
					}
				}
			}
			else
			{
				for (int index = 0; index < lstNewKeys.Count; ++index)
				{
					if (lstNewKeys[index] == Key)
					{
						lstNewKeys.RemoveAt(index);
						lstNewValues.RemoveAt(index);
						--index;
					}
				}
			}
			SaveValues();
		}

		public void SaveValues()
		{
			try
			{
				// Deleting first means the recreated file holds only what is written now.
				File.Delete(userValuesPath);
				using (FileStream fileStream = new FileStream(userValuesPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
				{
					using (StreamWriter streamWriter = new StreamWriter(fileStream))
					{
						for (int index = 0; index < lstNewKeys.Count; ++index)
							streamWriter.WriteLine(lstNewKeys[index] + ":" + lstNewValues[index]);
					}
				}
				// The built-in list is written too, so edits and deletes of built-in values last.
				using (StreamWriter streamWriter = new StreamWriter(builtInValuesPath))
				{
					for (int index = 0; index < lstKey.Count; ++index)
						streamWriter.WriteLine(lstKey[index] + ":" + lstValue[index]);
				}
			}
			catch (Exception ex)
			{
				LogWriter.WriteError(ex.Message, "Saving Build.prop Custom Values", new string[]
						{
							"Stack Trace:",
							ex.StackTrace
						});
				System.Windows.Forms.MessageBox.Show("New Values not saved, please report error included in this file: " + System.IO.Path.Combine(AppSettings.Default.PullDirectory, "Logs", "Error.txt"), "Droid Manager", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);

			}
		}
	}
}
