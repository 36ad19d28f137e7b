/*
 * ABP module that wires Senparc's WeChat SDK into the application. Initialize registers this
 * assembly's services by convention and builds Senparc's services in a separate ServiceCollection,
 * then copies them into the Windsor container. It also adds the WeChat notifier to ABP's
 * notifiers. PostInitialize then sets up Senparc with Redis caching and fills WechatMpOptions.
 * Finally it registers the default account with AccessTokenContainer, which the default-account
 * token calls in WxTokenContainer depend on.
 */
using Microsoft.Extensions.Configuration;
using Saas.Core;
using Abp;
using Abp.Application.Features;
using Abp.IO;
using Abp.Localization.Dictionaries;
using Abp.Localization.Dictionaries.Xml;
using Abp.Modules;
using Abp.Reflection.Extensions;
using Abp.Threading.BackgroundWorkers;
using Microsoft.Extensions.DependencyInjection;
using Senparc.CO2NET;
using Senparc.CO2NET.Cache.Redis;
using Senparc.CO2NET.RegisterServices;
using Senparc.Weixin;
using Senparc.Weixin.Cache.Redis;
using Senparc.Weixin.Entities;
using Senparc.Weixin.RegisterServices;
using System.Reflection;
using Abp.Json;
using Saas.Weixin.Mp;
using Castle.Windsor.MsDependencyInjection;
using Senparc.Weixin.MP.Containers;

namespace Saas.WeiXin
{
    [DependsOn(typeof(SaasModule))]
    public class SaasWeixinModule : AbpModule
    {
        protected readonly IConfiguration _configuration;
        public SaasWeixinModule(IConfiguration configuration)
        {
            _configuration = configuration;
        }
        public override void Initialize()
        {
            //构造函数扫描Application层及其他需要IOC的类
            IocManager.RegisterAssemblyByConvention(Assembly.GetExecutingAssembly());
            // Senparc's registration methods target IServiceCollection, so they are collected here
            // and then handed to Windsor in one AddServices call.
            var serviceCollection = new ServiceCollection();
            //CO2NET 全局注册
            serviceCollection.AddSenparcGlobalServices(_configuration);
            //微信配置开始
            serviceCollection.AddSenparcWeixinServices(_configuration);

            IocManager.IocContainer.AddServices(serviceCollection);


            // From here on, every ABP notification also reaches WeltenexWeiXinRealTimeNotifier.
            Configuration.Notifications.Notifiers.Add<Mirero.Saas.WeltenexWeiXinRealTimeNotifier>();//微信消息推送
        }
        public override void PostInitialize()
        {
            // These options resolve only because AddSenparcGlobalServices and
            // AddSenparcWeixinServices registered them in Initialize.
            var senparcSetting = IocManager.Resolve<Microsoft.Extensions.Options.IOptions<SenparcSetting>>().Value;
            var senparcWeixinSetting = IocManager.Resolve<Microsoft.Extensions.Options.IOptions<SenparcWeixinSetting>>().Value;

            //注册分布式缓存

            var regService = RegisterService.Start(senparcSetting).UseSenparcGlobal(false, null);

            // The Redis connection settings are applied before the cache switches to Redis, which
            // then uses them.
            Senparc.CO2NET.Cache.Redis.Register.SetConfigurationOption(senparcSetting.Cache_Redis_Configuration);


            //全局缓存的实现类（如果构造函数中传入NULL或不设置，默认使用本地缓存，
            //替换为 Redis 储存只需要添加：Senparc.CO2NET.Cache.Redis 类库，并执行下面这句代码）
            Senparc.CO2NET.Cache.Redis.Register.UseKeyValueRedisNow();

            //开启分布式缓存
            regService.UseSenparcWeixinCacheRedis();

            regService.UseSenparcWeixin(senparcWeixinSetting, senparcSetting);

            // The defaults are copied before the AccessTokenContainer registration below and
            // before any service reads DefaultAppId.
            var wechatMpOptions = IocManager.Resolve<WechatMpOptions>();
            wechatMpOptions.IsDebug = senparcWeixinSetting.IsDebug;
            wechatMpOptions.DefaultAppId = senparcWeixinSetting.WeixinAppId;
            wechatMpOptions.DefaultAppSecret = senparcWeixinSetting.WeixinAppSecret;
            // Startup blocks until the default app is registered, and a failure here is thrown out
            // of PostInitialize.
            AccessTokenContainer.RegisterAsync(wechatMpOptions.DefaultAppId, wechatMpOptions.DefaultAppSecret).GetAwaiter().GetResult();
        }
    }
}
