using Mirero.Saas.Weixin.Share;
using Senparc.Weixin.MP.AdvancedAPIs.OAuth;
using System.Threading.Tasks;

namespace Saas.Weixin.OAuth
{
    /// <summary>
    /// Contract for the WeChat official-account link; implementations live elsewhere, so callers
    /// rely only on these signatures and their optional defaults.
    /// </summary>
    public interface IWXAuthService
    {
        /// <summary>
        /// A null serviceKey is the default; its meaning is left to the implementation.
        /// </summary>
        Task<OAuthUserInfo> Authorize(string code, string serviceKey=null);
        /// <summary>
        /// Takes the page URL the signature is computed for.
        /// </summary>
        Task<JsApiSignatureDto> GetJsApiSignatureAsync(string strurl);

        /// <summary>
        /// Also defaults serviceKey to null, matching Authorize.
        /// </summary>
        Task<string> GetWeiXinTokenAsync(string serviceKey = null);

        /// <summary>
        /// 生成二维码，用户扫描使用，
        /// </summary>
        /// <param name="expireSeconds">失效时间</param>
        /// <param name="sceneStr">场景ID或者关注后带有的标志位</param>
        /// <param name="IsTemporary">临时的还是永久的？</param>
        Task<QrTicket> CreateQrCode(int expireSeconds, string sceneStr, bool IsTemporary = true);

        /// <summary>
        /// 生成二维码，用户扫描使用，
        /// </summary>
        /// <param name="expireSeconds">失效时间</param>
        /// <param name="sceneId">场景类型的场景ID或者关注后带有的标志位</param>
        /// <param name="IsTemporary">临时的还是永久的？</param>
        Task<QrTicket> CreateQrCode(int expireSeconds, SceneType sceneId, bool IsTemporary = true);
        /// <summary>
        /// 微信接受到的事件后被调用，用户发送消息等
        /// </summary>
        Task<TextMessage> WxCallBack(TextMessage textMessage);

        /// <summary>
        /// 获取微信用户信息
        /// </summary>
        Task<WechatUserInfo> GetWechatInfo(string openId);
    }
}
