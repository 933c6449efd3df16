/*
 * Holds one cached server package, whether its animation has played, and either an award or a
 * punish response payload.
 */
namespace Modules_Dummy
{
    /// <summary>
    /// 通用服务器包体缓存数据
    /// 用于发奖较慢的时候，如果延时前端已经播放感叹号。软锁UI
    /// 如果濒临60秒会判定前端断线
    /// </summary>

    public class DummyAwardPunishAnimCacheData
    {
        public string package;
        public bool alreadyPlay; //是否表现过动画
        //↓↓↓ 具体包体在其中，两者互斥
        public DummyAwardPackageResponseData awardPackageData;
        public DummyPunishPackageResponseData punishPackageData;
    }
}
