/*
 * Talks to a serial sensor board that reports a door state and five temperatures. The constructor
 * picks a port from a plug-and-play lookup or, failing that, from configuration, and prepares a
 * poll task without starting it. Start opens the port and runs the poll loop, which writes a
 * one-byte request every 750 ms. Replies arrive through the DataReceived handler, which appends
 * them to a 100-byte buffer, pulls out 13-byte frames and decodes them into CurrentDoorState and
 * the temperatures dictionary.
 */
using NLog;
using Service.Configuration;
using Service.Configuration.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Service.Device
{
    public class VE1015234 : DeviceAbstract, ISensorBoard
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private bool currentDoorState;
        /// <summary>
        /// Latest decoded reading for each of sensors 1 to 5. A reading is null until a frame
        /// arrives, or when the sensor reports 0xFFFF. It is written by the DataReceived handler
        /// and read by GetTemperatures.
        /// </summary>
        private Dictionary<int, decimal?> temperatures;
        private SerialPort sp;
        private const int pollingInterval = 750;
        /// <summary>
        /// Holds unprocessed serial data. currentIndex counts the valid bytes from index 0, so new
        /// data goes at buffer[currentIndex].
        /// </summary>
        private byte[] buffer;
        private int currentIndex;
        private string serialPort;
        private const string deviceName = "VE Sensor Board";
        private const int DefaultBaudRate = 9600;
        private const int DefaultDataBits = 8;
        private const Parity DefaultParity = Parity.None;
        private const StopBits DefaultStopBits = StopBits.One;
        private CancellationTokenSource cts;
        private Task poller;

        #region notifychange
        public event PropertyChangedEventHandler PropertyChanged;
        public bool CurrentDoorState
        {
            get => currentDoorState;
            set
            {
                // PropertyChanged fires only on a real change, so repeated frames with the same
                // door state raise nothing.
                if (currentDoorState != value)
                {
                    currentDoorState = value;
                    OnPropertyChanged(nameof(CurrentDoorState));
                }
            }
        }
        #endregion

        public VE1015234(IConfigurationService configurationService)
        {
            temperatures = new Dictionary<int, decimal?>(){
                { 1, null },
                { 2, null},
                { 3, null},
                { 4, null},
                { 5, null},
            };

            buffer = new byte[100];
            var defaultSensorBoardPort = configurationService.GetValue(SettingNames.DEVICES_SENSORBOARDPORT);

            // Matches devices by the exact DeviceID string. Each result is a property map that may
            // carry a Port entry.
            var boards = DeviceService.FindPnPDevice("DeviceID", @"FTDIBUS\VID_0403+PID_6001+VESB1A\0000");
            cts = new CancellationTokenSource();

            if (boards.Any())
            {
                if (boards.Count > 1)
                    logger.Warn("Multiple VE Sensor Boards detected, Selecting the first available device from the list");
                // The first match with a non-empty Port is used. If matches exist but none has a
                // port, construction throws rather than falling back to the configured port.
                var result = boards.Where(x => x.ContainsKey("Port") && !string.IsNullOrEmpty(x["Port"].ToString())).FirstOrDefault() ;
                object port;
                if (result != null && result.TryGetValue("Port", out port))
                {
                    serialPort = port.ToString();
                    logger.Info($"{deviceName} detected on port: {serialPort}, awaiting Start");
                    sp = new SerialPort(serialPort, DefaultBaudRate, DefaultParity, DefaultDataBits, DefaultStopBits);
                    // Created but not started. A Task can be started only once, which is why Start
                    // rebuilds it after a previous run.
                    poller = new Task((x) => { SensorBoardPoller(); }, cts.Token, TaskCreationOptions.LongRunning);
                }
                else
                {
                    throw new Exception(
                        $"VE Sensor Board detected, unable to determine COM port, please reconnect the device");
                }
            }
            else if (!string.IsNullOrEmpty(defaultSensorBoardPort))
            {
                serialPort = defaultSensorBoardPort;
                logger.Info($"{deviceName} detected on port: {serialPort}, awaiting Start");
                sp = new SerialPort(serialPort, DefaultBaudRate, DefaultParity, DefaultDataBits, DefaultStopBits);
                poller = new Task((x) => { SensorBoardPoller(); }, cts.Token, TaskCreationOptions.LongRunning);
            }
            else
                throw new Exception($"No available VE Sensor Boards detected, please connect scanner");          
        }

        #region NotifyChanged Infrastructure
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// Builds a new dictionary from the current readings. It adds the caller's offset for a
        /// sensor when both the reading and an offset for that key exist. Null readings stay null,
        /// and a null offsets map adds nothing. Example: a reading of 20.0 with an offset of -1.5
        /// gives 18.5.
        /// </summary>
        public Dictionary<int, decimal?> GetTemperatures(Dictionary<int, decimal?> offsets)
        {
            Dictionary<int, decimal?> returnTemperatures = new Dictionary<int, decimal?>(); 

            if (temperatures != null)
            {
                foreach (var temperature in temperatures)
                {
                    var actualTemperature = temperature.Value;
                    if (actualTemperature.HasValue && offsets != null && offsets.ContainsKey(temperature.Key))
                        actualTemperature = actualTemperature + offsets[temperature.Key];

                    returnTemperatures.Add(temperature.Key, actualTemperature);
                }
            }
            return returnTemperatures;

        }
        /// <summary>
        /// Writes the poll byte every pollingInterval milliseconds until cancelled. A failed write
        /// logs an error and ends the loop, and only a later Start builds a new task.
        /// </summary>
        private void SensorBoardPoller()
        {
            byte[] poll = { 0x41 };
            while(!cts.IsCancellationRequested)
            {
                try
                {
                    sp.Write(poll, 0, poll.Length);
                    cts.Token.WaitHandle.WaitOne(pollingInterval);
                }
                catch (Exception e)
                {
                    logger.Error(e, $"{deviceName} - Error when attempting to poll SensorBoard - exiting poller");
                    break;
                }
            }
        }
        public override void Start()
        {
            sp.DataReceived += SerialPort_DataReceived; ;

            if (!sp.IsOpen)
            {
                try
                {
                    sp.Open();
                    // A task that has already run cannot be restarted, so Start waits for the old
                    // loop to end and then makes a new cancellation source and task. On the first
                    // Start the task is still in the Created state and is started directly.
                    if (poller.Status != TaskStatus.Created)
                    {
                        if (!poller.IsCompleted)
                            poller.Wait();
                        cts = new CancellationTokenSource();
                        poller = new Task((x) => { SensorBoardPoller(); }, cts.Token, TaskCreationOptions.LongRunning);
                    }
                    poller.Start();
                }
                catch (UnauthorizedAccessException e)
                {
                    logger.Error(e, $"An error has occurred attempting to open the {deviceName} on port: {serialPort}");
                }
                catch (Exception e)
                {
                    logger.Error(e, $"An unhandled exception has occurred while attemting to Start the {deviceName}");
                }
            }
        }

        public override void Stop()
        {
            sp.DataReceived -= SerialPort_DataReceived;

            if (sp.IsOpen)
            {
                try
                {
                    // Cancellation happens only while the port is open, and it ends the poll loop
                    // at its next wait.
                    cts.Cancel();
                    sp.Close();
                    logger.Info($"The {deviceName} was successfully stopped");
                }
                catch (UnauthorizedAccessException e)
                {
                    logger.Error(e, $"An error has occurred attempting to close the {deviceName} on port: {serialPort}");
                }
                catch (Exception e)
                {
                    logger.Error(e, $"An unhandled exception has occurred while attempting to Stop the {deviceName}");
                }
            }
        }

        public override bool Status()
        {
            // Reports false when no port was chosen, and otherwise whether the port is open.
            if (string.IsNullOrEmpty(serialPort))
                return false;
            else
                return (sp != null && sp.IsOpen);
        }
        /// <summary>
        /// SerialPort raises this event on a secondary thread. It reads one 13-byte chunk once a whole
        /// frame of 13 bytes is waiting. Any remaining bytes are left for the next event.
        /// </summary>
        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                if (sp.BytesToRead >= 13)
                {
                    byte[] received = new byte[13];
                    sp.Read(received, 0, 13);
                    WriteToBuffer(received);
                    byte[] message;
                    // At most one frame is taken per event, even if the buffer holds more. The
                    // rest waits for later events.
                    if (TryGetMessageFromBuffer(out message))
                    {
                        UpdateSensorBoardState(message);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, $"An unhandled exception has occurred with the {deviceName} while receiving data from sensorboard");
            }
        }

        /// <summary>
        /// Appends data at currentIndex, first discarding the oldest bytes when the result would
        /// pass the 100-byte capacity. Example: with currentIndex 95 and 13 new bytes the total
        /// would be 108, so 8 bytes are shifted out, currentIndex becomes 87 and the new bytes fill
        /// positions 87 to 99.
        /// </summary>
        private void WriteToBuffer(byte[] data)
        {            
            int arrayLength = data.Length;
            int totalBytesAfterAdd = currentIndex + data.Length; 
            int bufferLength = buffer.Length;

            if (totalBytesAfterAdd > bufferLength)
            {
                int overFlow = totalBytesAfterAdd - bufferLength;
                ShiftBytesInBuffer(overFlow);
            }

            for (int x = 0; x < arrayLength; x++)
            {
                buffer[currentIndex] = data[x];
                currentIndex++;
            }         
        }

        /// <summary>
        /// Drops offset bytes from the front by moving the rest down and lowering currentIndex by
        /// offset. An offset below 0, or at least the buffer length, changes nothing. Bytes are
        /// moved only when more than 13 are held; otherwise only currentIndex drops. Example:
        /// currentIndex 26 with offset 13 copies bytes 13 to 25 down to positions 0 to 12 and
        /// leaves currentIndex at 13.
        /// </summary>
        private void ShiftBytesInBuffer(int offset)
        {
            int bufferLength = buffer.Length;
            //sanity checks
            if (offset >= 0 && offset < bufferLength)
            {
                //only shift if data exists
                if (currentIndex > 13)
                {
                    for (int x = 0; x < currentIndex - offset; x++)
                    {
                        buffer[x] = buffer[offset + x];
                    }
                }
                //decrement currentIndex for data
                currentIndex = currentIndex - offset; 
            }
        }

        /// <summary>
        /// Looks for a 13-byte frame that starts with 0x02 and ends with 0x03, trying every start
        /// from 0 to currentIndex minus 13. The first match is copied out, and everything up to its
        /// end, including any bytes before it, is discarded. Example: with currentIndex 20 and a
        /// frame at position 3, bytes 0 to 15 go and currentIndex becomes 4.
        /// </summary>
        private bool TryGetMessageFromBuffer(out byte[] message)
        {
            // message is always allocated, so a false return still hands back a zeroed 13-byte
            // array.
            message = new byte[13];
            if (currentIndex >= 13)
            {
                int bufferLength = buffer.Length;
                int rounds = currentIndex - 12;

                for (int x = 0; x < rounds; x++)
                {
                    if (buffer[x] == 0x02 && buffer[x + 12] == 0x03)
                    {
                        //copy data
                        for (int y = 0; y < 13; y++)
                        {
                            message[y] = buffer[x + y];
                        }
                        ShiftBytesInBuffer(x + 13);
                        return true;
                    }
                }
            }

            return false;
        }

        private bool IsBitSet(byte b, int pos)
        {
            return (b & (1 << pos)) != 0;
        }

        private void UpdateSensorBoardState(byte[] buffer)
        {
            // Bit 0 of byte 11 being clear gives CurrentDoorState true. Bytes 1 to 10 hold five
            // 2-byte readings for sensors 1 to 5, in order.
            CurrentDoorState = !IsBitSet(buffer[11],0);
            SetTemperatureState(1, new byte[] { buffer[1], buffer[2] });
            SetTemperatureState(2, new byte[] { buffer[3], buffer[4] });
            SetTemperatureState(3, new byte[] { buffer[5], buffer[6] });
            SetTemperatureState(4, new byte[] { buffer[7], buffer[8] });
            SetTemperatureState(5, new byte[] { buffer[9], buffer[10] });
        }

        /// <summary>
        /// Combines the two bytes, high byte first, into an unsigned 16-bit value. 0xFFFF stores
        /// null; any other value is divided by 10 and then lowered by 10. Example: 0x01, 0x2C gives
        /// 300, stored as 20.0, and 0x00, 0x00 gives -10.0. Sensor ids not in the dictionary are
        /// ignored.
        /// </summary>
        private void SetTemperatureState(int temperatureSensorId, byte[] bytes)
        {
            try
            {
                if (temperatures.ContainsKey(temperatureSensorId))
                {          
                    UInt16 tempVal = (UInt16)(bytes[0] << 8 | bytes[1]);
                    if (tempVal != UInt16.MaxValue)
                        temperatures[temperatureSensorId] = ((decimal)tempVal / 10) - 10;
                    else
                        temperatures[temperatureSensorId] = null;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has ocurred");
            }
        }            
    }
}
