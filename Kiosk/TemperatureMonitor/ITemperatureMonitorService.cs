using System.Collections.Generic;

namespace Service.TemperatureMonitor
{
    /// <summary>
    /// Reads the sensor board's temperature probes and locks the products of an area whose probe
    /// stays too warm.
    /// </summary>
    public interface ITemperatureMonitorService
    {
        /// <summary>
        /// The probes' temperatures by probe number, each with its TempMonitor.N.Offset added; null
        /// for a probe without a reading. Empty when there is no sensor board.
        /// </summary>
        Dictionary<int, decimal?> GetTemperatures();

        /// <summary>
        /// Starts watching the configured monitors; a second call starts no second watcher.
        /// </summary>
        void StartCheckLockout();

        /// <summary>
        /// Stops the watcher for good.
        /// </summary>
        void Stop();
    }
}
