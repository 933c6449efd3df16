using System.Runtime.CompilerServices;
namespace Modules_Dummy
{
    using DummyWorld;
    public class DummyPokerData
    {
        public int value;

        /// <summary>
        /// 扑克牌的节点
        /// </summary>
        public DummyPoker poker;
        /// <summary>
        /// This orders cards that share the same value, so they can be sorted and handled in
        /// batches without depending on where they started.
        /// </summary>
        public int priority; //  相同value的牌，如何批量操作，而不依赖于固定初始位置，如何排序
        /// <summary>
        /// 当前牌需要操作的工作
        /// </summary>
        public DG.Tweening.Tween action; // 每张牌需要执行的TWEEN效果
        public bool selected; //牌是否选中
    }

}
