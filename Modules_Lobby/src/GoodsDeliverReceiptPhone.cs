/*
 * Plain data shape for a top-up phone number and its carrier.
 */
namespace Modules_Lobby {
    public class GoodsDeliverReceiptPhone {
        public string ISP ;
        public string phone ;
    }
}
