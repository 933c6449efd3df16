//-----------------------------
//       duomi audios
//-----------------------------
using Modules_Lobby;
using System.Collections.Generic;

namespace Modules_Dummy
{
    /// <summary>
    /// Holds asset paths for the module's sound effects and registers the ones to preload.
    /// </summary>
    public static class DummyAudioNames
    {
        // bundle 名称
        public const string DummyAudioBundleName = "assets/Modules_Dummy/DummyAudios";
        /// <summary>
        /// Main.InitializeFinish loads both bundle names before it calls PreloadAudio.
        /// </summary>
        public const string RoomDiscardAudioBundleName = "assets/Modules_Dummy/RoomDiscardAudios";

        //-----------------------------
        //              Audio
        //-----------------------------
        public const string NormalBtnClick = "DummyAudios/normal_btn_click.ogg";
        /// <summary>
        /// Each value is a relative clip path that starts with the DummyAudios folder, the last
        /// segment of DummyAudioBundleName.
        /// </summary>
        public const string DummyResultWin = "DummyAudios/dummy_result_win.ogg";
        public const string DummyBomb = "DummyAudios/dummy_bomb.ogg";
        public const string DummyCardSort = "DummyAudios/dummy_card_sort.ogg";
        public const string DummyClickCard = "DummyAudios/dummy_click_card.ogg";
        public const string DummyCreateCardF = "DummyAudios/dummy_create_f.ogg";
        public const string DummyCreateCardM = "DummyAudios/dummy_create_m.ogg";
        public const string DummyLayF = "DummyAudios/dummy_lay_m.ogg";
        public const string DummyLayM = "DummyAudios/dummy_lay_f.ogg";
        public const string DummySaveF = "DummyAudios/dummy_save_f.ogg";
        public const string DummySaveM = "DummyAudios/dummy_save_m.ogg";
        public const string DummyDealCard = "DummyAudios/dummy_deal_card.ogg";
        public const string DummyDiscard = "DummyAudios/dummy_discard_card.ogg";
        public const string DummyGetHeadCard = "DummyAudios/dummy_head.ogg";
        public const string DummyGetHeadCardF = "DummyAudios/dummy_head_f.ogg";
        public const string DummyGetHeadCardM = "DummyAudios/dummy_head_m.ogg";
        public const string DummyShowWinCard = "DummyAudios/dummy_show_win_card.ogg";
        public const string DummyRequestCard = "DummyAudios/dummy_request_card.ogg";
        public const string DummySave2Q = "DummyAudios/dummy_be_punished_2q.ogg";
        public const string DummyShow2Q = "DummyAudios/dummy_show2q.ogg";
        public const string DummyShow2QF = "DummyAudios/dummy_show2q_f.ogg";
        public const string DummyShow2QM = "DummyAudios/dummy_show2q_m.ogg";
        public const string DummyDealHeadCard = "DummyAudios/dummy_deal_head_card.ogg";
        public const string DummyStartDirection = "DummyAudios/dummy_start_direction.ogg";
        public const string DummyStartDirectionDown = "DummyAudios/dummy_start_direction_down.ogg";
        public const string DummyStartDirectionUp = "DummyAudios/dummy_start_direction_up.ogg";
        public const string DummyZero = "DummyAudios/dummy_zero.ogg";
        public const string DummyDeuce = "DummyAudios/dummy_deuce.ogg";
        //---------流局----------
        public const string DummyDraw = "DummyAudios/dummy_draw.ogg";
        public const string DummyDrawF = "DummyAudios/dummy_draw_f.ogg";
        public const string DummyDrawM = "DummyAudios/dummy_draw_m.ogg";
        public const string DummyDrawUniformF = "DummyAudios/dummy_uniform_m.ogg";
        public const string DummyDrawUniformM = "DummyAudios/dummy_uniform_f.ogg";
        public const string DummyDrawContF = "DummyAudios/dummy_draw_cont_f.ogg";
        public const string DummyDrawContM = "DummyAudios/dummy_draw_cont_m.ogg";
        public const string DummyDraw2QF = "DummyAudios/dummy_draw2q_m.ogg";

        public const string DummyDraw2QM = "DummyAudios/dummy_draw2q_f.ogg";
        public const string DummyDrawDummyF = "DummyAudios/dummy_draw_dummy_m.ogg";
        public const string DummyDrawDummyM = "DummyAudios/dummy_draw_dummy_f.ogg";
        //------------------------
        public const string DummyDiscardPunish = "DummyAudios/dummy_discard_punish.ogg";
        public const string DummySpeak = "DummyAudios/dummy_speak.ogg";
        public const string DummyDi = "DummyAudios/dummy_create_di.ogg";
        public const string DummySeatClockEnd = "DummyAudios/dummy_seat_clock_end.ogg";
        public const string DummyResultLose = "DummyAudios/dummy_lose.ogg";
        public const string DummyResultVictory = "DummyAudios/dummy_victory.ogg";
        public const string DummyCountDown = "DummyAudios/dummy_count_down.ogg";
        public const string DummyBackgroundMuisc = "DummyAudios/dummy_bg.ogg";

        /// <summary>
        /// A fixed subset of 15 constants that PreloadAudio registers; constants left out of this
        /// list are not preloaded here.
        /// </summary>
        static List<string> preloadAudioList = new List<string>()
        {
            DummyCardSort,
            DummyClickCard,
            DummyCreateCardF,
            DummyCreateCardM,
            DummyLayF,
            DummyLayM,
            DummySaveF,
            DummySaveM,
            DummyDealCard,
            DummyDiscard,
            DummyDealHeadCard,
            DummySpeak,
            DummyDi,
            DummyResultVictory,
            DummyCountDown
        };

        /// <summary>
        /// Only registers names with HotFixAudioPlayer.Instance; the bundles themselves are loaded
        /// in Main.InitializeFinish.
        /// </summary>
        public static void PreloadAudio()
        {
            // 打牌声音， 01-09
            string singleString = "RoomDiscardAudios/4k_room_discard_{0}_{1}_{2}.ogg";
            // Letter suffixes, used after the numeric 1–9 set with the same pattern.
            List<string> splitList = new List<string>() { "A", "B", "C", "D", "E" };
            // Stays 1 for every name, so the first placeholder of the pattern is always 1.
            int tempSingle = 1;
            // i runs from 1 to 9; for example, i = 3 gives
            // RoomDiscardAudios/4k_room_discard_1_3_f.ogg and the matching _m name.
            for (int i = 1; i < 10; i++)
            {
                HotFixAudioPlayer.Instance.AddPreloadAudioName(string.Format(singleString, tempSingle, i, "f"));
                HotFixAudioPlayer.Instance.AddPreloadAudioName(string.Format(singleString, tempSingle, i, "m"));
            }
            // The same pattern with letters; for example, item B gives
            // RoomDiscardAudios/4k_room_discard_1_B_m.ogg.
            foreach (var item in splitList)
            {
                HotFixAudioPlayer.Instance.AddPreloadAudioName(string.Format(singleString, tempSingle, item, "f"));
                HotFixAudioPlayer.Instance.AddPreloadAudioName(string.Format(singleString, tempSingle, item, "m"));
            }
            // This yields 18 numeric names, 10 letter names and 15 list entries, which is 43
            // registrations per call.
            foreach (var item in preloadAudioList)
            {
                HotFixAudioPlayer.Instance.AddPreloadAudioName(item);
            }
        }
    }
}
