/*
 * A promoter invite popup. On each show it picks which reward graphic and text pair to display
 * from LobbyMgr.IsLocalPayOpen, then asks PromoterCenterInfo for the promoter profile and fills in
 * the code label when the profile arrives. The four invite buttons only raise lobby events with no
 * argument; the actual sharing is left to whatever listens for them.
 */
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;
using DummyWorld.Config;
using DummyWorld.Games;
using UnityEngine.Events;

namespace Modules_Lobby
{
    public class UIPromoterInivetView : UISingletonWindow<UIPromoterInivetView>
    {
        //-------------------------------UI----------------------------------
        private Text _promoterCodeLabel;

        private GameObject _reward1;
        private GameObject _reward2;
        private GameObject _text1;
        private GameObject _text2;
        private Button _closeBtn;
        private Button _fbBtn;
        private Button _mesBtn;
        private Button _lineBtn;
        private Button _copyBtn;
        //-----------------------------------------------------------------------
        private PromoterProfileData _profileData;


        private string picFileName = "promoterPrintScreen";
        private bool _isPromoterPrintScreen = false;

        //头像截图比例
        private Vector2 _pothoSize;
        public override string Bundle
        {
            get { return "Modules_Lobby/PromoterCenterModule/PromoterCenterPrefab/UIPromoterInivetView"; }
        }

        public override DummyWorld.WinType WinType
        {
            get { return DummyWorld.WinType.Normal; }
        }

        //重写父类的start
        protected override void OnStart()
        {
            base.OnStart();
            Transform contentNode = transform.Find("content");
            _promoterCodeLabel = contentNode.Find("promoter_code").GetComponent<Text>();

            _reward1 = contentNode.Find("reward1").gameObject;
            _reward2 = contentNode.Find("reward2").gameObject;
            _text1 = contentNode.Find("text1").gameObject;
            _text2 = contentNode.Find("text2").gameObject;
            // The close and invite buttons are looked up from the window root, while the labels
            // and rewards come from the content node.
            _closeBtn = transform.Find("close_btn").GetComponent<Button>();
            _fbBtn = transform.Find("inivet_btn_node/fb_invite_btn").GetComponent<Button>();
            _mesBtn = transform.Find("inivet_btn_node/messg_invite_btn").GetComponent<Button>();
            _lineBtn = transform.Find("inivet_btn_node/line_invite_btn").GetComponent<Button>();
            _copyBtn = transform.Find("inivet_btn_node/copy_btn").GetComponent<Button>();
            _closeBtn.onClick.AddListener(Close);
            _fbBtn.onClick.AddListener(OnFBInivteClick);
            _mesBtn.onClick.AddListener(OnMSInivteClick);
            _lineBtn.onClick.AddListener(OnLineInivteClick);
            _copyBtn.onClick.AddListener(OnCopyInivteClick);
        }
        //重写父类的Show
        protected override void OnShow()
        {
            base.OnShow();
            // Exactly one pair is visible: reward1 and text1 when local pay is closed, reward2 and
            // text2 when it is open.
            _reward1.SetActive(!LobbyMgr.Instance.IsLocalPayOpen());
            _reward2.SetActive(LobbyMgr.Instance.IsLocalPayOpen());
            _text1.SetActive(!LobbyMgr.Instance.IsLocalPayOpen());
            _text2.SetActive(LobbyMgr.Instance.IsLocalPayOpen());
            // The label is filled only in the callback, so until the profile arrives it shows
            // whatever text it had before.
            Singleton<PromoterCenterInfo>.Instance.GetPromoterProfileInfo(RequestPromoterProfileSucce);
        }

        #region 拉取数据
            //请求代言人详细信息成功回调
            private void RequestPromoterProfileSucce(PromoterProfileData agr, bool isCache)
            {
                // The isCache flag is ignored, so cached and freshly fetched profiles update the
                // label in the same way.
                _profileData = agr;
                _promoterCodeLabel.text = PromoterCenterInfo.FormatPromoterCode(_profileData.code);
            }
        #endregion


        #region 界面按钮事件
        //FB邀请好友
        private void OnFBInivteClick()
        {
            EventCenter.Invoke("LobbyEventNames.EVT_PROMOTER_CLICK_FB_INIVTE");
        }

        //短信邀请好友
        private void OnMSInivteClick()
        {
            EventCenter.Invoke("LobbyEventNames.EVT_PROMOTER_CLICK_MS_INIVTE");
        }

        //line邀请好友
        private void OnLineInivteClick()
        {
            EventCenter.Invoke("LobbyEventNames.EVT_PROMOTER_CLICK_LINE_INIVTE");
        }

        //复制文本
        private void OnCopyInivteClick()
        {
            EventCenter.Invoke("LobbyEventNames.EVT_PROMOTER_CLICK_COPY_INIVTE");
        }
        #endregion
    }

}
