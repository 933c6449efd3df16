/*
 * Wires each button in the emoji grid to send an emoji chat message. A click on child i plays the
 * click sound, raises the close-emoji-area event and sends "<emoji>i</emoji>". The message goes to
 * the targeted friend or to global chat, depending on the chat window's current tab.
 */
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Sfs2X.Entities.Data;
using DummyWorld;
using DummyWorld.DataBind;

namespace Modules_Lobby
{
    public class GlobalChatEmojiPanel
    {
        private GameObject gameObject;

        public GlobalChatEmojiPanel(GameObject go)
        {
            gameObject = go;

            BindUI();
        }

        private void BindUI()
        {
            GameObject emojiList = gameObject.transform.Find("EmojiList/Viewport/Content/GameObject").gameObject;
            int count = emojiList.transform.childCount;
            for (int i = 0; i < count; i++)
            {
                Transform emojiItem = emojiList.transform.GetChild(i);
                Button button = emojiItem.GetComponent<Button>();

                if (button != null)
                {
                    // Copies the loop variable so each lambda captures its own index. Children
                    // without a Button still use up an index, so the sent index always equals the
                    // child's position.
                    int index = i;
                    button.onClick.AddListener(() => OnEmojiClick(index));
                }
            }
        }

        private void OnEmojiClick(int index)
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            string msg = StringUtils.Format("<emoji>{0}</emoji>",index);
            EventCenter.Invoke("LobbyEventNames.GlobalChatCloseEmojiBackArea", null);

            CDebug.Log($"[GlobalChatEmojiPanel OnEmojiClick] index = {index} CurTabType = {UIGlobalChat.Instance.CurTabType}");
            // A personal send needs both tab type 3 and a non-empty target uid. In every other
            // case the message goes to global chat.
            if (UIGlobalChat.Instance.CurTabType == 3 && !string.IsNullOrEmpty(UIGlobalChat.Instance.TargetFriendUid))
            {
                Singleton<MyChatMgr>.Instance.SendMessagePersonal(msg, 3, UIGlobalChat.Instance.TargetFriendUid);
            }
            else Singleton<MyChatMgr>.Instance.SendMessageGlobal(msg, 3);
        }
    }
}
