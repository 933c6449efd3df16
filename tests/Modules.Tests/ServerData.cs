using System;
using System.IO;
using System.Text.Json.Nodes;
using GameServer;

namespace Modules.Tests
{
    /// <summary>A test's own copy of the server stand-in's data, and an update offered in it.</summary>
    static class ServerData
    {
        public const string Bundles = "AssetBundles/Android/";

        public static string Copy()
        {
            var dir = Directory.CreateTempSubdirectory("server-").FullName;
            foreach (var file in Directory.GetFiles(StandInServer.DefaultDataDir, "*", SearchOption.AllDirectories))
                Write(dir, Path.GetRelativePath(StandInServer.DefaultDataDir, file), File.ReadAllBytes(file));
            return dir;
        }

        /// <summary>Changes the info of the hall/download reply.</summary>
        public static void Info(string data, Action<JsonObject> change)
        {
            var path = Path.Combine(data, "http/hall/download.json");
            var json = JsonNode.Parse(File.ReadAllText(path));
            change(json["info"].AsObject());
            File.WriteAllText(path, json.ToJsonString());
        }

        /// <summary>
        /// Offers the version on the CDN as a forced (foreground) fix of the shipped 1.0.0: its manifest lists the files
        /// (paths under AssetBundles/Android/) with their MD5 and size in KB, beside the files and a manifest per module.
        /// Returns the version's CDN folder.
        /// </summary>
        public static string Offer(string data, string version, params (string Path, byte[] Bytes)[] files)
        {
            var root = Path.Combine(data, "cdn/Upload", version);
            var shipped = BinarySerializeOpt.BinaryDeserilize<ABMD5>(Path.Combine(data, "cdn/Upload/1.0.0", Bundles, "ABMD5.bytes"));
            var manifest = new ABMD5 { BundleVersion = version, BundleVersionCode = shipped.BundleVersionCode, ModuleABMD5List = shipped.ModuleABMD5List };
            foreach (var (path, bytes) in files)
                manifest.ABMD5FileList.Add(new ABMD5Base
                {
                    Name = Path.GetFileName(path), RelativePath = Bundles + path, Size = bytes.Length / 1024f,
                    MD5 = MD5Manager.BuildFileMd5(Write(root, Bundles + path, bytes))
                });
            foreach (var module in manifest.ModuleABMD5List)
                Write(root, Bundles + "assets/" + DummyWorld.FileUtil.modulePrefix + module.ModuleName + "/ABMD5.bytes",
                    BinarySerializeOpt.BinarySerialize(new ABMD5 { BundleVersion = version, BundleVersionCode = shipped.BundleVersionCode }));
            Write(root, Bundles + "ABMD5.bytes", BinarySerializeOpt.BinarySerialize(manifest));
            Info(data, info => { info["version"] = version; info["forceHotfix"] = "1.0.0"; });
            return root;
        }

        /// <summary>Gives the guest no pop-up after login: only the sign-in in popupSort, and no sign-in red dot (a player
        /// closes the pop-ups before entering a game; the stand-in screen does not stop a click behind a window).</summary>
        public static void NoPopups(string data)
        {
            foreach (var (file, from, to) in new[] { ("user/login.json", "\"popupSort\":\"[^\"]*\"", "\"popupSort\":\"[0]\""), ("hall/info.json", "\"sign\":true", "\"sign\":false") })
            {
                var path = Path.Combine(data, "http", file);
                File.WriteAllText(path, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(path), from, to));
            }
        }

        public static string Write(string root, string relativePath, byte[] bytes)
        {
            var path = Path.Combine(root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
            return path;
        }
    }
}
