using System.IO;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The game tiles of the lobby home show the jackpot pots of hall/info.</summary>
    public class LobbyJackpotTests
    {
        const string Pot = "UILobby/content/CenterNode/EnterGameList/Viewport/Content/LobbyEnterGameItem(Clone)/Pot/PotNum";

        [Theory]
        [InlineData("{\"pokdeng\":1000000}", Pot + " \"1,000,")] // counts up from the pot
        [InlineData("{\"dummy\":1000000}", null)]               // no pot for this tile: hidden
        public void A_tile_shows_its_games_pot_from_hall_info(string jackpot, string shown)
        {
            using var server = LoginTests.Server();
            var hall = Path.Combine(server.DataDir, "http/hall/info.json");
            File.WriteAllText(hall, File.ReadAllText(hall).Replace("\"jackpot\":{}", "\"jackpot\":" + jackpot));
            using var app = LoginTests.LogIn(server);
            app.WaitFor("Content/LobbySlideshowItem(Clone)#2 [button]"); // hall/info is in
            app.Wait(2);
            var screen = app.Screen();
            if (shown != null) Assert.Contains(shown, screen);
            else Assert.DoesNotContain(Pot, screen);
        }
    }
}
