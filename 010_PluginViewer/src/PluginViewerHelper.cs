/*
 * Makes an empty file with a random name in a WelviRix folder under the temp path and returns its
 * full path.
 */
using System.IO;

namespace PluginViewer
{
    internal static class PluginViewerHelper
    {
        internal static string GetSdTempFileName()
        {
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "WelviRix"));
            string tempFileName;
            do
            {
                tempFileName = Path.Combine(Path.GetTempPath(), "WelviRix", Path.GetRandomFileName());
            }
            while (File.Exists(tempFileName));

            // Disposing closes the handle so the caller can open the file.
            File.Create(tempFileName).Dispose();

            return tempFileName;
        }
    }
}
