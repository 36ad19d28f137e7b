/*
 * Null-object lookup: the single shared instance returns null for every tenant and user, so
 * callers such as WeltenexWeiXinRealTimeNotifier treat each user as having no WeChat key.
 */
using System.Threading.Tasks;
using Abp.Dependency;
using Abp;

namespace Mirero.Saas.Weixin.Mp
{
    public class NullUserProviderKeyService : IUserProviderKeyService
    {
        public static NullUserProviderKeyService Instance { get; } = new NullUserProviderKeyService();

        public async Task<string> GetProviderUserKeyAsync(int? tenantId, long userId, string loginProvider = null)
        {
            return null;
        }

        private NullUserProviderKeyService()
        {

        }
    }

    internal class NullUserProviderKey
    {
        public NullUserProviderKey()
        {
        }
    }
}
