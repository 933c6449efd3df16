/*
 * Controls the two banker buttons inside the table view passed to Init. The preempt button opens
 * the banker preempt list. The cancel button asks for confirmation and then sends a cancel-banker
 * request carrying the user's login key. The server's success and failure replies arrive as events
 * and show tips. Init must run before the Show and Hide methods, because it looks up both buttons
 * by child name. OnDestroy removes the two event listeners.
 */
using DummyWorld;
using Modules_Lobby;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Pokdeng
{
    public class PokdengPreemptBankerMgr
    {
        private Transform transform;

        private Button _cancelBankerBtn;

        private Button _preemptBankerBtn;

        public void Init(Transform tr)
        {
            this.transform = tr;

            EventCenter.AddListener(PokdengEvent.RefusePreemptBankerSucc, RefusePreemptBankerSucc);
            EventCenter.AddListener(PokdengEvent.RefusePreemptBankerFail, RefusePreemptBankerFail);

            // Both child names must exist under tr, or the component lookup fails here.
            this._preemptBankerBtn = transform.Find("preemptBankerBtn").GetComponent<Button>();
            this._cancelBankerBtn = transform.Find("cancelBankerBtn").GetComponent<Button>();
            this._preemptBankerBtn.onClick.AddListener(OnClickPreemptBankerBtn);
            this._cancelBankerBtn.onClick.AddListener(OnClickCancelBankerBtn);
        }

        /// <summary>
        /// Only the event listeners are removed here. The button click listeners are not touched.
        /// </summary>
        public void OnDestroy()
        {
            EventCenter.RemoveListener(PokdengEvent.RefusePreemptBankerSucc, RefusePreemptBankerSucc);
            EventCenter.RemoveListener(PokdengEvent.RefusePreemptBankerFail, RefusePreemptBankerFail);
        }

        private void RefusePreemptBankerSucc(object recvData)
        {
            // The success tip appears only while the table window still reports this client as
            // banker.
            if (UISingletonWindow<UIPokdeng>.Instance.IsSelfBanker)
                CommonUIMgr.ShowTopTip(Language.GetText("Pokdeng.cancelBankerSucc"), 2f, true);
        }

        private void RefusePreemptBankerFail(object recvData)
        {
            CommonUIMgr.ShowTopTip(Language.GetText("Pokdeng.cancelBankerFail"), 2f, true);
        }

        private void OnClickPreemptBankerBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/operate_btn_click.ogg");
            UISingletonWindow<UIBankPreemptList>.Instance.Open();
        }

        private void OnClickCancelBankerBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/operate_btn_click.ogg");
            // The request is sent only from the dialog's confirm callback.
            CommonUIMgr.ShowDialogNormal(DummyWorld.Language.GetText("Pokdeng.cancelBankerConfirm"), () =>
            {
                PokdengRefusePreemptBankerReqData _pokdengRefusePreemptBankerData = new PokdengRefusePreemptBankerReqData(Global.user.loginKey);
                PokdengSocket.Instance.SendPacket(PokdengEvent.ReqCancelBanker, _pokdengRefusePreemptBankerData);
            });
        }

        /// <summary>
        /// Exactly one button is visible after this call, and the same holds for
        /// ShowPreemptBankerBtn. HidePreemptBankerBtn hides both.
        /// </summary>
        public void ShowCancelBankerBtn()
        {
            this._preemptBankerBtn.gameObject.SetActive(false);
            this._cancelBankerBtn.gameObject.SetActive(true);
        }

        public void ShowPreemptBankerBtn()
        {
            this._cancelBankerBtn.gameObject.SetActive(false);
            this._preemptBankerBtn.gameObject.SetActive(true);
        }

        public void HidePreemptBankerBtn()
        {
            this._cancelBankerBtn.gameObject.SetActive(false);
            this._preemptBankerBtn.gameObject.SetActive(false);
        }
    }
}
