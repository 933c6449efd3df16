/*
 * Names the keys used for the server-side string cache. Each constant's value is spelled exactly
 * like its identifier, including the spellings GUDIE and INIVTE. Changing a value changes which
 * stored entry it addresses, so existing spellings are kept as they stand even where they look
 * like typos.
 */
using UnityEngine;
using DummyWorld;
using LitJson;

namespace Modules_Lobby
{
    public class RemoteCacheKeys
    {
        public const string LUCKY_CARD_GUIDE_STEP = "LUCKY_CARD_GUIDE_STEP";
        public const string LUCKY_CARD_EXCHANGE_GUIDE_STEP = "LUCKY_CARD_EXCHANGE_GUIDE_STEP";
        public const string GOODS_DELIVER_RECEIPT_INFO = "GOODS_DELIVER_RECEIPT_INFO";
        public const string GOODS_DELIVER_RECEIPT_PHONE = "GOODS_DELIVER_RECEIPT_PHONE";
        public const string ADDITION_GUDIE_LUCKY_CARD = "ADDITION_GUDIE_LUCKY_CARD";
        public const string ADDITION_GUDIE_REDEEM_CODE = "ADDITION_GUDIE_REDEEM_CODE";
        public const string ADDITION_GUDIE_SEND_CHIPS = "ADDITION_GUDIE_SEND_CHIPS";
        public const string ADDITION_GUDIE_PROMOTER = "ADDITION_GUDIE_PROMOTER";
        public const string PROMOTER_INIVTE_FRIEND = "PROMOTER_INIVTE_FRIEND";
        public const string PROMOTER_INIVTE_REWARD = "PROMOTER_INIVTE_REWARD";
        public const string PROMOTER_TASK_REWARD = "PROMOTER_TASK_REWARD";
        public const string PROMOTER_MORE_REWARD = "PROMOTER_MORE_REWARD";
        public const string PROMOTER_INIVTE_SHARE_LINK = "PROMOTER_INIVTE_SHARE_LINK";
        public const string PROMOTER_INIVTE_SHARE_LINK_LOCAL_PAY = "PROMOTER_INIVTE_SHARE_LINK_LOCAL_PAY";
    }
}
