/*
 * Resolves WeChat accounts and tokens by service key. An empty key means the default account from
 * WechatMpOptions. Any other key is looked up among Senparc's named setting items, and an unknown
 * key throws. Tokens and JS-API tickets come from Senparc's containers, which cache them. The
 * default app id is registered with AccessTokenContainer by SaasWeixinModule, so token calls for
 * the default account depend on that startup step.
 */
using Abp.Dependency;
using Senparc.Weixin.Entities;
using Senparc.Weixin.MP.AdvancedAPIs;
using Senparc.Weixin.MP.Containers;
using Senparc.Weixin.Tencent;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Saas.Weixin.Mp
{
    public class WxTokenContainer : IWxTokenContainer, ISingletonDependency
    {
        protected readonly WechatMpOptions _wechatMpOptions;
        public readonly WXBizMsgCrypt WXBizMsgCrypt;
        /// <summary>
        /// This is read from Senparc's global configuration on each access, so it shows the setting
        /// items registered at startup.
        /// </summary>
        public virtual SenparcWeixinSettingItemCollection TokenContainer
        {
            get
            {
                return Senparc.Weixin.Config.SenparcWeixinSetting.Items;
            }
        }

        public virtual string DefaultAppId
        {
            get
            {
                return _wechatMpOptions.DefaultAppId;
            }
        }

        protected virtual string DefaultAppSecret
        {
            get
            {
                return _wechatMpOptions.DefaultAppSecret;
            }
        }

        public WxTokenContainer(WechatMpOptions wechatMpOptions)
        {
            _wechatMpOptions = wechatMpOptions;
        }

        public virtual WechatMp GetWechatMp(string serviceKey = null)
        {
            // Null or empty picks the default account; ItemKey stays null in that case.
            if (string.IsNullOrEmpty(serviceKey))
            {
                return new WechatMp
                {
                    AppId = _wechatMpOptions.DefaultAppId,
                    AppSecret = _wechatMpOptions.DefaultAppSecret
                };
            }
            SenparcWeixinSettingItem settingItem;
            // Named keys must match an item key in Senparc's settings collection exactly.
            if (TokenContainer.TryGetValue(serviceKey, out settingItem))
            {
                return new WechatMp
                {
                    AppId = settingItem.WeixinAppId,
                    AppSecret = settingItem.WeixinAppSecret,
                    ItemKey = settingItem.ItemKey
                };
            }
            // An unknown key is an error here rather than a fallback to the default account.
            throw new Exception($"[{serviceKey}]微信服务不存在!");
        }

        /// <summary>
        /// 获取AccessToken
        ///https://api.weixin.qq.com/cgi-bin/token?grant_type=client_credential&appid=APPID&secret=APPSECRET
        /// </summary>
        /// <param name="serviceKey">服务KEY</param>
        /// <returns></returns>
        public virtual async Task<string> GetAccessTokenAsync(string serviceKey = null)
        {
            if (string.IsNullOrEmpty(serviceKey))
            {
                // The default account is fetched by app id, which SaasWeixinModule registered with
                // AccessTokenContainer in PostInitialize.
                return await AccessTokenContainer.GetAccessTokenAsync(DefaultAppId);
            }
            // Existence is checked before indexing, so an unknown key gives this message instead
            // of a dictionary lookup error.
            if (!TokenContainer.Any(u => u.Key == serviceKey))
            {
                throw new Exception($"[{serviceKey}]微信服务不存在!");
            }
            return await AccessTokenContainer.GetAccessTokenAsync(TokenContainer[serviceKey].WeixinAppId);
        }

        public virtual async Task<string> GetJsApiTicketAsync(string strurl, string appid = null, string appsecret = null)
        {
            // Blank or whitespace id and secret fall back independently to the default account's
            // values.
            if (string.IsNullOrWhiteSpace(appid))
            {
                appid = DefaultAppId;
            }
            if (string.IsNullOrWhiteSpace(appsecret))
            {
                appsecret = DefaultAppSecret;
            }
            return await JsApiTicketContainer.TryGetJsApiTicketAsync(appid, appsecret);
        }

    }
}
