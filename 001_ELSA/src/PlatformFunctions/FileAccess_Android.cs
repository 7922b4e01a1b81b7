/*
 * Reads a named file, relative to the Personal special folder, into a string; the assembly
 * attribute registers this class for DependencyService lookup as IFileAccess.
 */
using System;
using System.IO;
using ELSA.Services;
[assembly: Xamarin.Forms.Dependency(typeof(ELSA.PlatformFunctions.FileAccess_Android))]

namespace ELSA.PlatformFunctions
{
    public class FileAccess_Android : IFileAccess
    {
        public string LoadHtmlFile(string fileName)
        {
            return File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), fileName));
        }
    }
}
