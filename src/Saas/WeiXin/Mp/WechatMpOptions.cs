/*
 * Singleton holder for the default account's credentials and debug flag.
 * SaasWeixinModule.PostInitialize fills it from Senparc settings, so the values are null until
 * that step runs.
 */
using Abp.Dependency;
using Castle.Core.Logging;
using Castle.Windsor;
using Senparc.Weixin.Entities;
using Senparc.Weixin.Tencent;

namespace Saas.Weixin.Mp
{
    public class WechatMpOptions : ISingletonDependency
    {
        public const string WechatMpName = "Default";

        public virtual string DefaultAppId { get; internal set; }

        public virtual string DefaultAppSecret { get;internal set; }

        /// <summary>
        /// 当Token不正确时，抛出异常等调试信息
        /// </summary>
        public virtual bool IsDebug { get; set; }
    }
}
