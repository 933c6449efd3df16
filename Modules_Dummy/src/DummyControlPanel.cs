/*
 * Drives the local player's action bar, which has three reusable buttons (left, middle, right), a
 * separate ready button, and a hint bubble. BindData must run first: it finds the child nodes by
 * name and keeps the click-callback dictionary keyed by DummyControlPanelClickType. PlayShowAnim
 * resets everything through PlayHideAnim, records the status, and lets one ShowXxx method set the
 * labels, styles and listeners for that status. The SetXxxEnable methods read the stored status to
 * decide whether a button index means what they expect. The bubble is sized from a hidden
 * measuring label and faded in with one tracked tween.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DummyWorld;

namespace Modules_Dummy
{
    public class DummyControlPanel
    {
        /// <summary>
        /// Parent of the three control buttons; its CanvasGroup alpha fades the whole row in and
        /// out.
        /// </summary>
        private Transform _controlBtnListNode;
        private RectTransform _bubbleNode;
        private Text _bubbleLabel;
        /// <summary>
        /// Hidden copy of the bubble text, read only for its preferredHeight when sizing the
        /// bubble.
        /// </summary>
        private Text _tempText;
        /// <summary>
        /// Bubble x position in Operate status; every other status places it 130 units further
        /// left.
        /// </summary>
        private float _bubbleRightX = 105;
        /// <summary>
        /// BindData fills this in the order left, middle, right, so indices 0, 1 and 2 name those
        /// buttons throughout.
        /// </summary>
        private List<Button> _controlBtnList = new List<Button>();
        private Button _readyBtn;
        /// <summary>
        /// Entries are read with the indexer, so showing a status whose key is missing throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<DummyControlPanelClickType, UnityEngine.Events.UnityAction> _buttonClickCallbacks;
        /// <summary>
        /// Last status passed to PlayShowAnim; PlayHideAnim does not reset it.
        /// </summary>
        private DummyControlPanelStart _currentDummyControlPanelStatus;
        /// <summary>
        /// Fade of the bubble, kept so that a new bubble or a hide can kill it before anything else
        /// starts.
        /// </summary>
        private Tween _bubbleTween;
        /// <summary>
        /// True from PlayShowAnim until the next PlayHideAnim, including for statuses that no case
        /// handles.
        /// </summary>
        private bool _controlPanelShowStatus = false;
        private Transform _pokerTransform;
        public Transform transform { get => _pokerTransform; set => _pokerTransform = value; }
        public GameObject gameObject { get => transform.gameObject; }
        public bool ControlPanelShowStatus { get => _controlPanelShowStatus; }

        public DummyControlPanel(Transform t)
        {
            _pokerTransform = t;
        }

        /// <summary>
        /// Finds the children by fixed names, so a missing node throws NullReferenceException here.
        /// The ready button's listener is added only here, and PlayHideAnim never removes it,
        /// unlike the listeners on the three control buttons. The row starts fully transparent
        /// until PlayShowAnim fades it in.
        /// </summary>
        public void BindData(Dictionary<DummyControlPanelClickType, UnityEngine.Events.UnityAction> callback)
        {
            _buttonClickCallbacks = callback;
            // Cleared so that binding again does not grow the list past three buttons.
            _controlBtnList.Clear();
            _controlBtnListNode = transform.Find("button_list_node");
            _bubbleNode = transform.Find("bubble_bg").GetComponent<RectTransform>();
            _bubbleLabel = _bubbleNode.Find("bubble_text").GetComponent<Text>();
            _tempText = _bubbleNode.Find("temp_Label").GetComponent<Text>();
            _controlBtnList.Add(_controlBtnListNode.Find("left_btn").GetComponent<Button>());
            _controlBtnList.Add(_controlBtnListNode.Find("middle_btn").GetComponent<Button>());
            _controlBtnList.Add(_controlBtnListNode.Find("right_btn").GetComponent<Button>());
            _readyBtn = transform.Find("ready_btn").GetComponent<Button>();
            _readyBtn.onClick.AddListener(_buttonClickCallbacks[DummyControlPanelClickType.Ready]);
            _controlBtnListNode.GetComponent<CanvasGroup>().alpha = 0;

        }
        /// <summary>
        /// Hiding first removes every listener and re-enables and hides each button, so the
        /// handlers added below never stack with those of the previous status. The row then fades
        /// to full opacity over 0.15 s. An unknown status leaves every button hidden but still
        /// marks the panel as shown.
        /// </summary>
        public void PlayShowAnim(DummyControlPanelStart status)
        {
            PlayHideAnim();
            _controlBtnListNode.GetComponent<CanvasGroup>().DOFade(1, 0.15f);

            // Stored before the ShowXxx call because the SetXxxEnable methods and CreateBubble
            // read it later.
            _currentDummyControlPanelStatus = status;
            _controlPanelShowStatus = true;
            switch (status)
            {
                case DummyControlPanelStart.Create:
                    ShowCreateStatusBtn();
                    break;
                case DummyControlPanelStart.ConfirmCreateCard:
                    ShowConfirmStatusBtn(DummyWorld.Language.GetText("Dummy.createCard"));
                    break;
                case DummyControlPanelStart.Operate:
                    ShowOperateStatusBtn();
                    break;
                case DummyControlPanelStart.ConfirmLayCard:
                    ShowConfirmStatusBtn(DummyWorld.Language.GetText("Dummy.layCard"));
                    break;
                case DummyControlPanelStart.ConfirmSaveCard:
                    ShowConfirmStatusBtn(DummyWorld.Language.GetText("Dummy.saveCard"));
                    break;
                case DummyControlPanelStart.ConfirmDiscard:
                    ShowConfirmStatusBtn(DummyWorld.Language.GetText("Dummy.discard"));
                    break;
                case DummyControlPanelStart.CompleteHand:
                    ShowHuCardStatusBtn();
                    break;
                case DummyControlPanelStart.Ready:
                    ShowReadyStatusBtn();
                    break;
                case DummyControlPanelStart.Show2Q:
                    Show2QStatusBtn();
                    break;
                case DummyControlPanelStart.AutoComplete:
                    ShowAutoCompleteStatusBtn();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Ready is the only status that shows the separate ready button; the three control buttons
        /// stay hidden.
        /// </summary>
        private void ShowReadyStatusBtn()
        {
            foreach (Button btn in _controlBtnList)
            {
                btn.gameObject.SetActive(false);
            }
            _readyBtn.gameObject.SetActive(true);

        }

        /// <summary>
        /// Left creates a card and middle requests one; the right button stays hidden from
        /// PlayHideAnim.
        /// </summary>
        private void ShowCreateStatusBtn()
        {
            for (int i = 0; i < 2; i++)
            {
                _controlBtnList[i].gameObject.SetActive(true);
            }
            _controlBtnList[0].GetComponent<NormalButton>().SetButtonLabel(DummyWorld.Language.GetText("Dummy.createCard"));
            _controlBtnList[0].GetComponent<NormalButton>().ButtonType = NormalBtnStyle.Highlight;
            _controlBtnList[1].GetComponent<NormalButton>().SetButtonLabel(DummyWorld.Language.GetText("Dummy.ruqCard"));
            _controlBtnList[1].GetComponent<NormalButton>().ButtonType = NormalBtnStyle.ImportantHighlight;
            _controlBtnList[0].onClick.AddListener(_buttonClickCallbacks[DummyControlPanelClickType.CreateCard]);
            _controlBtnList[1].onClick.AddListener(_buttonClickCallbacks[DummyControlPanelClickType.ReqCard]);
        }

        /// <summary>
        /// This is the only layout that uses all three buttons: left lays, middle saves, right
        /// discards. SetLayCardBtnEnable, SetSaveCardBtnEnable, SetDiscardBtnEnable and
        /// SetDiscardBtnStyle rely on these indices.
        /// </summary>
        private void ShowOperateStatusBtn()
        {
            for (int i = 0; i < 3; i++)
            {
                _controlBtnList[i].gameObject.SetActive(true);
            }

            _controlBtnList[0].onClick.AddListener(_buttonClickCallbacks[DummyControlPanelClickType.LayCard]);
            _controlBtnList[1].onClick.AddListener(_buttonClickCallbacks[DummyControlPanelClickType.SaveCard]);
            _controlBtnList[2].onClick.AddListener(_buttonClickCallbacks[DummyControlPanelClickType.Discard]);
            _controlBtnList[0].GetComponent<NormalButton>().ButtonType = NormalBtnStyle.Highlight;
            _controlBtnList[0].GetComponent<NormalButton>().SetButtonLabel(DummyWorld.Language.GetText("Dummy.layCard"));
            _controlBtnList[1].GetComponent<NormalButton>().ButtonType = NormalBtnStyle.Special;
            _controlBtnList[1].GetComponent<NormalButton>().SetButtonLabel(DummyWorld.Language.GetText("Dummy.saveCard"));
            _controlBtnList[2].GetComponent<NormalButton>().ButtonType = NormalBtnStyle.ImportantHighlight;
            _controlBtnList[2].GetComponent<NormalButton>().SetButtonLabel(DummyWorld.Language.GetText("Dummy.discard"));
        }

        /// <summary>
        /// Shows only the left button, wired to the Complete callback.
        /// </summary>
        private void ShowHuCardStatusBtn()
        {
            _controlBtnList[0].gameObject.SetActive(true);
            _controlBtnList[0].onClick.AddListener(_buttonClickCallbacks[DummyControlPanelClickType.Complete]);
            _controlBtnList[0].GetComponent<NormalButton>().ButtonType = NormalBtnStyle.Highlight;
            _controlBtnList[0].GetComponent<NormalButton>().SetButtonLabel(DummyWorld.Language.GetText("Dummy.huCard"));
        }

        /// <summary>
        /// Left cancels and middle starts auto completion; the right button stays hidden.
        /// </summary>
        private void ShowAutoCompleteStatusBtn()
        {
            for (int i = 0; i < 2; i++)
            {
                _controlBtnList[i].gameObject.SetActive(true);
            }
            _controlBtnList[0].onClick.AddListener(_buttonClickCallbacks[DummyControlPanelClickType.CancelComplete]);
            _controlBtnList[1].onClick.AddListener(_buttonClickCallbacks[DummyControlPanelClickType.AutoComplete]);
            _controlBtnList[0].GetComponent<NormalButton>().ButtonType = NormalBtnStyle.Normal;
            _controlBtnList[0].GetComponent<NormalButton>().SetButtonLabel(DummyWorld.Language.GetText("Common.cancel"));
            _controlBtnList[1].GetComponent<NormalButton>().ButtonType = NormalBtnStyle.Highlight;
            _controlBtnList[1].GetComponent<NormalButton>().SetButtonLabel(DummyWorld.Language.GetText("Dummy.contentWin"));
        }

        /// <summary>
        /// Same cancel layout as the confirm statuses, with the middle button wired to the Show2Q
        /// callback.
        /// </summary>
        private void Show2QStatusBtn()
        {
            for (int i = 0; i < 2; i++)
            {
                _controlBtnList[i].gameObject.SetActive(true);
            }
            _controlBtnList[0].onClick.AddListener(_buttonClickCallbacks[DummyControlPanelClickType.CancelShow2Q]);
            _controlBtnList[1].onClick.AddListener(_buttonClickCallbacks[DummyControlPanelClickType.Show2Q]);
            _controlBtnList[0].GetComponent<NormalButton>().ButtonType = NormalBtnStyle.Normal;
            _controlBtnList[0].GetComponent<NormalButton>().SetButtonLabel(DummyWorld.Language.GetText("Common.cancel"));
            _controlBtnList[1].GetComponent<NormalButton>().ButtonType = NormalBtnStyle.ImportantHighlight;
            _controlBtnList[1].GetComponent<NormalButton>().SetButtonLabel(DummyWorld.Language.GetText("Dummy.show2Q"));
        }

        /// <summary>
        /// Shared by the four confirm statuses, so all four reach the same Cancel and Confirm
        /// callbacks; only the middle label differs.
        /// </summary>
        private void ShowConfirmStatusBtn(string btnLabel)
        {
            for (int i = 0; i < 2; i++)
            {
                _controlBtnList[i].gameObject.SetActive(true);
            }
            _controlBtnList[0].onClick.AddListener(_buttonClickCallbacks[DummyControlPanelClickType.Cancel]);
            _controlBtnList[1].onClick.AddListener(_buttonClickCallbacks[DummyControlPanelClickType.Confirm]);
            _controlBtnList[0].GetComponent<NormalButton>().ButtonType = NormalBtnStyle.Normal;
            _controlBtnList[0].GetComponent<NormalButton>().SetButtonLabel(DummyWorld.Language.GetText("Common.cancel"));
            _controlBtnList[1].GetComponent<NormalButton>().ButtonType = NormalBtnStyle.Highlight;
            _controlBtnList[1].GetComponent<NormalButton>().SetButtonLabel(btnLabel);
        }

        /// <summary>
        /// Puts the panel back to blank. Buttons are re-enabled here so that a disabled state from
        /// one status does not carry into the next. The row's alpha drops through a zero-duration
        /// fade, and the bubble is hidden as well.
        /// </summary>
        public void PlayHideAnim()
        {
            _controlPanelShowStatus = false;
            CDebug.Log(DebugType.Log, "[DummyControlPanel PlayHideAnim]");
            foreach (Button btn in _controlBtnList)
            {
                btn.onClick.RemoveAllListeners();
                btn.GetComponent<NormalButton>().SetButtonEnabled();
                btn.gameObject.SetActive(false);
            }
            _readyBtn.gameObject.SetActive(false);
            HideBubble();
            _controlBtnListNode.GetComponent<CanvasGroup>().DOFade(0, 0);
        }

        /// <summary>
        /// Acts only in Operate status, where index 2 is the discard button; in any other status
        /// the call is ignored. Because PlayHideAnim keeps the status, the call still reaches the
        /// hidden button until another status is shown, and the next hide re-enables it.
        /// </summary>
        public void SetDiscardBtnEnable(bool enable)
        {
            if (_currentDummyControlPanelStatus != DummyControlPanelStart.Operate) return;
            if (enable)
            {
                _controlBtnList[2].GetComponent<NormalButton>().SetButtonEnabled();
            }
            else
            {
                _controlBtnList[2].GetComponent<NormalButton>().SetButtonDisabled();
            }
        }

        /// <summary>
        /// Changes only the discard button's style, and only in Operate status.
        /// </summary>
        public void SetDiscardBtnStyle(NormalBtnStyle btnStyle)
        {
            if (_currentDummyControlPanelStatus != DummyControlPanelStart.Operate) return;
            _controlBtnList[2].GetComponent<NormalButton>().ButtonType = btnStyle;
        }

        /// <summary>
        /// In Create status, index 1 is the request button.
        /// </summary>
        public void SetRequestBtnEnable(bool enable)
        {
            if (_currentDummyControlPanelStatus != DummyControlPanelStart.Create) return;
            if (enable)
            {
                _controlBtnList[1].GetComponent<NormalButton>().SetButtonEnabled();
            }
            else
            {
                _controlBtnList[1].GetComponent<NormalButton>().SetButtonDisabled();
            }
        }

        /// <summary>
        /// In Create status, index 0 is the create-card button.
        /// </summary>
        public void SetCreateCardBtnEnable(bool enable)
        {
            if (_currentDummyControlPanelStatus != DummyControlPanelStart.Create) return;
            if (enable)
            {
                _controlBtnList[0].GetComponent<NormalButton>().SetButtonEnabled();
            }
            else
            {
                _controlBtnList[0].GetComponent<NormalButton>().SetButtonDisabled();
            }
        }

        /// <summary>
        /// In Operate status, index 1 is the save button.
        /// </summary>
        public void SetSaveCardBtnEnable(bool enable)
        {
            if (_currentDummyControlPanelStatus != DummyControlPanelStart.Operate) return;
            if (enable)
            {
                _controlBtnList[1].GetComponent<NormalButton>().SetButtonEnabled();
            }
            else
            {
                _controlBtnList[1].GetComponent<NormalButton>().SetButtonDisabled();
            }
        }

        /// <summary>
        /// In Operate status, index 0 is the lay button.
        /// </summary>
        public void SetLayCardBtnEnable(bool enable)
        {
            if (_currentDummyControlPanelStatus != DummyControlPanelStart.Operate) return;
            if (enable)
            {
                _controlBtnList[0].GetComponent<NormalButton>().SetButtonEnabled();
            }
            else
            {
                _controlBtnList[0].GetComponent<NormalButton>().SetButtonDisabled();
            }
        }

        /// <summary>
        /// Unlike the other setters, it checks no status and always acts on index 1, the middle
        /// button.
        /// </summary>
        public void SetConfirmBtnEnable(bool enable)
        {
            if (enable)
            {
                _controlBtnList[1].GetComponent<NormalButton>().SetButtonEnabled();
            }
            else
            {
                _controlBtnList[1].GetComponent<NormalButton>().SetButtonDisabled();
            }
        }

        /// <summary>
        /// Both labels get the text so that the measured height matches what is shown. In Operate
        /// the bubble sits at x 105; otherwise it sits at 105 - 130 = -25. The y and z positions
        /// are kept.
        /// </summary>
        public void CreateBubble(string str)
        {
            _bubbleNode.gameObject.SetActive(true);

            _bubbleLabel.text = str;
            _tempText.text = str;
            CDebug.Log(DebugType.Log, "[DummyControlPanel UpdateBubbleSize] str = {0} ", str);
            UpdateBubbleSize();

            var posX = _currentDummyControlPanelStatus == DummyControlPanelStart.Operate ? _bubbleRightX : _bubbleRightX - 130f;
            _bubbleNode.transform.localPosition = new Vector3(posX, _bubbleNode.transform.localPosition.y, _bubbleNode.transform.localPosition.z);
            // 透明度
            if (_bubbleTween != null)
            {
                // Killing without completing leaves the alpha where the old fade stopped, and the
                // new fade runs from there to 1 over 0.2 s.
                _bubbleTween.Kill(false);
                _bubbleTween = null;
            }
            _bubbleTween = _bubbleNode.GetComponent<CanvasGroup>().DOFade(1, 0.2f);
        }

        /// <summary>
        /// Only the height changes; the width is kept. A preferred height under 34 gives a fixed
        /// 90, otherwise 45 is added: 20 gives 90, and 60 gives 105.
        /// </summary>
        private void UpdateBubbleSize()
        {
            Vector2 lastSize = _bubbleNode.sizeDelta;

            float height = _tempText.preferredHeight + 45f;
            height = _tempText.preferredHeight < 34f ? 90f : height;
            CDebug.Log(DebugType.Log, "[DummyControlPanel UpdateBubbleSize] _tempText.preferredHeight = {0} height = {1}", _tempText.preferredHeight, height);
            _bubbleNode.sizeDelta = new Vector2(lastSize.x, height);
        }

        /// <summary>
        /// Kills the fade so it cannot keep running on the hidden node; the measuring label keeps
        /// its last text.
        /// </summary>
        public void HideBubble()
        {
            if (_bubbleTween != null)
            {
                _bubbleTween.Kill(false);
                _bubbleTween = null;
            }
            _bubbleLabel.text = "";
            _bubbleNode.gameObject.SetActive(false);
        }
    }
}
