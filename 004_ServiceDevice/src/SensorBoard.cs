/*
 * Chooses the sensor board implementation from configuration. The setting is read as raw text for
 * logging and as a typed value defaulting to None. None gives MockSensorBoard, and the VE1015234
 * type builds the real board. An unrecognized value, or any exception during construction, logs a
 * device alert and returns the mock, so the caller always gets a board.
 */
using NLog;
using Service.Configuration;
using Service.Configuration.Enums;
using System;
using System.IO.Ports;

namespace Service.Device
{
    public static class SensorBoard
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private const string serviceName = "SensorBoard";

        /// <summary>
        /// Factory method used to instantiate an ISensorBoard object
        /// </summary>
        /// <returns>Returns back either the instantiated object type of ISensorBoard or MockSensorBoard if the implementation doesn't exist
        /// or in the event of an exception</returns>
        public static ISensorBoard Factory(IConfigurationService configurationService, IDeviceService deviceService)
        {
            ISensorBoard sensorBoard;
            var configValue = configurationService.GetValue(SettingNames.DEVICES_SENSORBOARD);
            logger.Info($"SensorBoard loading config, selecting device {configValue}");
            try
            {
                var sensorBoardType = configurationService.GetValue<sensorBoardTypes>(SettingNames.DEVICES_SENSORBOARD, sensorBoardTypes.None);
                switch(sensorBoardType)
                {
                    case sensorBoardTypes.None:
                        sensorBoard = new MockSensorBoard();
                        break;
                    case sensorBoardTypes.VE1015234:
                        // The VE1015234 constructor throws when it finds neither a detected board
                        // nor a configured port, which ends in the catch below.
                        sensorBoard = new VE1015234(configurationService);
                        break;
                    default:
                        sensorBoard = new MockSensorBoard();
                        logger.Error(deviceService.CreateDeviceServiceAlert($"DeviceAlert", $"SensorBoard ConfigFailure - Failed to initialize {configValue}"));
                        break;
                }
            }
            catch (Exception e)
            {
                // The exception is logged with the alert, and the mock replaces the board.
                logger.Error(e, deviceService.CreateDeviceServiceAlert($"DeviceAlert", $"SensorBoard failed to initialize {configValue}"));
                sensorBoard = new MockSensorBoard();
            }
            return sensorBoard;
        }
    }
}
