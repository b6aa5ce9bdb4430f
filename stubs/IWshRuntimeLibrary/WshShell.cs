// Stand-in for WshShell, Windows Script Host's COM class, which can't be had here. CreateShortcut
// returns a shortcut of its own; Save writes the link file as "Name=value" lines in UTF-8 rather
// than a Windows .lnk.
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }
    }

    public class WshShortcut : IWshShortcut
    {
        private readonly string _linkPath;

        public WshShortcut(string linkPath)
        {
            _linkPath = linkPath;
            Arguments = "";
            IconLocation = "";
            TargetPath = "";
            WorkingDirectory = "";
        }

        public string Arguments { get; set; }
        public string IconLocation { get; set; }
        public string TargetPath { get; set; }
        public int WindowStyle { get; set; }
        public string WorkingDirectory { get; set; }

        public void Save()
        {
            string[] lines =
            {
                "TargetPath=" + TargetPath,
                "Arguments=" + Arguments,
                "WorkingDirectory=" + WorkingDirectory,
                "IconLocation=" + IconLocation,
                "WindowStyle=" + WindowStyle,
            };
            File.WriteAllLines(_linkPath, lines, new UTF8Encoding(false));
        }
    }
}
