/*
 * Keeps two sets of build.prop key/value pairs in memory: a built-in set from Build.prop and a
 * user set from Build.prop-New, both in GlobalVariables.Folder_BuildPropFile. RefreshLists reads
 * both files, and CreateList splits each "key:value" line into parallel key and value lists.
 * getSpecificValue, getKeys and KeyExists read the lists. SaveValues(key, value), EditExisting and
 * DeleteKey change them, and SaveValues() rewrites both files. EditExisting depends on the flag
 * that its own KeyExists call sets, and getKeys fills a WPF ListBox from a thread-pool thread
 * through the box's Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DroidManager.Core;
using DroidManager.Core.Classes.Base;





namespace DroidManager.Core
{
  internal class BuildpropManager
  {
    private StringReader str;
    private StringReader str2;
    /// <summary>
    /// lstKey/lstValue (from Build.prop) and lstNewKeys/lstNewValues (from Build.prop-New) are
    /// parallel lists: the value at index i belongs to the key at index i, and each line of a
    /// multi-line value is its own entry. Every add, insert and remove touches both lists of a pair
    /// at the same index.
    /// </summary>
    private List<string> lstKey;
    private List<string> lstValue;
    private string User_BuildProp_ValueList;
    private string Built_in_Values;
    private List<string> lstNewKeys;
    private List<string> lstNewValues;
    /// <summary>
    /// Set by KeyExists to 0 when the key is in the built-in list and to 1 when it is only in the
    /// user list. It is left unchanged when nothing matched.
    /// </summary>
    private int flag;

    public BuildpropManager()
    {
      try
      {
        this.Built_in_Values = GlobalVariables.Folder_BuildPropFile;
        this.User_BuildProp_ValueList = Path.Combine(GlobalVariables.Folder_BuildPropFile, "Build.prop-New");
        if (!Directory.Exists(this.User_BuildProp_ValueList))
        {
          Directory.CreateDirectory(this.Built_in_Values);
          if (!File.Exists(this.User_BuildProp_ValueList))
          {
            using (FileStream baseStream = new FileStream(this.User_BuildProp_ValueList, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
              using (new StreamWriter(baseStream))
                ;
            }
          }
        }
        // RefreshLists returns once the lists are filled.
        this.RefreshLists();
      }
      catch (Exception ex)
      {
        MessageBox.Show("Failed to load local build.prop file." + ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Hand);
        LogWriter.WriteError(ex.Message, "Loading build.prop value list", new string[2]{string.Join(" ", new string[]{"Build.prop Folder Path:", this.Built_in_Values}), string.Join("File Address:", new string[]{this.User_BuildProp_ValueList})});
      }
    }

    /// <summary>
    /// Replaces all four lists with new empty ones, then CreateList refills them before this
    /// returns.
    /// </summary>
    public void RefreshLists()
    {
      this.lstNewKeys = new List<string>();
      this.lstNewValues = new List<string>();
      this.lstValue = new List<string>();
      this.lstKey = new List<string>();
      try
      {
        // OpenOrCreate makes a missing file as empty, so a first run reads no entries. A failure
        // reading the user file is dropped silently, while a failure on the built-in file below is
        // shown.
        using (FileStream fileStream = new FileStream(this.User_BuildProp_ValueList, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
        {
          using (StreamReader streamReader = new StreamReader(fileStream))
            this.str = new StringReader(streamReader.ReadToEnd());
        }
      }
      catch (Exception ex)
      {
      }
      try
      {
        using (FileStream fileStream = new FileStream(Path.Combine(this.Built_in_Values, "Build.prop"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
        {
          using (StreamReader streamReader = new StreamReader(fileStream))
            this.str2 = new StringReader(streamReader.ReadToEnd());
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
      }
      // Both readers are handed over as one list; CreateList expects the user reader at index 0
      // and the built-in reader at index 1. The lists are filled before this returns, so callers
      // can read keys right away.
      this.CreateList(new List<StringReader>()
      {
        this.str,
        this.str2
      });
    }

    /// <summary>
    /// Each line is read as "key:value", split at the first colon, so for
    /// "ro.sf.lcd_density:240:x" the key is "ro.sf.lcd_density" and the value is "240:x".
    /// </summary>
    private void CreateList(object obj)
    {
      List<StringReader> stringReaderList = (List<StringReader>) obj;
      StringReader stringReader1 = stringReaderList[0];
      StringReader stringReader2 = stringReaderList[1];
      try
      {
        // A line with no colon, even an empty line, makes IndexOf return -1, and Substring then
        // throws before either Add. The catch logs it and skips the rest of that text, and both
        // lists keep the same length.
        while (stringReader1.Peek() != -1)
        {
          string s = stringReader1.ReadLine();
          this.lstNewKeys.Add(s.Substring(0, s.IndexOf(":")));
          this.lstNewValues.Add(s.Substring(s.IndexOf(":") + 1));
        }
      }
      catch (Exception ex)
      {
        LogWriter.WriteError(ex.Message, "Reading Custom Build.prop Values", new string[2]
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
          this.lstKey.Add(s.Substring(0, s.IndexOf(":")));
          this.lstValue.Add(s.Substring(s.IndexOf(":") + 1));
        }
      }
      catch (Exception ex)
      {
        LogWriter.WriteError(ex.Message, "Reading Default Build.prop Values", new string[2]
        {
          "Stack Trace:",
          ex.StackTrace
        });
      }
    }

    /// <summary>
    /// If Key is in lstKey, only built-in values are returned; the user list is searched only
    /// otherwise. Each match is followed by "\n", so values 1 and 2 give "1\n2\n", and an unknown
    /// key gives "". Matching is case-sensitive.
    /// </summary>
    public string getSpecificValue(string Key)
    {
      string str = "";
      if (this.lstKey.Contains(Key))
      {
        for (int index = 0; index < this.lstKey.Count; ++index)
        {
          if (this.lstKey[index] == Key)
            str = str + this.lstValue[index] + "\n";
        }
      }
      else
      {
        for (int index = 0; index < this.lstNewKeys.Count; ++index)
        {
          if (this.lstNewKeys[index] == Key)
            str = str + this.lstNewValues[index] + "\n";
        }
      }
      return str;
    }

    /// <summary>
    /// Items.Clear runs on the calling thread, which must own the box. The items are added later
    /// from a pool thread, after this has returned.
    /// </summary>
    public void getKeys(ListBox lstBuildProp)
    {
      lstBuildProp.Items.Clear();
      ThreadPool.QueueUserWorkItem(this.AddItemsToListBox, lstBuildProp);
    }

    /// <summary>
    /// Each run of equal neighbouring keys becomes one item, with the key as Content and the run's
    /// values as Tag. Keys [a, a, b] with values [1, 2, 3] give a with "1\n2\n" and b with "3",
    /// because a lone last entry gets no newline. Equal keys that are not adjacent give separate
    /// items.
    /// </summary>
    private void AddItemsToListBox(object obj)
    {
      try
      {
        ListBox l = (ListBox) obj;
        int index1 = 0;
        string value = "";
        string key = "";
        while (index1 < this.lstKey.Count)
        {
          if (index1 != this.lstKey.Count - 1)
          {
            key = this.lstKey[index1];
            value = value + this.lstValue[index1] + "\n";
            if (this.lstKey[index1] != this.lstKey[index1 + 1])
            {

                    // The lambda captures the variables key and value. Invoke waits, up to its
                    // timeout, for the add on the UI thread before value is reset on the next
                    // line.
                    l.Dispatcher.Invoke((Action)(() => l.Items.Add(new ListBoxItem()
                    {
                        Content = key,
                        Tag = value,
                        Height = 30.0
                    })), TimeSpan.FromSeconds(1.0), DispatcherPriority.Background, new object[0]);
                    value = "";
            }
            ++index1;
          }
          else
          {
            // At the last entry, either close the run it continues or add it as an item on its own
            // with just its value.
            if (index1 != 0 && this.lstKey[index1] == this.lstKey[index1 - 1])
            {
              key = this.lstKey[index1];
              value = value + this.lstValue[index1] + "\n";
                    l.Dispatcher.Invoke((Action)(() => l.Items.Add(new ListBoxItem()
                    {
                        Content = key,
                        Tag = value,
                        Height = 30.0
                    })), TimeSpan.FromMilliseconds(550.0), DispatcherPriority.Background, new object[0]);
            }
            else
            {
              key = this.lstKey[index1];
              value = this.lstValue[index1];
                    l.Dispatcher.Invoke((Action)(() => l.Items.Add(new ListBoxItem()
                    {
                        Content = key,
                        Tag = value,
                        Height = 30.0
                    })), TimeSpan.FromMilliseconds(550.0), DispatcherPriority.Background, new object[0]);
                }
            ++index1;
          }
        }
        // Pending text from the built-in list must not carry into the first user item.
        value = "";
        // The user entries are grouped the same way, so a key in both lists shows as two items.
        // Here the for header does the increment that the loop above does by hand.
        for (int index2 = 0; index2 < this.lstNewKeys.Count; ++index2)
        {
          if (index2 != this.lstNewKeys.Count - 1)
          {
            key = this.lstNewKeys[index2];
            value = value + this.lstNewValues[index2] + "\n";
            if (this.lstNewKeys[index2] != this.lstNewKeys[index2 + 1])
            {
                    l.Dispatcher.Invoke((Action)(() => l.Items.Add(new ListBoxItem()
                    {
                        Content = key,
                        Tag = value,
                        Height = 30.0
                    })), TimeSpan.FromMilliseconds(550.0), DispatcherPriority.Background, new object[0]);
                    value = "";
            }
          }
          else
          {
            if (index2 != 0 && this.lstNewKeys[index2] == this.lstNewKeys[index2 - 1])
            {
              key = this.lstNewKeys[index2];
              value = value + this.lstNewValues[index2] + "\n";
                    l.Dispatcher.Invoke((Action)(() => l.Items.Add(new ListBoxItem()
                    {
                        Content = key,
                        Tag = value,
                        Height = 30.0
                    })), TimeSpan.FromMilliseconds(550.0), DispatcherPriority.Background, new object[0]);
            }
            else
            {
              key = this.lstNewKeys[index2];
              value = this.lstNewValues[index2];
                    l.Dispatcher.Invoke((Action)(() => l.Items.Add(new ListBoxItem()
                    {
                        Content = key,
                        Tag = value,
                        Height = 30.0
                    })), TimeSpan.FromMilliseconds(550.0), DispatcherPriority.Background, new object[0]);
                 }
            }
        }
      }
      catch (Exception ex)
      {
        LogWriter.WriteError(ex.Message, "Loading Custom Build.prop Values", new string[2]
        {
          "Stack Trace:",
          ex.StackTrace
        });
      }
    }

    /// <summary>
    /// Appends one user entry per line of value, after the existing entries, then rewrites both
    /// files; "a\nb" under x adds x:a and x:b. SaveValues() handles its own errors, so false comes
    /// only from this loop, for example when value is null.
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
          this.lstNewKeys.Add(key);
          this.lstNewValues.Add(str);
        }
        this.SaveValues();
        return true;
      }
      catch (Exception ex)
      {
        LogWriter.WriteError(ex.Message, "Saving Custom Build.prop Value", new string[2]
        {
          "Stack Trace: ",
          ex.StackTrace
        });
        return false;
      }
    }

    /// <summary>
    /// Tries the name as given, in lower case and in upper case. Built-in keys are checked first.
    /// </summary>
    public bool KeyExists(string value)
    {
      if (this.lstKey.Contains(value.ToLower()) || this.lstKey.Contains(value.ToUpper()) || this.lstKey.Contains(value))
      {
        this.flag = 0;
        return true;
      }
      if (!this.lstNewKeys.Contains(value.ToLower()) && !this.lstNewKeys.Contains(value.ToUpper()) && !this.lstNewKeys.Contains(value))
        return false;
      this.flag = 1;
      return true;
    }

    /// <summary>
    /// Returns false when the key is unknown. The lines of newValue replace the key's values in
    /// place, from where Key first appears; extra lines are inserted there and leftover values
    /// removed. Only the lists change: the caller writes them with SaveValues().
    /// </summary>
    public bool EditExisting(string Key, string newValue)
    {
      if (this.KeyExists(Key))
      {
        StringReader stringReader = new StringReader(newValue);
        if (this.flag == 0)
        {
          int index = this.lstKey.IndexOf(Key);
          // KeyExists also matches the key in other case; only the key as given is edited.
          if (index < 0)
            return false;
          // Example: lstKey [a, a, b] with values [1, 2, 3]. Editing a to "x" overwrites entry 0,
          // and the loop below removes entry 1, giving [a, b] with [x, 3]. "x\ny\nz" overwrites
          // two entries and inserts a:z before b. An empty newValue removes the run and returns
          // true.
          while (stringReader.Peek() != -1)
          {
            if (index < this.lstKey.Count && this.lstKey[index] == Key)
              this.lstValue[index] = stringReader.ReadLine();
            else
            {
              this.lstKey.Insert(index, Key);
              this.lstValue.Insert(index, stringReader.ReadLine());
            }
            ++index;
          }
          // Only the run that begins at the first match is touched, so the same key further down,
          // after another key, stays.
          for (; index < this.lstKey.Count && this.lstKey[index] == Key; )
          {
            this.lstKey.RemoveAt(index);
            this.lstValue.RemoveAt(index);
          }
          return true;
        }
        int index1 = this.lstNewKeys.IndexOf(Key);
        if (index1 < 0)
          return false;
        while (stringReader.Peek() != -1)
        {
          if (index1 == this.lstNewValues.Count || this.lstNewKeys[index1] != Key)
          {
            this.lstNewKeys.Insert(index1, Key);
            this.lstNewValues.Insert(index1, stringReader.ReadLine());
          }
          else
            this.lstNewValues[index1] = stringReader.ReadLine();
          ++index1;
        }
        for (; index1 < this.lstNewKeys.Count && this.lstNewKeys[index1] == Key; )
        {
          this.lstNewKeys.RemoveAt(index1);
          this.lstNewValues.RemoveAt(index1);
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Deletes every entry with exactly this key, in both lists, then rewrites both files.
    /// Built-in keys are searched first, and a key that is in both lists is removed only from the
    /// built-in list.
    /// </summary>
    public void DeleteKey(string Key)
    {
      if (this.lstKey.Contains(Key))
      {
        for (int index = 0; index < this.lstKey.Count; ++index)
        {
          if (this.lstKey[index] == Key)
          {
            this.lstKey.RemoveAt(index);
            this.lstValue.RemoveAt(index);
            // Stepping back re-checks the entry that slid into this index, so adjacent matches are
            // all removed.
            --index;
          }
        }
      }
      else
      {
        for (int index = 0; index < this.lstNewKeys.Count; ++index)
        {
          if (this.lstNewKeys[index] == Key)
          {
            this.lstNewKeys.RemoveAt(index);
            this.lstNewValues.RemoveAt(index);
            --index;
          }
        }
      }
      this.SaveValues();
    }

    /// <summary>
    /// Rewrites the user file from lstNewKeys/lstNewValues and the built-in file from
    /// lstKey/lstValue. Deleting first stops OpenOrCreate from leaving old bytes past the new end.
    /// </summary>
    public void SaveValues()
    {
      try
      {
        File.Delete(this.User_BuildProp_ValueList);
        using (FileStream fileStream = new FileStream(this.User_BuildProp_ValueList, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
        {
          using (StreamWriter streamWriter = new StreamWriter(fileStream))
          {
            for (int index = 0; index < this.lstNewKeys.Count; ++index)
              streamWriter.WriteLine(this.lstNewKeys[index] + ":" + this.lstNewValues[index]);
          }
        }
        // StreamWriter on a path overwrites Build.prop, so this file needs no delete step.
        using (StreamWriter streamWriter = new StreamWriter(Path.Combine(this.Built_in_Values, "Build.prop")))
        {
          for (int index = 0; index < this.lstKey.Count; ++index)
            streamWriter.WriteLine(this.lstKey[index] + ":" + this.lstValue[index]);
        }
      }
      catch (Exception ex)
      {
        LogWriter.WriteError(ex.Message, "Saving Build.prop Custom Values", new string[2]
        {
          "Stack Trace:",
          ex.StackTrace
        });
                System.Windows.Forms.MessageBox.Show("New Values not saved, please report error included in this file: " + System.IO.Path.Combine(AppSettings.Default.PullDirectory, "Logs", "Error.txt"), "Droid Manager", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);

            }
    }
  }
}
