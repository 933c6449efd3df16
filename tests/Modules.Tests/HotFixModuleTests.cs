/*
 * Covers installing a game module from its lobby tile and the updater's answers to notices pushed
 * to the lobby. LogIn starts the app with a copy of the shipped StreamingAssets that lacks
 * Pokdeng's module manifest, so the tile offers a download. PokdengOnCdn writes the module's
 * files, and a manifest with their MD5s, into the CDN's 1.0.0 folder of the server data.
 * PushHotFixNotice writes a push file into the server's data folder and has the server send it.
 * The checks read the tile's download panel, the room list, persistent files and each server's
 * recorded requests.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The updater's jobs in the lobby: a game module downloaded from its tile, and the background check.</summary>
    public class HotFixModuleTests
    {
        /// <summary>
        /// The first cloned game tile in the lobby list, which these tests tap to get Pokdeng.
        /// </summary>
        const string Tile = "UILobby/content/CenterNode/EnterGameList/Viewport/Content/LobbyEnterGameItem(Clone)";
        /// <summary>
        /// One relative path serves StreamingAssets, the CDN version folder and persistent data; a
        /// manifest at this path marks the module as installed.
        /// </summary>
        const string Module = ServerData.Bundles + "assets/subpackages/pokdeng/ABMD5.bytes";
        const string RoomList = "== UIPokdengRoomList ==";

        /// <summary>A copy of the app's shipped files without Pokdeng's module manifest: Pokdeng is not installed.</summary>
        static string InstallWithoutPokdeng()
        {
            // A fresh temporary folder per login, so deleting the manifest never touches the files
            // under the base directory.
            var dir = Directory.CreateTempSubdirectory("streaming-").FullName;
            var shipped = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            foreach (var file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
                ServerData.Write(dir, Path.GetRelativePath(shipped, file), File.ReadAllBytes(file));
            File.Delete(Path.Combine(dir, Module));
            return dir;
        }

        static HostRunner LogIn(StandInServer server)
        {
            var streaming = InstallWithoutPokdeng();
            // The setting points the app at the copy instead of the base directory's
            // StreamingAssets.
            var app = LoginTests.LogIn(server, settings: s => s["streamingAssetsPath"] = streaming);
            app.WaitFor("Content/LobbySlideshowItem(Clone)#2 [button]"); // hall/info is in
            return app;
        }

        /// <summary>Pokdeng's files at the installed version on the CDN, with its module manifest listing them.</summary>
        static void PokdengOnCdn(string data, params (string Path, byte[] Bytes)[] files)
        {
            // The files go under 1.0.0, the installed version, so the module is fetched at the
            // current version rather than as an update.
            var root = Path.Combine(data, "cdn/Upload/1.0.0");
            // Each entry records the file's name, its path, its size in KiB (2048 bytes give 2)
            // and the MD5 of the bytes as written; ServerData.Write's return value is what
            // BuildFileMd5 hashes.
            var manifest = new ABMD5 { BundleVersion = "1.0.0", BundleVersionCode = 10 };
            foreach (var (path, bytes) in files)
                manifest.ABMD5FileList.Add(new ABMD5Base
                {
                    Name = Path.GetFileName(path), RelativePath = ServerData.Bundles + path, Size = bytes.Length / 1024f,
                    MD5 = MD5Manager.BuildFileMd5(ServerData.Write(root, ServerData.Bundles + path, bytes))
                });
            // The manifest is written last, at the module manifest path.
            ServerData.Write(root, Module, BinarySerializeOpt.BinarySerialize(manifest));
        }

        [Fact]
        public void A_game_not_installed_downloads_from_its_tile_with_progress_ignores_a_second_tap_and_opens()
        {
            var data = ServerData.Copy();
            var bundle = new byte[2048];
            new Random(5).NextBytes(bundle);
            // Two files of 2048 bytes each. With the first removed from the server, only the
            // second can arrive, so half of the module's size is in.
            PokdengOnCdn(data, ("assets/modules_pokdeng/pokdeng.ab", bundle), ("assets/modules_pokdeng/pokdengaudios", new byte[2048]));
            var served = Path.Combine(data, "cdn/Upload/1.0.0", ServerData.Bundles, "assets/modules_pokdeng/pokdeng.ab");
            File.Delete(served); // not there yet: the download waits to try again with half of the module in
            using var server = StandInServer.Start(data);
            using var app = LogIn(server);
            app.Click(Tile);
            // One of two equal-sized files gives "50%" as text and 0.50 on the slider, and the
            // download icon is gone while the tile downloads.
            var screen = app.WaitFor(Tile + "/download_panel/download/Text \"50%\"", 10);
            Assert.Contains(Tile + "/download_panel/download/Slider [slider 0.50]", screen);
            Assert.DoesNotContain("download_panel/icon", screen);
            // A tap during the download must not start another one.
            app.Click(Tile);

            // Serving the file again lets the waiting download finish; after this the room list
            // comes up with no further tap.
            File.WriteAllBytes(served, bundle);
            app.WaitFor(RoomList, 20);
            app.Wait(1);
            Assert.Equal(bundle, File.ReadAllBytes(Path.Combine(app.Persistent, ServerData.Bundles, "assets/modules_pokdeng/pokdeng.ab")));
            Assert.True(File.Exists(Path.Combine(app.Persistent, Module)), "the module's manifest is where the updater reads it at the next start");
            Assert.Single(server.HttpRequests, r => r.Path.EndsWith("/pokdengaudios")); // the second tap started no download
            // Once the game has opened, the tile shows no download panel.
            Assert.DoesNotContain("download_panel", app.Screen());
        }

        [Fact]
        public void A_module_missing_from_the_CDN_gives_the_tile_its_download_icon_back_and_a_new_tap_tries_again()
        {
            var data = ServerData.Copy();
            // Without the module manifest on the CDN the download cannot start; the saved text is
            // written back before the second tap.
            var manifest = Path.Combine(data, "cdn/Upload/1.0.0", Module);
            var text = File.ReadAllText(manifest);
            File.Delete(manifest);
            using var server = StandInServer.Start(data);
            using var app = LogIn(server);
            app.Click(Tile);
            // The wait needs both the icon back and no progress under the tile, so it cannot end
            // while the panel is still changing.
            app.WaitUntil(() => app.Screen().Contains(Tile + "/download_panel/icon") && !app.Screen().Contains("download_panel/download/"), 60, "the download icon to come back");
            Assert.DoesNotContain(RoomList, app.Screen());

            File.WriteAllText(manifest, text);
            app.Click(Tile);
            app.WaitFor(RoomList, 20);
        }

        [Fact]
        public void A_module_file_that_never_comes_gives_the_tile_its_download_icon_back_and_the_game_is_not_entered()
        {
            var data = ServerData.Copy();
            // Both files are listed, but one is removed for the whole test, so the download never
            // completes.
            PokdengOnCdn(data, ("assets/modules_pokdeng/pokdeng.ab", new byte[2048]), ("assets/modules_pokdeng/pokdengaudios", new byte[2048]));
            File.Delete(Path.Combine(data, "cdn/Upload/1.0.0", ServerData.Bundles, "assets/modules_pokdeng/pokdeng.ab"));
            using var server = StandInServer.Start(data);
            using var app = LogIn(server);
            app.Click(Tile);
            // The wait ends on either outcome, so a wrong entry fails at the asserts rather than
            // by timeout; three more seconds catch a late entry.
            app.WaitUntil(() => app.Screen().Contains(Tile + "/download_panel/icon") || app.Screen().Contains(RoomList), 60, "the download to end");
            app.Wait(3);
            var screen = app.Screen();
            Assert.DoesNotContain(RoomList, screen);
            Assert.Contains(Tile + "/download_panel/icon", screen);
            // With no manifest in persistent data, the module does not count as installed at the
            // next start.
            Assert.False(File.Exists(Path.Combine(app.Persistent, Module)), "no manifest marks the module as installed");
        }

        /// <summary>Pushes a broadcast (0x600C) of type 19, the updater's notice, to the lobby.</summary>
        static void PushHotFixNotice(StandInServer server, HostRunner app, JsonObject notice)
        {
            // The push is sent only after the server has received a packet with this command from
            // the lobby.
            app.WaitUntil(() => server.Packets.Any(p => p.Cmd == 0x5000), 10, "the broadcast login");
            notice["type"] = 19;
            var file = Path.Combine(server.DataDir, "push/test.json");
            // The push file holds one 0x600C packet whose single string field is the notice as
            // JSON; Push must return 1.
            File.WriteAllText(file, new JsonArray(new JsonObject { ["cmd"] = "0x600C", ["fields"] = new JsonArray(new JsonArray("str", notice.ToJsonString())) }).ToJsonString());
            Assert.Equal(1, server.Push(file));
            // The whole notice JSON is matched, so only this notice's arrival ends the wait.
            app.WaitUntil(() => app.Log.Contains("[SystemBroadcast] data = " + notice.ToJsonString()), 10, "the notice to arrive");
        }

        [Fact]
        public void A_CDN_change_notice_switches_the_CDN_that_a_module_download_then_uses()
        {
            using var server = LoginTests.Server();
            using var newCdn = StandInServer.Start(ServerData.Copy());
            using var app = LogIn(server);
            // msgType 1 with cdnConfig moves module downloads to the second server's CDN path.
            PushHotFixNotice(server, app, new JsonObject { ["msgType"] = 1, ["cdnConfig"] = newCdn.HttpBase + "/cdn", ["os"] = "android" });
            app.Click(Tile);
            app.WaitFor(RoomList, 20);
            // The module file is fetched from the new server only.
            Assert.Contains(newCdn.HttpRequests, r => r.Path.EndsWith("/pokdengaudios"));
            Assert.DoesNotContain(server.HttpRequests, r => r.Path.EndsWith("/pokdengaudios"));
        }

        [Theory]
        [InlineData("android", true)]
        [InlineData("ios", false)] // a notice for the other platform
        public void A_hot_update_notice_runs_the_update_check_in_the_background_within_seconds_without_a_window(string os, bool checks)
        {
            using var server = LoginTests.Server();
            using var app = LoginTests.LogIn(server);
            app.WaitFor(LoginTests.Lobby);
            // Offer and Info change the running server's data folder, so the next check sees 1.0.1
            // with no restart.
            ServerData.Offer(server.DataDir, "1.0.1", ("lobby/lobby.ab", new byte[3000]));
            ServerData.Info(server.DataDir, info => info["forceHotfix"] = ""); // an update that is not forced downloads silently
            PushHotFixNotice(server, app, new JsonObject { ["msgType"] = 2, ["os"] = os });
            app.Wait(3); // the check starts within 3 s
            // Only a notice for the app's own platform starts the check; this log line marks its
            // start.
            Assert.Equal(checks, app.Log.Contains("[HotFixManager CheckCurrentWhetherHotFix]"));
            // A background check downloads into HotFixTmp under the version's name.
            if (checks) app.WaitUntil(() => File.Exists(Path.Combine(app.Persistent, "HotFixTmp/1.0.1", ServerData.Bundles, "lobby/lobby.ab")), 10, "the update to download");
            // hall/download is asked once at login, and once more only when a background check
            // runs.
            Assert.Equal(checks ? 2 : 1, server.HttpRequests.Count(r => r.Path == "hall/download"));
            var screen = app.Screen();
            Assert.Contains(LoginTests.Lobby, screen);
            // The background check shows no updater window, and the lobby stays on screen.
            Assert.DoesNotContain("UIHotFix", screen);
        }
    }
}
