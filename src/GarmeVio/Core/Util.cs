/*
 * Holds small helpers for finding types by name across loaded assemblies, comparing dotted version
 * strings, and building and normalizing '/'-separated paths and file urls.
 */
using System;
using System.IO;
using System.Reflection;

namespace GarmeVio.Core
{
    /// <summary>
    /// 通用工具
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Finds a type in the loaded assemblies by full name.
        /// </summary>
        public static Type GetType(string typeName)
        {
            // Assemblies are searched in the order the AppDomain returns them and the first match
            // wins; the name must include its namespace, or null comes back.
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            for (int i = 0; i < assemblies.Length; i++)
            {
                Type type = assemblies[i].GetType(typeName);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares dotted versions part by part as numbers: "1.0.10" is newer than "1.0.2".
        /// </summary>
        public static int CompareVersion(string version1, string version2)
        {
            string[] parts1 = version1.Trim().Split('.');
            string[] parts2 = version2.Trim().Split('.');
            for (int i = 0; i < Math.Max(parts1.Length, parts2.Length); i++)
            {
                int part1 = 0;
                int part2 = 0;
                if (i < parts1.Length)
                {
                    // A missing part counts as 0 and a part that isn't a number parses as 0, so
                    // "1.0" equals "1.0.0" and "1.x" equals "1".
                    int.TryParse(parts1[i], out part1);
                }
                if (i < parts2.Length)
                {
                    int.TryParse(parts2[i], out part2);
                }
                if (part1 != part2)
                {
                    return part1 > part2 ? 1 : -1;
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// 路径工具，统一使用'/'
    /// </summary>
    public static class FilePathUtil
    {
        public static string Combine(params string[] paths)
        {
            string result = string.Empty;
            for (int i = 0; i < paths.Length; i++)
            {
                if (string.IsNullOrEmpty(paths[i]))
                {
                    continue;
                }
                // Only the seam gets a single '/': Combine("a/", "/b", "", "c") gives "a/b/c".
                // Empty parts are skipped, and backslashes inside a part stay.
                result = result.Length == 0 ? paths[i] : result.TrimEnd('/', '\\') + "/" + paths[i].TrimStart('/', '\\');
            }
            return result;
        }

        /// <summary>
        /// Uses '/' and drops doubled ones, keeping the protocol's: "file://D:/x" -> "file:///D:/x".
        /// </summary>
        public static string Format(string path)
        {
            path = path.Replace('\\', '/');
            string protocol = string.Empty;
            int index = path.IndexOf("://");
            // Requiring index > 0 means a string starting with "://" is not split as a protocol.
            if (index > 0)
            {
                protocol = path.Substring(0, index + 3);
                path = path.Substring(index + 3);
            }
            // This repeats because one Replace turns "///" into "//".
            while (path.Contains("//"))
            {
                path = path.Replace("//", "/");
            }
            if (protocol == "file://" && !path.StartsWith("/"))
            {
                protocol = "file:///";
            }
            return protocol + path;
        }

        public static string AddFileProtocol(string path)
        {
            return path.Contains("://") ? path : "file://" + path;
        }

        public static void SaveBytes(string path, byte[] bytes)
        {
            // Missing parent folders are created first, and an existing file is overwritten.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
        }
    }
}
