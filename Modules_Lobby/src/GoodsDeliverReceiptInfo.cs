/*
 * Plain data shape for a delivery address, posted field by field and round-tripped through
 * LitJson.
 */
namespace Modules_Lobby {
    public class GoodsDeliverReceiptInfo {
        public string receiverName;
        public string phone;
        public string palace;
        public string city;
        public string postcode;
        public string detailAddress;
    }
}
