/*
 * Holds the profile shown for a player inside a room, including game statistics and a list of
 * magic emoji. Each emoji is a ProfileMagicData with an id, an icon string and a price.
 */
using System.Collections.Generic;

namespace Modules_Lobby {
    public class RoomProfileData {
        public string uid;

        public string avatar;

        public string name;

        public string gender;

        public long chips;

        public long gem;

        public string birthday;

        public long maxWinningStreak;

        public long maxScore;

        public long totalGame;

        public double winRate;

        public int vipLevel;

        public long foca;

        public List<ProfileMagicData> magicEmoji;
    }

    public class ProfileMagicData {
        public int id;

        public string icon;

        public long price;
    }
}
