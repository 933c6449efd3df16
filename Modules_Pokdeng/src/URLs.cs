/// <summary>
/// URL。这个是后面要用到的所有url，全部放在这里统一管理
/// 最好把base url和具体功能的url分开
/// </summary>

namespace Modules_Pokdeng
{
    /// <summary>
    /// Relative request paths kept in one place so callers share the same strings.
    /// </summary>
    public class URLs
    {
        /// <summary>
        /// 牌桌列表
        /// </summary>
        public const string TablePokdeng = "table/pokdeng";
    }
}
