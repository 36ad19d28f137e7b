/*
 * Wraps the WeChat calls used elsewhere: OAuth login, QR code creation, JS-SDK signatures, user
 * info and customer-service replies. Credentials and access tokens all come from
 * IWxTokenContainer. Only Authorize and GetWeiXinTokenAsync accept a serviceKey; the other members
 * always use the default account. QR codes and customer messages are posted through Senparc's
 * CommonJsonSend using anonymous or DTO bodies, with the token placed in the URL.
 */
using Abp.Dependency;
using Mirero.Saas.Weixin.Share;
using Saas.Weixin.Mp;
using Senparc.Weixin;
using Senparc.Weixin.Entities;
using Senparc.Weixin.MP.AdvancedAPIs;
using Senparc.Weixin.MP.AdvancedAPIs.OAuth;
using Senparc.Weixin.Tencent;
using System;
using System.Threading.Tasks;

namespace Saas.Weixin.OAuth
{
    /// <summary>
    /// 微信登录
    /// </summary>
    public class WXAuthService : IWXAuthService, ISingletonDependency
    {
        public readonly IWxTokenContainer _wxTokenContainer;
        public readonly WXBizMsgCrypt WXBizMsgCrypt;
        public WXAuthService(IWxTokenContainer wxTokenContainer)
        {
            _wxTokenContainer = wxTokenContainer;
        }

