// Stand-in for StandaloneFileBrowser's native dialogs, as a console dialog: it prints its title and
// extension and reads the chosen path from standard input. An empty line or the end of input is a
// cancel; a multiselect takes several paths separated by Path.PathSeparator.
using System;
using System.IO;
using System.Linq;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            string separator = multiselect ? $", paths separated by '{Path.PathSeparator}'" : "";
            string line = Ask($"{title} [{extension}{separator}]");
            if (string.IsNullOrEmpty(line))
                return new string[0];
            string[] paths = multiselect ? line.Split(Path.PathSeparator) : new[] { line };
            return paths.Select(Path.GetFullPath).ToArray();
        }

        public static void OpenFilePanelAsync(string title, string directory, string extension, bool multiselect, Action<string[]> cb)
        {
            cb(OpenFilePanel(title, directory, extension, multiselect));
        }

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            string line = Ask($"{title} [{defaultName}.{extension}]");
            return string.IsNullOrEmpty(line) ? "" : Path.GetFullPath(line);
        }

        private static string Ask(string prompt)
        {
            Console.WriteLine(prompt + " path (empty to cancel):");
            return Console.ReadLine();
        }
    }
}
