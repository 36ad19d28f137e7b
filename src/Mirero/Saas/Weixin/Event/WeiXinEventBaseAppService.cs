/*
 * Abstract base for WeChat event application services; it only holds the constant "xml" and adds
 * no behaviour of its own.
 */
using Abp.Application.Services;
using Abp.Dependency;

namespace Mirero.Saas.Weixin.Event
{
    /// <summary>
    /// 微信事件服务基类
    /// </summary>
    public abstract class WeiXinEventBaseAppService : IApplicationService, ITransientDependency, ISingletonDependency
    {
        public const string XmlName = "xml";

        protected WeiXinEventBaseAppService()
        {
        }
    }
}
