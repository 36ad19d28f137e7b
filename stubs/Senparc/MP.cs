// Stand-in for the Senparc SDK (official-account part), which NuGet does not serve: QR codes, template
// messages, OAuth, token containers and the JS-SDK signature, written from this project's callers and
// WeChat's published HTTP API. See README.
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Senparc.CO2NET.Cache;
using Senparc.Weixin.CommonAPIs;

namespace Senparc.Weixin.MP
{
    public enum QrCode_ActionName
    {
        QR_SCENE,
        QR_STR_SCENE,
        QR_LIMIT_SCENE,
        QR_LIMIT_STR_SCENE
    }

    /// <summary>
    /// WeChat's answer to a call: errcode 0 is success.
    /// </summary>
    public class WxJsonResult
    {
        public ReturnCode errcode { get; set; }

        public string errmsg { get; set; }
    }
}

namespace Senparc.Weixin.MP.AdvancedAPIs
{
    public class CreateQrCodeResult : WxJsonResult
    {
        public string ticket { get; set; }

        public int expire_seconds { get; set; }

        public string url { get; set; }
    }

    public static class QrCodeApi
    {
        public static Task<CreateQrCodeResult> CreateAsync(string accessToken, int expireSeconds, int sceneId, QrCode_ActionName actionName, string sceneStr = null)
        {
            object scene = actionName == QrCode_ActionName.QR_STR_SCENE || actionName == QrCode_ActionName.QR_LIMIT_STR_SCENE
                ? new { scene_str = sceneStr }
                : new { scene_id = sceneId };
            var data = new { expire_seconds = expireSeconds, action_name = actionName.ToString(), action_info = new { scene } };
            return CommonJsonSend.SendAsync<CreateQrCodeResult>(accessToken, Config.ApiMpHost + "/cgi-bin/qrcode/create?access_token={0}", data, CommonJsonSendType.POST);
        }
    }

    public static class TemplateApi
    {
        public static Task<TemplateMessage.SendTemplateMessageResult> SendTemplateMessageAsync(string accessToken, string openId, string templateId, string url, object data)
        {
            var message = new { touser = openId, template_id = templateId, url, data };
            return CommonJsonSend.SendAsync<TemplateMessage.SendTemplateMessageResult>(accessToken, Config.ApiMpHost + "/cgi-bin/message/template/send?access_token={0}", message, CommonJsonSendType.POST);
        }
    }
}

namespace Senparc.Weixin.MP.AdvancedAPIs.TemplateMessage
{
    public class TemplateDataItem
    {
        public string value { get; set; }

        public string color { get; set; }

        public TemplateDataItem(string value, string color)
        {
            this.value = value;
            this.color = color;
        }
    }

    public class SendTemplateMessageResult : WxJsonResult
    {
        public long msgid { get; set; }
    }
}

namespace Senparc.Weixin.MP.AdvancedAPIs.OAuth
{
    public class OAuthAccessTokenResult : WxJsonResult
    {
        public string access_token { get; set; }

        public int expires_in { get; set; }

        public string openid { get; set; }
    }

    public class OAuthUserInfo
    {
        public string openid { get; set; }

        public string nickname { get; set; }

        public int sex { get; set; }

        public string province { get; set; }

        public string city { get; set; }

        public string country { get; set; }

        public string headimgurl { get; set; }

        public string unionid { get; set; }
    }

    public static class OAuthApi
    {
        /// <summary>
        /// Exchanges the code that WeChat's authorize page handed to the redirect for the user's web access token.
        /// </summary>
        public static Task<OAuthAccessTokenResult> GetAccessTokenAsync(string appId, string secret, string code)
        {
            return CommonJsonSend.SendAsync<OAuthAccessTokenResult>(null, $"{Config.ApiMpHost}/sns/oauth2/access_token?appid={appId}&secret={secret}&code={code}&grant_type=authorization_code");
        }

        public static Task<OAuthUserInfo> GetUserInfoAsync(string accessToken, string openId)
        {
            return CommonJsonSend.SendAsync<OAuthUserInfo>(null, $"{Config.ApiMpHost}/sns/userinfo?access_token={accessToken}&openid={openId}&lang=zh_CN");
        }
    }
}

namespace Senparc.Weixin.MP.Containers
{
    /// <summary>
    /// Where tokens and tickets are kept until they expire: in memory until UseSenparcWeixinCacheRedis.
    /// </summary>
    internal static class ContainerCache
    {
        internal static KeyValueCache Cache = new KeyValueCache(null);

        internal static readonly ConcurrentDictionary<string, string> Secrets = new();

        private class TokenResult : WxJsonResult
        {
            public string access_token { get; set; }

            public string ticket { get; set; }

            public int expires_in { get; set; }
        }

        internal static async Task<string> GetAsync(string key, string url)
        {
            var value = await Cache.GetAsync(key);
            if (value == null)
            {
                var result = await CommonJsonSend.SendAsync<TokenResult>(null, url);
                if (result.errcode != ReturnCode.请求成功)
                {
                    // Errors throw a plain Exception with "[errcode]errmsg" here, where Senparc
                    // throws its ErrorJsonResultException.
                    throw new Exception($"[{(int)result.errcode}]{result.errmsg}");
                }
                value = result.access_token ?? result.ticket;
                await Cache.SetAsync(key, value, TimeSpan.FromSeconds(result.expires_in));
            }
            return value;
        }
    }

    public static class AccessTokenContainer
    {
        public static Task RegisterAsync(string appId, string appSecret)
        {
            ContainerCache.Secrets[appId] = appSecret;
            return Task.CompletedTask;
        }

        public static Task<string> GetAccessTokenAsync(string appId)
        {
            if (!ContainerCache.Secrets.TryGetValue(appId, out var secret))
            {
                // An unregistered appId throws a plain Exception here, where Senparc throws
                // UnRegisterAppIdException.
                throw new Exception($"[{appId}] is not registered");
            }
            return ContainerCache.GetAsync("AccessToken:" + appId,
                $"{Config.ApiMpHost}/cgi-bin/token?grant_type=client_credential&appid={appId}&secret={secret}");
        }
    }

    public static class JsApiTicketContainer
    {
        public static async Task<string> TryGetJsApiTicketAsync(string appId, string appSecret)
        {
            await AccessTokenContainer.RegisterAsync(appId, appSecret);
            var accessToken = await AccessTokenContainer.GetAccessTokenAsync(appId);
            return await ContainerCache.GetAsync("JsApiTicket:" + appId,
                $"{Config.ApiMpHost}/cgi-bin/ticket/getticket?access_token={accessToken}&type=jsapi");
        }
    }
}

namespace Senparc.Weixin.MP.Helpers
{
    public static class JSSDKHelper
    {
        public static string GetTimestamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
        }

        public static string GetNoncestr()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// WeChat's rule: lowercase hex SHA-1 of the fields in this order, the url without its #fragment.
        /// </summary>
        public static string GetSignature(string ticket, string noncestr, string timestamp, string url)
        {
            var text = $"jsapi_ticket={ticket}&noncestr={noncestr}&timestamp={timestamp}&url={url.Split('#')[0]}";
            return Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(text)));
        }
    }
}
