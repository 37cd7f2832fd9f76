namespace Service.Middleware
{
    /// <summary>
    /// The weather at the equipment's location, as GET api/weather/{name} returns it. The program
    /// reads none of its fields: it only keeps the latest one in MiddlewareService.Weather.
    /// </summary>
    public class WeatherDTO
    {
    }
}
