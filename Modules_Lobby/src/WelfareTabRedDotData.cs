/*
 * Pairs a welfare tab type with whether its red dot should be shown.
 */
namespace Modules_Lobby
{
    public class WelfareTabRedDotData
    {
        public WelfareType wType;
        public bool isShow;

        public WelfareTabRedDotData(WelfareType _wType, bool _isShow)
        {
            wType = _wType;
            isShow = _isShow;
        }
    }
}
