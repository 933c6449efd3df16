/*
 * Holds one award or punish package entry with its status and score.
 */
namespace Modules_Dummy
{
    public class DummyResultAwardPackData
    {
        public DummyAwardPackageCause awardId;
        public DummyPunishPackageCause punishId;
        public int status;
        public int score;
    }
}