        /// <summary>
        /// 登录授权
        /// </summary>
        /// <param name="code"></param>
        /// <param name="serviceKey">服务KEY</param>
        /// <returns></returns>
        public virtual async Task<OAuthUserInfo> Authorize(string code, string serviceKey = null)
        {
            // Credentials are resolved outside the try block, so an unknown serviceKey throws
            // before any network call.
            var wechatMp = _wxTokenContainer.GetWechatMp(serviceKey);
            try
            {
                OAuthAccessTokenResult res = await OAuthApi.GetAccessTokenAsync(wechatMp.AppId, wechatMp.AppSecret, code);
                // A non-success errcode becomes an exception carrying WeChat's code and message.
                if (res.errcode != ReturnCode.请求成功)
                {
                    throw new Exception(string.Format("授权失败![{0}]{1}", res.errcode, res.errmsg));
                }
                // The OAuth token and openid from the code exchange are used only to fetch this
                // user's profile.
                return await OAuthApi.GetUserInfoAsync(res.access_token, res.openid);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 创建二维码Ticket
        /// </summary>
        /// <param name="expireSeconds"></param>
        /// <param name="sceneStr"></param>
        /// <param name="IsTemporary"></param>
        /// <returns></returns>
        public async Task<QrTicket> CreateQrCode(int expireSeconds, string sceneStr, bool IsTemporary = true)
        {
            // Lifetimes must be 1 to 2592000 seconds. For example, 0 and 2592001 throw, while
            // 2592000 is accepted. The check also runs when IsTemporary is false.
            if ((expireSeconds <= 0 || expireSeconds > 2592000))
            {
                throw new Exception("有效时间不合法");
            }
            var accessToken = await GetWeiXinTokenAsync();
            // The action name alone decides between a temporary and a permanent string-scene code.
            string actionName = IsTemporary ? "QR_STR_SCENE" : "QR_LIMIT_STR_SCENE";
            // Anonymous members serialize to the JSON keys of the qrcode/create body.
            var obj = new
            {
                expire_seconds = expireSeconds,
                action_name = actionName,
                action_info = new { scene = new { scene_str = sceneStr } }
            };
            return await QrCode(obj, accessToken);
        }

        public async Task<QrTicket> CreateQrCode(int expireSeconds, SceneType sceneId, bool IsTemporary = true)
        {
            if ((expireSeconds <= 0 || expireSeconds > 2592000))
            {
                throw new Exception("有效时间不合法");
            }
            var accessToken = await GetWeiXinTokenAsync();
            // These are the numeric-scene counterparts of the string-scene action names.
            string actionName = IsTemporary ? "QR_SCENE" : "QR_LIMIT_SCENE";
            var obj = new
            {
                expire_seconds = expireSeconds,
                action_name = actionName,
                action_info = new { scene = new { scene_id = sceneId } }
            };
            return await QrCode(obj, accessToken);
        }

        #region JSSDK
        /// <summary>
        /// JsSKKSIGNATURE
        /// </summary>
        /// <param name="strurl"></param>
        /// <returns></returns>
        public async Task<JsApiSignatureDto> GetJsApiSignatureAsync(string strurl)
        {
            // The timestamp, nonce, ticket and URL all go into the signature, and the same
            // timestamp, nonce and default app id are returned, so a page can configure the JS-SDK
            // with matching values.
            var timestamp = Senparc.Weixin.MP.Helpers.JSSDKHelper.GetTimestamp();
            var nonceStr = Senparc.Weixin.MP.Helpers.JSSDKHelper.GetNoncestr();
            var ticket = await _wxTokenContainer.GetJsApiTicketAsync(strurl);
            var Signature = Senparc.Weixin.MP.Helpers.JSSDKHelper.GetSignature(ticket, nonceStr, timestamp, strurl);
            return new JsApiSignatureDto { AppId = _wxTokenContainer.DefaultAppId, Timestamp = timestamp, NonceStr = nonceStr, Signature = Signature };
        }
        #endregion


        /// <summary>
        /// 获取微信token
        /// </summary>
        /// <returns></returns>
        public async Task<string> GetWeiXinTokenAsync(string serviceKey = null)
        {
            // A null serviceKey gives the default account's token.
            return await _wxTokenContainer.GetAccessTokenAsync(serviceKey);
        }

        /// <summary>
        /// 获取微信用户信息
        /// </summary>
        /// <param name="openId"></param>
        /// <returns></returns>
        public async Task<WechatUserInfo> GetWechatInfo(string openId)
        {
            var token = await GetWeiXinTokenAsync();
            // User info is read with the default account's token, in Simplified Chinese.
            var url = $"{Senparc.Weixin.Config.ApiMpHost}/cgi-bin/user/info?access_token={token}&openid={openId}&lang=zh_CN";
            return await Senparc.Weixin.CommonAPIs.CommonJsonSend.SendAsync<WechatUserInfo>(null, url);
        }

        public async Task<TextMessage> WxCallBack(TextMessage textMessage)
        {
            // The incoming text is sent back to its sender (FromUserName) as a customer-service
            // text message.
            WxUserMessage wxMessage = new WxUserMessage();
            wxMessage.text = new WxSendMessage_Text();
            wxMessage.touser = textMessage.FromUserName;
            wxMessage.msgtype = "text";
            wxMessage.text.content = textMessage.Content;
            var token = await GetWeiXinTokenAsync();
            var result = await SendUserMessage(wxMessage, token);

            // The same message instance is returned, with Content replaced by the JSON form of the
            // send result (errcode and errmsg) rather than the original text.
            textMessage.Content = Mirero.Utilitys.JsonHelper.SerializeObject(result);
            return textMessage;
        }

        #region 公共函数

        /// <summary>
        /// 创建二维码
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="accessToken"></param>
        /// <returns></returns>
        private async Task<QrTicket> QrCode(object obj, string accessToken)
        {
            // Both private helpers POST their body to a URL that carries the token.
            string url = string.Format("{0}/cgi-bin/qrcode/create?access_token={1}", Senparc.Weixin.Config.ApiMpHost, accessToken);
            return await Senparc.Weixin.CommonAPIs.CommonJsonSend.SendAsync<QrTicket>(null, url, obj, Senparc.Weixin.CommonJsonSendType.POST);
        }
        /// <summary>
        /// 发送文本信息
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="accessToken"></param>
        /// <returns></returns>
        private async Task<MessageResult> SendUserMessage(object obj, string accessToken)
        {
            var url = string.Format("{0}/cgi-bin/message/custom/send?access_token={1}", Senparc.Weixin.Config.ApiMpHost, accessToken);
            return await Senparc.Weixin.CommonAPIs.CommonJsonSend.SendAsync<MessageResult>(null, url, obj, Senparc.Weixin.CommonJsonSendType.POST);
        }
        #endregion
    }
}
