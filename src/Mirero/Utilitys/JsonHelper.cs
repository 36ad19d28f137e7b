/*
 * Turns any object into JSON text with Json.NET's default settings.
 */
using Newtonsoft.Json;

namespace Mirero.Utilitys
{
    public static class JsonHelper
    {
        public static string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
