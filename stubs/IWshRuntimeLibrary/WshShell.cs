// Stand-in for the Windows Script Host object model (IWshRuntimeLibrary): only WshShell and
// IWshShortcut as DeviceRomManagement.CreateShortcut calls them. The shortcut file is written in this
// stand-in's own plain-text format (a [Shortcut] section of Key=Value lines), not as a binary .lnk.
using System;
using System.IO;

namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        public WshCollection SpecialFolders { get; } = new WshCollection();

        /// <summary>
        /// A shortcut to be written at PathLink by its Save.
        /// </summary>
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    public class WshCollection
    {
        /// <summary>
        /// The folder of a special-folder name such as "Desktop"; "" for a name it does not know.
        /// </summary>
        public object Item(ref object Index)
        {
            Environment.SpecialFolder folder;
            return Enum.TryParse(Index.ToString(), out folder) ? Environment.GetFolderPath(folder) : "";
        }
    }

    public interface IWshShortcut
    {
        string Description { get; set; }
        string IconLocation { get; set; }
        string Arguments { get; set; }
        string TargetPath { get; set; }
        void Save();
    }

    class WshShortcut : IWshShortcut
    {
        readonly string PathLink;

        public WshShortcut(string pathLink)
        {
            PathLink = pathLink;
        }

        public string Description { get; set; }
        public string IconLocation { get; set; }
        public string Arguments { get; set; }
        public string TargetPath { get; set; }

        public void Save()
        {
            File.WriteAllLines(PathLink, new[]
            {
                "[Shortcut]",
                "TargetPath=" + TargetPath,
                "Arguments=" + Arguments,
                "Description=" + Description,
                "IconLocation=" + IconLocation
            });
        }
    }
}
