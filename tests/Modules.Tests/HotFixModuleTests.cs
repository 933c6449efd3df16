using System;
using System.IO;
using GameServer;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The updater's jobs in the lobby: a game module downloaded from its tile, and the background check.</summary>
    public class HotFixModuleTests
    {
        const string Tile = "UILobby/content/CenterNode/EnterGameList/Viewport/Content/LobbyEnterGameItem(Clone)";
        const string Module = ServerData.Bundles + "assets/subpackages/pokdeng/ABMD5.bytes";
        const string RoomList = "== UIPokdengRoomList ==";

        /// <summary>A copy of the app's shipped files without Pokdeng's module manifest: Pokdeng is not installed.</summary>
        static string InstallWithoutPokdeng()
        {
            var dir = Directory.CreateTempSubdirectory("streaming-").FullName;
            var shipped = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            foreach (var file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
                ServerData.Write(dir, Path.GetRelativePath(shipped, file), File.ReadAllBytes(file));
            File.Delete(Path.Combine(dir, Module));
            return dir;
        }

        static HostRunner LogIn(StandInServer server, string dir = null)
        {
            var streaming = InstallWithoutPokdeng();
            var app = LoginTests.LogIn(server, settings: s => s["streamingAssetsPath"] = streaming, dir: dir);
            app.WaitFor("Content/LobbySlideshowItem(Clone)#2 [button]"); // hall/info is in
            return app;
        }

        /// <summary>Pokdeng's files at the installed version on the CDN, with its module manifest listing them.</summary>
        static void PokdengOnCdn(string data, params (string Path, byte[] Bytes)[] files)
        {
            var root = Path.Combine(data, "cdn/Upload/1.0.0");
            var manifest = new ABMD5 { BundleVersion = "1.0.0", BundleVersionCode = 10 };
            foreach (var (path, bytes) in files)
                manifest.ABMD5FileList.Add(new ABMD5Base
                {
                    Name = Path.GetFileName(path), RelativePath = ServerData.Bundles + path, Size = bytes.Length / 1024f,
                    MD5 = MD5Manager.BuildFileMd5(ServerData.Write(root, ServerData.Bundles + path, bytes))
                });
            ServerData.Write(root, Module, BinarySerializeOpt.BinarySerialize(manifest));
        }

        [Fact]
        public void A_game_not_installed_downloads_from_its_tile_with_progress_ignores_a_second_tap_opens_and_stays_installed()
        {
            var data = ServerData.Copy();
            var bundle = new byte[2048];
            new Random(5).NextBytes(bundle);
            PokdengOnCdn(data, ("assets/modules_pokdeng/pokdeng.ab", bundle), ("assets/modules_pokdeng/pokdengaudios", new byte[2048]));
            var served = Path.Combine(data, "cdn/Upload/1.0.0", ServerData.Bundles, "assets/modules_pokdeng/pokdeng.ab");
            File.Delete(served); // not there yet: the download waits to try again with half of the module in
            using var server = StandInServer.Start(data);
            var dir = Directory.CreateTempSubdirectory("host-").FullName;
            using (var app = LogIn(server, dir))
            {
                app.Click(Tile);
                var screen = app.WaitFor(Tile + "/download_panel/download/Text \"50%\"", 10);
                Assert.Contains(Tile + "/download_panel/download/Slider [slider 0.50]", screen);
                Assert.DoesNotContain("download_panel/icon", screen);
                app.Click(Tile);

                File.WriteAllBytes(served, bundle);
                app.WaitFor(RoomList, 20);
                app.Wait(1);
                Assert.Equal(bundle, File.ReadAllBytes(Path.Combine(app.Persistent, ServerData.Bundles, "assets/modules_pokdeng/pokdeng.ab")));
                Assert.Single(server.HttpRequests, r => r.Path.EndsWith("/pokdengaudios")); // the second tap started no download
            }
            using (var app = LogIn(server, dir)) // the module's manifest is where the updater looks: installed now
            {
                Assert.DoesNotContain("download_panel", app.Screen());
                app.Click(Tile);
                app.WaitFor(RoomList);
            }
        }

        [Fact]
        public void A_module_missing_from_the_CDN_gives_the_tile_its_download_icon_back_and_a_new_tap_tries_again()
        {
            var data = ServerData.Copy();
            var manifest = Path.Combine(data, "cdn/Upload/1.0.0", Module);
            var text = File.ReadAllText(manifest);
            File.Delete(manifest);
            using var server = StandInServer.Start(data);
            using var app = LogIn(server);
            app.Click(Tile);
            app.WaitUntil(() => app.Screen().Contains(Tile + "/download_panel/icon") && !app.Screen().Contains("download_panel/download/"), 60, "the download icon to come back");
            Assert.DoesNotContain(RoomList, app.Screen());

            File.WriteAllText(manifest, text);
            app.Click(Tile);
            app.WaitFor(RoomList, 20);
        }
    }
}
