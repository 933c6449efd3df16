/*
 * Describes one jump target. typ picks the branch in JumpToActionMgr.JumpTo, and options carries
 * the link and page id that only the HttpLink branch reads.
 */
namespace Modules_Lobby
{
    public class JumpActionItemOpions
    {
        public string link;
        public int id;
        public string fansPageId;
        public string productId;
    }

    public class JumpActionItem
    {
        public JumpToActionType typ;
        /// <summary>
        /// Stays null under the no-argument and one-argument constructors.
        /// </summary>
        public JumpActionItemOpions options;
        public string name;

        public JumpActionItem()
        {

        }

        public JumpActionItem(JumpToActionType type)
        {
            typ = type;
        }

        public JumpActionItem(JumpToActionType type, JumpActionItemOpions options)
        {
            typ = type;
            this.options = options;
        }
    }
}
