/*
 * Plain data for one award or punishment pack animation: seat, role, self flag, animation and
 * audio names, index and cause.
 */
namespace Modules_Dummy {
    public class DummyAwardPunishPackAnimData
    {
        public int seatId;
        public string animName;
        public int index;
        public string audioName;
        public string audioNameLast;
        public DummyAwardPackageCause awardCause;
        public DummyPunishPackageCause punishCause;
        public bool isSelf;
        public int roleId;
    }
}
