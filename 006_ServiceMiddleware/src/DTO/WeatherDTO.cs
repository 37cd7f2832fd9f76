using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Service.Middleware
{
    /// <summary>
    /// The weather at the equipment's location, as GET api/weather/{name} returns it. The program
    /// reads none of its fields: it only keeps the latest one in MiddlewareService.Weather.
    /// </summary>
    public class WeatherDTO
    {
        /// <summary>
        /// Every field the back office sends, by its name.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> Fields { get; set; }
    }
}
