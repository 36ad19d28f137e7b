using Abp.Modules;

namespace Saas.Core
{
    /// <summary>
    /// Saas 核心模块
    /// </summary>
    public class SaasModule : AbpModule
    {
    }
}
