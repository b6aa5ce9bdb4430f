// Stand-in for WshShell, Windows Script Host's COM class, which can't be had here. CreateShortcut
// returns a shortcut of its own; Save writes the link file as "Name=value" lines in UTF-8 rather
// than a Windows .lnk. Description and Hotkey are kept but not written, and RelativePath and Load,
// which the installer never calls, are not supported.
using System;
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

        public string FullName
        {
            get { return Path.GetFullPath(_linkPath); }
        }

        public string Arguments { get; set; }
        public string Description { get; set; }
        public string Hotkey { get; set; }
        public string IconLocation { get; set; }
        public string TargetPath { get; set; }
        public int WindowStyle { get; set; }
        public string WorkingDirectory { get; set; }

        public string RelativePath
        {
            set { throw new NotSupportedException(); }
        }

        public void Load(string pathLink)
        {
            throw new NotSupportedException();
        }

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
