using Abp.Application.Services;
using Mirero.Saas.Weixin.Share;
using Senparc.Weixin.MP.AdvancedAPIs.OAuth;
using System.Threading.Tasks;

namespace Saas.Weixin.OAuth
{
    public interface IWXAuthService : IApplicationService
    {
        /// <summary>
        /// 创建二维码Ticket
        /// </summary>
        /// <param name="expireSeconds"></param>
        /// <param name="sceneStr"></param>
        /// <param name="IsTemporary"></param>
        /// <returns></returns>
        Task<QrTicket> CreateQrCode(int expireSeconds, string sceneStr, bool IsTemporary = true);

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

        Task<TextMessage> WxCallBack(TextMessage textMessage);
    }
}
