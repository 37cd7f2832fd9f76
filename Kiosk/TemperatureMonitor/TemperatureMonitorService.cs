using DataModel.Repositories;
using NLog;
using Service.Configuration;
using Service.Configuration.Enums;
using Service.Device;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Service.TemperatureMonitor
{
    /// <summary>
    /// Reads the sensor board's probes with the TempMonitor.N settings and, once started, watches
    /// each configured monitor: a probe that stays above its Max for its Shutdown minutes locks
    /// the products of its areas, and the products are unlocked when the probe is back down.
    /// </summary>
    public class TemperatureMonitorService : ITemperatureMonitorService
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Seconds between two readings when TemperatureLogInterval holds no positive number.
        /// </summary>
        private const int DefaultLogInterval = 60;

        /// <summary>
        /// The Areas, Max, Offset and Shutdown keys of the monitors 1 to 5; monitor N reads probe N.
        /// </summary>
        private static readonly string[][] monitorSettings =
        {
            new[] { SettingNames.TEMPMONITOR_1_AREAS, SettingNames.TEMPMONITOR_1_MAX, SettingNames.TEMPMONITOR_1_OFFSET, SettingNames.TEMPMONITOR_1_SHUTDOWN },
            new[] { SettingNames.TEMPMONITOR_2_AREAS, SettingNames.TEMPMONITOR_2_MAX, SettingNames.TEMPMONITOR_2_OFFSET, SettingNames.TEMPMONITOR_2_SHUTDOWN },
            new[] { SettingNames.TEMPMONITOR_3_AREAS, SettingNames.TEMPMONITOR_3_MAX, SettingNames.TEMPMONITOR_3_OFFSET, SettingNames.TEMPMONITOR_3_SHUTDOWN },
            new[] { SettingNames.TEMPMONITOR_4_AREAS, SettingNames.TEMPMONITOR_4_MAX, SettingNames.TEMPMONITOR_4_OFFSET, SettingNames.TEMPMONITOR_4_SHUTDOWN },
            new[] { SettingNames.TEMPMONITOR_5_AREAS, SettingNames.TEMPMONITOR_5_MAX, SettingNames.TEMPMONITOR_5_OFFSET, SettingNames.TEMPMONITOR_5_SHUTDOWN },
        };

        private readonly IDeviceService deviceService;
        private readonly IConfigurationService configurationService;
        private readonly IEquipmentRepository repository;
        private readonly object watcherLock = new object();
        private CancellationTokenSource cts;

        public TemperatureMonitorService(IDeviceService deviceService, IConfigurationService configurationService, IEquipmentRepository repository)
        {
            this.deviceService = deviceService;
            this.configurationService = configurationService;
            this.repository = repository;
        }

        #region Temperatures
        /// <summary>
        /// The sensor board's temperatures by probe number, each with its monitor's Offset added;
        /// null for a probe without a reading. Empty when no sensor board is registered.
        /// </summary>
        public Dictionary<int, decimal?> GetTemperatures()
        {
            var sensorBoard = deviceService.GetDevice<ISensorBoard>();
            if (sensorBoard == null)
            {
                return new Dictionary<int, decimal?>();
            }
            return sensorBoard.GetTemperatures(GetMonitors().ToDictionary(x => int.Parse(x.Id), x => (decimal?)x.Offset));
        }

        /// <summary>
        /// The settings of the monitors 1 to 5; a monitor without Areas watches nothing.
        /// </summary>
        private List<temperatureMonitorType> GetMonitors()
        {
            return monitorSettings.Select((keys, i) => new temperatureMonitorType
            {
                Id = (i + 1).ToString(),
                Areas = configurationService.GetValue(keys[0]),
                Max = configurationService.GetValue(keys[1], 0m),
                Offset = configurationService.GetValue(keys[2], 0m),
                Shutdown = configurationService.GetValue(keys[3], 0)
            }).ToList();
        }

        /// <summary>
        /// The area names of a monitor's comma-separated Areas.
        /// </summary>
        private static List<string> GetAreas(temperatureMonitorType monitor)
        {
            return (monitor.Areas ?? string.Empty).Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
        }
        #endregion

        #region Lockout
        /// <summary>
        /// Starts the watcher, which reads and logs the temperatures every TemperatureLogInterval
        /// seconds; a second call, or a call after Stop, changes nothing.
        /// </summary>
        public void StartCheckLockout()
        {
            lock (watcherLock)
            {
                if (cts != null)
                {
                    return;
                }
                cts = new CancellationTokenSource();
                var token = cts.Token;
                Task.Factory.StartNew(() => CheckLockout(token), token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            }
        }

        /// <summary>
        /// Stops the watcher for good; the locks it set stay until the watcher of a new service sees
        /// the probe back down.
        /// </summary>
        public void Stop()
        {
            lock (watcherLock)
            {
                (cts ??= new CancellationTokenSource()).Cancel();
            }
        }

        private void CheckLockout(CancellationToken token)
        {
            var monitors = GetMonitors().Where(x => GetAreas(x).Any()).ToList();
            int interval = configurationService.GetValue(SettingNames.TEMPERATURELOGINTERVAL, DefaultLogInterval);
            if (interval <= 0)
            {
                interval = DefaultLogInterval;
            }
            logger.Info($"Temperature lockout started: {monitors.Count} monitors, a reading every {interval} seconds");

            // A lock set before this watcher started is kept in the products, so it is taken as
            // this watcher's own and released when the probe is back down.
            var locked = monitors.ToDictionary(x => x.Id, x => repository.IsTempProbeLocked(GetAreas(x)));
            var aboveSince = new Dictionary<string, DateTime>();
            while (!token.IsCancellationRequested)
            {
                try
                {
                    var temperatures = GetTemperatures();
                    logger.Info("Temperatures: " + string.Join(", ", temperatures.Select(x => $"{x.Key}={x.Value?.ToString() ?? "none"}")));
                    foreach (var monitor in monitors)
                    {
                        // A probe without a reading leaves its monitor as it is.
                        if (!temperatures.TryGetValue(int.Parse(monitor.Id), out decimal? temperature) || !temperature.HasValue)
                        {
                            continue;
                        }
                        if (temperature.Value > monitor.Max)
                        {
                            if (!aboveSince.ContainsKey(monitor.Id))
                            {
                                aboveSince[monitor.Id] = DateTime.Now;
                            }
                            if (DateTime.Now - aboveSince[monitor.Id] >= TimeSpan.FromMinutes(monitor.Shutdown))
                            {
                                // Locked again at every reading, so products added to the areas
                                // meanwhile are locked too.
                                repository.SetTempLockByAreas(GetAreas(monitor), true);
                                if (!locked[monitor.Id])
                                {
                                    locked[monitor.Id] = true;
                                    logger.Warn($"Temperature monitor {monitor.Id}: {temperature} above {monitor.Max} for {monitor.Shutdown} minutes, products of {monitor.Areas} locked");
                                }
                            }
                        }
                        else
                        {
                            aboveSince.Remove(monitor.Id);
                            if (locked[monitor.Id])
                            {
                                repository.SetTempLockByAreas(GetAreas(monitor), false);
                                locked[monitor.Id] = false;
                                logger.Info($"Temperature monitor {monitor.Id}: {temperature} back to {monitor.Max} or below, products of {monitor.Areas} unlocked");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Temperature lockout check failed");
                }
                token.WaitHandle.WaitOne(TimeSpan.FromSeconds(interval));
            }
            logger.Info("Temperature lockout stopped");
        }
        #endregion
    }
}
