/*
 * Contract for per-account WeChat credentials, access tokens and JS-API tickets; a null service
 * key means the default account.
 */
using System.Threading.Tasks;

namespace Saas.Weixin.Mp
{
    public interface IWxTokenContainer
    {
        string DefaultAppId { get; }
        /// <summary>
        /// 获取AccessToken
        /// </summary>
        /// <param name="serviceKey">服务KEY</param>
        /// <returns></returns>
        Task<string> GetAccessTokenAsync(string serviceKey = null);

        WechatMp GetWechatMp(string serviceKey = null);

        Task<string> GetJsApiTicketAsync(string strurl, string appid = null, string appsecret = null);
    }
}
