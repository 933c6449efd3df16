namespace Modules_Lobby
{
    /// <summary>
    /// 登录方式
    /// </summary>
    public class LoginType
    {
        /// <summary>
        /// Marks that no login method is set; valid methods start at 0.
        /// </summary>
        public const int None = -1;
        /// <summary>
        /// 游客登录
        /// </summary>
        public const int Guest = 0;
        /// <summary>
        /// FB账号登录
        /// </summary>
        public const int Facebook = 1;
        /// <summary>
        /// Line账号登录
        /// </summary>
        public const int Line = 2;
        /// <summary>
        /// Google账号登录
        /// </summary>
        public const int Google = 3;
        /// <summary>
        /// Apple账号登录
        /// </summary>
        public const int Apple = 4;
    }
}
