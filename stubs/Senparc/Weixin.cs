// Stand-in for the Senparc SDK (WeChat part), which NuGet does not serve: settings, start-up and JSON calls
// to WeChat's HTTP API, written from this project's callers and WeChat's published API. See README.
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Senparc.CO2NET;
using Senparc.CO2NET.Cache;
using Senparc.CO2NET.RegisterServices;
using Senparc.Weixin.Entities;
using Senparc.Weixin.MP.Containers;

namespace Senparc.Weixin
{
    public enum ReturnCode
    {
        请求成功 = 0
    }

    public enum CommonJsonSendType
    {
        GET,
        POST
    }

    public static class Config
    {
        public static SenparcWeixinSetting SenparcWeixinSetting { get; set; }

        /// <summary>
        /// Where WeChat's official-account API is served.
        /// </summary>
        public static string ApiMpHost { get; set; } = "https://api.weixin.qq.com";
    }

    public static class RegisterServiceExtensions
    {
        /// <summary>
        /// Takes the settings and registers the default account and each item's for their access tokens.
        /// </summary>
        public static RegisterService UseSenparcWeixin(this RegisterService registerService, SenparcWeixinSetting senparcWeixinSetting, SenparcSetting senparcSetting)
        {
            Config.SenparcWeixinSetting = senparcWeixinSetting;
            if (!string.IsNullOrEmpty(senparcWeixinSetting.ApiMpHost))
            {
                Config.ApiMpHost = senparcWeixinSetting.ApiMpHost.TrimEnd('/');
            }
            AccessTokenContainer.RegisterAsync(senparcWeixinSetting.WeixinAppId, senparcWeixinSetting.WeixinAppSecret).Wait();
            foreach (var item in senparcWeixinSetting.Items)
            {
                item.Value.ItemKey ??= item.Key;
                AccessTokenContainer.RegisterAsync(item.Value.WeixinAppId, item.Value.WeixinAppSecret).Wait();
            }
            return registerService;
        }
    }
}

namespace Senparc.Weixin.RegisterServices
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddSenparcWeixinServices(this IServiceCollection services, IConfiguration configuration)
        {
            return services.Configure<SenparcWeixinSetting>(configuration.GetSection("SenparcWeixinSetting"));
        }
    }
}

namespace Senparc.Weixin.Cache.Redis
{
    public static class RegisterServiceExtensions
    {
        /// <summary>
        /// Keeps access tokens and tickets in the global cache, on Redis once Register.UseKeyValueRedisNow() has run.
        /// </summary>
        public static RegisterService UseSenparcWeixinCacheRedis(this RegisterService registerService)
        {
            ContainerCache.Cache = KeyValueCache.Global;
            return registerService;
        }
    }
}

namespace Senparc.Weixin.Entities
{
    public class SenparcWeixinSetting
    {
        public bool IsDebug { get; set; }

        public string WeixinAppId { get; set; }

        public string WeixinAppSecret { get; set; }

        /// <summary>
        /// Where WeChat's API is served; empty: its own host.
        /// </summary>
        public string ApiMpHost { get; set; }

        public SenparcWeixinSettingItemCollection Items { get; set; } = new SenparcWeixinSettingItemCollection();
    }

    public class SenparcWeixinSettingItemCollection : Dictionary<string, SenparcWeixinSettingItem>
    {
    }

    public class SenparcWeixinSettingItem
    {
        public string WeixinAppId { get; set; }

        public string WeixinAppSecret { get; set; }

        public string ItemKey { get; set; }
    }
}

namespace Senparc.Weixin.CommonAPIs
{
    public static class CommonJsonSend
    {
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// Calls a WeChat API and reads its JSON answer; with an accessToken, it fills {0} in the url.
        /// </summary>
        public static async Task<T> SendAsync<T>(string accessToken, string url, object data = null, CommonJsonSendType sendType = CommonJsonSendType.GET)
        {
            if (accessToken != null)
            {
                url = string.Format(url, accessToken);
            }
            var response = sendType == CommonJsonSendType.GET
                ? await Http.GetAsync(url)
                : await Http.PostAsync(url, new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json"));
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }
    }
}

namespace Senparc.Weixin.Tencent
{
    public class WXBizMsgCrypt
    {
    }
}
