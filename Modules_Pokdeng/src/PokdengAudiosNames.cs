/*
 * String constants that name the Pokdeng sound assets: one bundle path, then asset names under
 * PokdengAudios/, most of them .ogg files. Two entries are templates with a {0} slot that
 * string.Format fills in.
 */
using UnityEngine;

namespace Modules_Pokdeng
{
    public class PokdengAudiosNames
    {
        /// <summary>
        /// The bundle path is kept apart from the asset names below, which are relative and all
        /// begin with PokdengAudios/.
        /// </summary>
        public const string AudioBundlePath = "assets/Modules_Pokdeng/PokdengAudios";

        public const string PokdengCardTypeTian8 = "PokdengAudios/pd_voice_card_type_90_f_8_2.ogg";
        public const string PokdengCardTypeTian9 = "PokdengAudios/pd_voice_card_type_90_f_9_2.ogg";

        public const string PokdengGameStartSounds = "PokdengAudios/pd_start_bet.ogg";
        public const string PokdengBankerRushStart = "PokdengAudios/banker_start.ogg";

        public const string PokdengWinBgmSound = "PokdengAudios/pd_win_bgm.ogg";
        public const string PokdengWinBgmSound1 = "PokdengAudios/pd_win_bgm1.ogg";

        public const string PokdengLoseBgm = "PokdengAudios/pd_lose_bgm.ogg";

        public const string PokdengBetPotBetFly = "PokdengAudios/pd_bet_pot_fly.ogg";
        public const string PokdengGameOverPotBetFly = "PokdengAudios/pd_game_over_pot_fly.ogg";

        public const string PokdengCountDown = "PokdengAudios/pokdeng_count_down.ogg";

        public const string PokdengStartBet = "PokdengAudios/pd_begin_bet.ogg";

        public const string PokdengDealCard = "PokdengAudios/pd_dealcard.ogg";

        public const string PokdengGetBanker = "PokdengAudios/pd_getBanker.ogg";

        public const string PokdengShowCard = "PokdengAudios/pd_show_cards.ogg";

        public const string PokdengOpenOneCard = "PokdengAudios/pd_open_one_card.ogg";

        public const string PokdengBackgroundMusic = "PokdengAudios/pd_background_music2.ogg";

        /// <summary>
        /// Three self-win sound variants, numbered 1 to 3, so a caller can pick one by number.
        /// </summary>
        public const string PokdengSelfWin1 = "PokdengAudios/pd_self_win_1.ogg";
        public const string PokdengSelfWin2 = "PokdengAudios/pd_self_win_2.ogg";
        public const string PokdengSelfWin3 = "PokdengAudios/pd_self_win_3.ogg";

        public const string PokdengOpenOneCard2 = "PokdengAudios/pd_open_one_card2.ogg";

        public const string PokdengDrawCardEnd = "PokdengAudios/pd_draw_card_end.ogg";

        /// <summary>
        /// Template: string.Format(PokdengCardMultip, 3) gives PokdengAudios/pd_multip_3.mp3. This
        /// is the only .mp3 entry.
        /// </summary>
        public const string PokdengCardMultip = "PokdengAudios/pd_multip_{0}.mp3";
        /// <summary>
        /// Template: string.Format(PokdengCardCardType, 5) gives
        /// PokdengAudios/pd_table_card_type_5.ogg.
        /// </summary>
        public const string PokdengCardCardType = "PokdengAudios/pd_table_card_type_{0}.ogg";

        public const string PokdengCollectChips = "PokdengAudios/pd_collect_chips.ogg";
        public const string PokdengDetalChips = "PokdengAudios/pd_detal_chips.ogg";
    }
}
