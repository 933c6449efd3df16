/*
 * Holds the resource path of each Pokdeng window. The UIPokdengRoomList entry matches the Bundle
 * path that window returns.
 */
namespace Modules_Pokdeng
{
    public class WindowConfig
    {
        public const string UIPokdeng = "Modules_Pokdeng/PokdengUI/UIPokdeng";
        public const string UIBankerPreemptList = "Modules_Pokdeng/PokdengUI/UIBankerPreemptList";
        public const string UIPokdengGameRule = "Modules_Pokdeng/PokdengUI/UIPokdengGameRule";
        public const string UIPokdengManual = "Modules_Pokdeng/PokdengTableList/UIPokdengManual";
        public const string UIPokdengRoomList = "Modules_Pokdeng/PokdengTableList/UIPokdengRoomList";
    }
}
