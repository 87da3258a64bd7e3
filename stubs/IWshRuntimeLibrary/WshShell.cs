// Stand-in for the Windows Script Host object model (IWshRuntimeLibrary): only WshShell and
// IWshShortcut as DeviceRomManagement.CreateShortcut calls them. Save writes the shortcut as a Windows
// shell link (.lnk): header, the target as a local path, and the description, arguments and icon.
using System;
using System.IO;
using System.Text;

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
            byte[] target = Encoding.Default.GetBytes(TargetPath + "\0");
            using (var link = new BinaryWriter(File.Create(PathLink)))
            {
                // Header: size, the shell link class id, flags HasLinkInfo | HasName | HasArguments |
                // HasIconLocation | IsUnicode, normal file attributes, times and size 0, show normal.
                link.Write(0x4C);
                link.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
                link.Write(0x02 | 0x04 | 0x20 | 0x40 | 0x80);
                link.Write(0x80);
                link.Write(new byte[28]);
                link.Write(0);
                link.Write(1);
                link.Write(new byte[12]);
                // Link info: a fixed drive with an empty label, the local path and an empty suffix.
                link.Write(0x1C + 17 + target.Length + 1);
                link.Write(0x1C);
                link.Write(1);
                link.Write(0x1C);
                link.Write(0x1C + 17);
                link.Write(0);
                link.Write(0x1C + 17 + target.Length);
                link.Write(17);
                link.Write(3);
                link.Write(0);
                link.Write(0x10);
                link.Write((byte)0);
                link.Write(target);
                link.Write((byte)0);
                foreach (string text in new[] { Description, Arguments, IconLocation })
                {
                    link.Write((short)(text ?? "").Length);
                    link.Write(Encoding.Unicode.GetBytes(text ?? ""));
                }
                link.Write(0);
            }
        }
    }
}
