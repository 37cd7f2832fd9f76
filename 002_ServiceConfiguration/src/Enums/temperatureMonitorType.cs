/*
 * Holds one temperature monitor's id, areas text, offset, maximum and shutdown value as settable
 * properties.
 */
namespace Service.Configuration.Enums
{
    public class temperatureMonitorType
    {
        public string Id { get; set; }
        public string Areas { get; set; } 
        public decimal Offset { get; set; }
        public decimal Max { get; set; }
        public int Shutdown { get; set; }
    }
}
