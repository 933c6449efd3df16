/*
 * Plain data holder for a scene name, goods type and quit flag.
 */
using UnityEngine;
using LitJson;

namespace Modules_Lobby {
    public class PaymentOpenData {
        public string openScene;
        public PaymentGoodsType openType;
        public bool needQuitGame = false;
    }
}
