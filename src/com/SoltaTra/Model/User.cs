namespace com.SoltaTra.Model
{
    /// <summary>
    /// 第三方平台用户
    /// </summary>
    public class User
    {
        /// <summary>
        /// All properties start null. PlatformType takes one of the three codes listed below.
        /// </summary>
        public User() { }

        /// <summary>
        /// 平台分配的用户主键
        /// </summary>
        public string Id { get; set; }

        public string Name { get; set; }

        public string Icon { get; set; }

        /// <summary>
        /// QQ: qq
        /// 微信:weixin
        /// 微博:sinaweibo
        /// </summary>
        public string PlatformType { get; set; }
    }
}
