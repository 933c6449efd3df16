using DG.Tweening;

namespace Modules_Dummy {
    public class DummyPublicPokerData {
        /// <summary>
        /// 是否取出
        /// </summary>
        public bool selected = false;
        /// <summary>
        /// 动作
        /// </summary>
        public Tween action;
        /// <summary>
        /// 牌值
        /// </summary>
        public int value;
        /// <summary>
        /// 牌
        /// </summary>
        public DummyPoker poker;
    }
}
