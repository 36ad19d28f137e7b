using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Abp;
using Abp.Dependency;
using Castle.MicroKernel.Registration;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Mirero.Saas;
using Saas.WeiXin;
using WeixinApi;

namespace Saas.Weixin.Tests
{
    /// <summary>
    /// The WeChat API stand-in on a loopback port, and SaasWeixinModule started by ABP with the host's
    /// settings pointed at it.
    /// </summary>
    public class WeixinFixture : IDisposable
    {
        private readonly StringWriter _sent = new StringWriter();
        public WebApplication StandIn { get; }
        public string StandInUrl { get; }
        public IConfiguration Configuration { get; }
        public AbpBootstrapper Bootstrapper { get; }

        public WeixinFixture()
        {
            // Port 0 lets the OS choose a free port; the bound address appears in Urls only after
            // StartAsync, which is why StandInUrl is read afterwards.
            StandIn = WeixinApiServer.Create(new[] { "--urls=http://127.0.0.1:0" }, _sent);
            StandIn.StartAsync().GetAwaiter().GetResult();
            StandInUrl = StandIn.Urls.First();
            Configuration = new ConfigurationBuilder()
                .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"))
                .AddInMemoryCollection(new Dictionary<string, string> { ["SenparcWeixinSetting:ApiMpHost"] = StandInUrl })
                .Build();
            // A new IocManager keeps this container apart from IocManager.Instance, which the
            // host's Program uses when the host test starts it.
            Bootstrapper = AbpBootstrapper.Create<SaasWeixinModule>(options => options.IocManager = new IocManager());
            Bootstrapper.IocManager.IocContainer.Register(
                Component.For<IConfiguration>().Instance(Configuration),
                // the application that loads the module hands in its user → openId lookup
                Component.For<IUserProviderKeyService>().Instance(new OpenIds(new Dictionary<long, string> { [1] = "o-zhangsan" })));
            Bootstrapper.Initialize();
        }

        public T Resolve<T>() => Bootstrapper.IocManager.Resolve<T>();

        /// <summary>
        /// What the stand-in printed of the messages it was asked to send since the last call.
        /// </summary>
        public string TakeSent()
        {
            lock (_sent)
            {
                var text = _sent.ToString();
                _sent.GetStringBuilder().Clear();
                return text;
            }
        }

        public void Dispose()
        {
            Bootstrapper.Dispose();
            StandIn.StopAsync().GetAwaiter().GetResult();
        }

        private class OpenIds : IUserProviderKeyService
        {
            private readonly Dictionary<long, string> _openIds;

            public OpenIds(Dictionary<long, string> openIds)
            {
                _openIds = openIds;
            }

            public Task<string> GetProviderUserKeyAsync(int? tenantId, long userId, string loginProvider = null)
            {
                // Only user 1 has an openId; any other user gives null, the default
                // GetValueOrDefault returns for a string.
                return Task.FromResult(_openIds.GetValueOrDefault(userId));
            }
        }
    }
}
