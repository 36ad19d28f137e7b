namespace Mirero.Saas.Weixin.Share
{
    /// <summary>
    /// 微信获取用户信息
    /// </summary>
    public class WechatUserInfo
    {
        /// <summary>
        /// 是否关注
        /// </summary>
        public virtual int Subscribe { get; set; }

        /// <summary>
        /// 用户唯一标识
        /// </summary>
        public virtual string Openid { get; set; }

        /// <summary>
        /// 昵称
        /// </summary>
        public virtual string Nickname { get; set; }

        /// <summary>
        /// 用户的性别:1:男性,值为1时是男性
        /// </summary>
        public virtual int Sex { get; set; }

        /// <summary>
        /// 城市
        /// </summary>
        public virtual string City { get; set; }

        /// <summary>
        /// 国家
        /// </summary>
        public virtual string Country { get; set; }

        /// <summary>
        /// 省
        /// </summary>
        public virtual string Province { get; set; }

        /// <summary>
        /// zh_CN

        /// </summary>
        public virtual string Language { get; set; }

        /// <summary>
        /// 用户头像
        /// </summary>
        public virtual string Headimgurl { get; set; }

        /// <summary>
        /// 用户关注时间
        /// </summary>
        public virtual string Subscribe_time { get; set; }

        /// <summary>
        /// 只有在用户将公众号绑定到微信开放平台帐号后，才会出现该字段
        /// </summary>
        public virtual string Unionid { get; set; }
    }
}
