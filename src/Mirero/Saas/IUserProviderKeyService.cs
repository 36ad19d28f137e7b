/*
 * Contract for looking up a user's key at an external login provider.
 */
using System.Threading.Tasks;
using Abp;

namespace Mirero.Saas
{
    public interface IUserProviderKeyService
    {
        Task<string> GetProviderUserKeyAsync(int? tenantId, long userId, string loginProvider = null);
    }
}
