/*
 * Holds two plain card-state records with no behaviour. One pairs auto-laid melds and deposits
 * with hand and public card arrays; the other carries byte card arrays and a score. Each count
 * field sits beside the array it describes.
 */
using System.Collections.Generic;
using Modules_Lobby;
namespace Modules_Dummy
{
    public class DummyAutoHuData
    {
        /// <summary>
        /// autoDummyCount sits beside autoDummyCards, but nothing here keeps the two in step.
        /// </summary>
        public byte autoDummyCount;
        public List<DummyDownDummyData> autoDummyCards;
        public byte autoSaveCount;
        public List<DummyDepositData> autoSaveCards;
        public byte huCard; // 0-表示能胡出
        public byte handCardCount; // 能胡出时下面参数无效
        public int[] handCards;
        public byte selfPublicCardCount;
        public int[] selfPublicCards;
        public byte eatPublicCardCount;
        public int[] eatPublicCards;
    }
    
    public class DummyCreateCardData
    {
        public byte handCardCount;
        public byte[] handCards;
        public byte selfPublicCardCount;
        public byte[] selfPublicCards;
        public byte eatPublicCardCount;
        public byte[] eatPublicCards;
        public int score;
    }
}
