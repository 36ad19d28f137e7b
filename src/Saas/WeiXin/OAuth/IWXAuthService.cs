using Abp.Application.Services;
using Mirero.Saas.Weixin.Share;
using Senparc.Weixin.MP.AdvancedAPIs.OAuth;
using System.Threading.Tasks;

namespace Saas.Weixin.OAuth
{
    /// <summary>
    /// Account-level WeChat operations. Only GetWeiXinTokenAsync and Authorize take a serviceKey;
    /// the rest always use the default app.
    /// </summary>
    public interface IWXAuthService : IApplicationService
    {
        /// <summary>
        /// 创建二维码Ticket
        /// </summary>
        /// <param name="expireSeconds">失效时间</param>
        /// <param name="sceneStr">场景ID或者关注后带有的标志位</param>
        /// <param name="IsTemporary">临时的还是永久的？</param>
        /// <returns></returns>
        Task<QrTicket> CreateQrCode(int expireSeconds, string sceneStr, bool IsTemporary = true);

        /// <summary>
        /// 生成二维码，用户扫描使用，
        /// </summary>
        /// <param name="expireSeconds">失效时间</param>
        /// <param name="sceneId">场景类型的场景ID或者关注后带有的标志位</param>
        /// <param name="IsTemporary">临时的还是永久的？</param>
        Task<QrTicket> CreateQrCode(int expireSeconds, SceneType sceneId, bool IsTemporary = true);


        #region JSSDK
        /// <summary>
        /// JsSKKSIGNATURE
        /// </summary>
        /// <param name="strurl"></param>
        /// <returns></returns>
        Task<JsApiSignatureDto> GetJsApiSignatureAsync(string strurl);
        #endregion


        /// <summary>
        /// 获取微信token
        /// </summary>
        /// <param name="serviceKey">服务Key</param>
        /// <returns></returns>
        Task<string> GetWeiXinTokenAsync(string serviceKey = null);

        /// <summary>
        /// 获取微信用户信息
        /// </summary>
        /// <param name="openId"></param>
        /// <returns></returns>
        Task<WechatUserInfo> GetWechatInfo(string openId);

        /// <summary>
        /// 登录授权
        /// </summary>
        /// <param name="code"></param>
        /// <param name="serviceKey">服务KEY</param>
        /// <returns></returns>
        Task<OAuthUserInfo> Authorize(string code, string serviceKey = null);

        /// <summary>
        /// 微信接受到的事件后被调用，用户发送消息等
        /// </summary>
        Task<TextMessage> WxCallBack(TextMessage textMessage);
    }
}
