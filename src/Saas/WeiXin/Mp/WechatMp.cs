/*
 * Credentials for one WeChat official account, as resolved by WxTokenContainer.GetWechatMp.
 */
namespace Saas.Weixin.Mp
{
    public class WechatMp
    {
        public virtual string AppId { get; set; }

        public virtual string AppSecret { get; set; }

        public virtual string ItemKey { get; set; }
    }
}
