/*
 * Makes ABP generate controllers for the application services in the assembly of SaasWeixinModule;
 * this is set in PreInitialize, so the setting is in place before any module initializes.
 */
using Abp.AspNetCore;
using Abp.AspNetCore.Configuration;
using Abp.Modules;
using Saas.WeiXin;

namespace Saas.Web.Host
{
    /// <summary>
    /// Web 宿主模块：把微信模块的应用服务发布为 /api/services/app/... 接口
    /// </summary>
    [DependsOn(typeof(AbpAspNetCoreModule), typeof(SaasWeixinModule))]
    public class SaasWebHostModule : AbpModule
    {
        public override void PreInitialize()
        {
            Configuration.Modules.AbpAspNetCore().CreateControllersForAppServices(typeof(SaasWeixinModule).Assembly);
        }
    }
}
