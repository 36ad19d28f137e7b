// Stand-in for the Senparc SDK (CO2NET part), which NuGet does not serve: settings, start-up and the
// key-value cache, written from this project's callers. See README.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Senparc.CO2NET.Cache;
using Senparc.CO2NET.RegisterServices;
using StackExchange.Redis;

namespace Senparc.CO2NET
{
    public class SenparcSetting
    {
        public string Cache_Redis_Configuration { get; set; }
    }

    public static class RegisterServiceExtensions
    {
        /// <summary>
        /// Starts the global cache in memory, until Register.UseKeyValueRedisNow() moves it to Redis.
        /// </summary>
        public static RegisterService UseSenparcGlobal(this RegisterService registerService, bool redisNow, string redisConfiguration = null)
        {
            KeyValueCache.Global = new KeyValueCache(null);
            return registerService;
        }
    }
}

namespace Senparc.CO2NET.RegisterServices
{
    public class RegisterService
    {
        public static RegisterService Start(SenparcSetting senparcSetting)
        {
            return new RegisterService();
        }
    }

    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddSenparcGlobalServices(this IServiceCollection services, IConfiguration configuration)
        {
            return services.Configure<SenparcSetting>(configuration.GetSection("SenparcSetting"));
        }
    }
}

namespace Senparc.CO2NET.Cache
{
    /// <summary>
    /// Values kept until they expire: in memory, or on a Redis server.
    /// </summary>
    internal class KeyValueCache
    {
        internal static KeyValueCache Global = new KeyValueCache(null);

        private readonly IDatabase _redis;
        private readonly ConcurrentDictionary<string, (string Value, DateTime Expires)> _memory = new();

        internal KeyValueCache(IDatabase redis)
        {
            _redis = redis;
        }

        internal async Task<string> GetAsync(string key)
        {
            if (_redis != null)
            {
                return await _redis.StringGetAsync(key);
            }
            return _memory.TryGetValue(key, out var item) && item.Expires > DateTime.UtcNow ? item.Value : null;
        }

        internal async Task SetAsync(string key, string value, TimeSpan expiry)
        {
            if (_redis != null)
            {
                await _redis.StringSetAsync(key, value, expiry);
                return;
            }
            _memory[key] = (value, DateTime.UtcNow + expiry);
        }
    }
}

namespace Senparc.CO2NET.Cache.Redis
{
    public static class Register
    {
        private static string _configuration;

        public static void SetConfigurationOption(string redisConfiguration)
        {
            _configuration = redisConfiguration;
        }

        /// <summary>
        /// Moves the global cache to the Redis server set by SetConfigurationOption.
        /// </summary>
        public static void UseKeyValueRedisNow()
        {
            KeyValueCache.Global = new KeyValueCache(ConnectionMultiplexer.Connect(_configuration).GetDatabase());
        }
    }
}
