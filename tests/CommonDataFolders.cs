using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

// The tests make folders under CommonApplicationData and Desktop, so they do not run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalnoRix.Tests
{
    /// <summary>
    /// Makes folders where the code looks for them and removes, at Dispose, each one it made.
    /// </summary>
    public class CommonDataFolders : IDisposable
    {
        public static readonly string AddinsPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Autodesk", "Revit", "Addins");

        private readonly List<string> _made = new List<string>();

        public string Make(params string[] parts)
        {
            string path = Path.Combine(parts);
            string topMissing = null;
            for (string p = path; p != null && !Directory.Exists(p); p = Path.GetDirectoryName(p))
            {
                topMissing = p;
            }
            if (topMissing != null)
            {
                Directory.CreateDirectory(path);
                _made.Add(topMissing);
            }
            return path;
        }

        public string MakeTemp()
        {
            return Make(Path.GetTempPath(), "TalnoRixTests_" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// An .addin file as Revit reads it, naming the add-in id and its entry dll.
        /// </summary>
        public static void WriteAddin(string addinPath, string addinId, string entryDllPath)
        {
            File.WriteAllText(addinPath,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<RevitAddIns>\n  <AddIn Type=\"Application\">\n" +
                "    <Assembly>" + entryDllPath + "</Assembly>\n    <AddInId>" + addinId + "</AddInId>\n" +
                "  </AddIn>\n</RevitAddIns>\n");
        }

        public void Dispose()
        {
            foreach (string path in _made)
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
        }
    }
}
