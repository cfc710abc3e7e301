// Stand-in for the game's bundle server, the web server that the asset bundles are downloaded from: a
// plain file server of this machine, in process, reached through UnityWebRequest at
// "http://localhost/<folder>". "<folder>/AssetBundleList.json" answers the list of the bundles in the
// folder and its subfolders; "<folder>/<name>" answers a bundle file.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace AssetBundleServer
{
    public static class BundleServer
    {
        public const string Host = "localhost";
        public const string ListName = "AssetBundleList.json";

        /// <summary>
        /// The status code and the body of a GET of the address.
        /// </summary>
        public static int Get(Uri address, out byte[] body)
        {
            var path = Uri.UnescapeDataString(address.AbsolutePath);
            var folder = Path.GetDirectoryName(path);
            if (Path.GetFileName(path) == ListName && Directory.Exists(folder))
            {
                body = Encoding.UTF8.GetBytes(List(folder));
                return 200;
            }
            if (File.Exists(path))
            {
                body = File.ReadAllBytes(path);
                return 200;
            }
            body = Encoding.UTF8.GetBytes("Not Found");
            return 404;
        }

        /// <summary>
        /// A JSON array of the folder's files by name ("path/under/folder"): name, size (bytes) and
        /// version (a hash of the bytes, so a changed file has a new version).
        /// </summary>
        static string List(string folder)
        {
            var files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Where(file => Path.GetFileName(file) != ListName)
                .OrderBy(file => file, StringComparer.Ordinal);
            return JsonConvert.SerializeObject(files.Select(file => new
            {
                name = Path.GetRelativePath(folder, file).Replace('\\', '/'),
                size = new FileInfo(file).Length,
                version = Convert.ToHexString(MD5.HashData(File.ReadAllBytes(file))).ToLowerInvariant(),
            }));
        }
    }
}
