/*
 * The Android implementation of the shared save-and-load interface, registered with the
 * Xamarin.Forms dependency service. Every method turns a bare file name into a path in the
 * Personal special folder through one helper, so the files SaveTextAsync writes are the ones
 * FileExists and both loaders find.
 */
using System.IO;
using System.Threading.Tasks;
using App1111.Helpers;
using Android.Support.V7.App;
using System;
using System.Runtime.CompilerServices;

[assembly: Xamarin.Forms.Dependency(typeof(App1111.Droid.Helpers.SaveAndLoad_Android))]

namespace App1111.Droid.Helpers
{
    public class SaveAndLoad_Android : AppCompatActivity, ISaveAndLoad
    {
        public async Task SaveTextAsync(string filename, string text)
        {
            var documentsPath = CreatePathToFile(filename);
            // CreateText truncates any existing file, so each save replaces the whole content.
            using (var sw = File.CreateText(documentsPath)) await sw.WriteAsync(text);
        }

        public async Task<string> LoadTextAsync(string filename)
        {
            try
            {
                var documentsPath = CreatePathToFile(filename);
                using (var sr = File.OpenText(documentsPath)) return await sr.ReadToEndAsync();
            }
            catch (Exception ex)
            {
                // Any failure, including a missing file, returns an empty string, so callers
                // cannot tell a missing file from an empty one.
                return "";
            }
        }

        public bool FileExists(string filename)
        {
            return File.Exists(CreatePathToFile(filename));
        }

        private string CreatePathToFile(string filename)
        {
            var documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            return Path.Combine(documentsPath, filename);
        }

        public string LoadText(string filename)
        {
            try
            {
                var documentsPath = CreatePathToFile(filename);
                using (var sr = File.OpenText(documentsPath)) return sr.ReadToEnd();
            }
            catch (Exception ex)
            {
                return "";
            }
        }
    }
}
