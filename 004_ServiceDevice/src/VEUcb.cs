using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using Service.Device.Helpers;

namespace Service.Device
{
    public enum UCBEventTypes
    {
        EVENT_NULL,                       // To indicate unknown events
        EVENT_POWER_UP,                   // Power on the controller
        EVENT_DOOR_OPEN,                  // Vending Machine door is opened
        EVENT_DOOR_CLOSE,                 // Vending Machine dorr is closed
        EVENT_AUDIT_READOUT,              // Stored money and sales data transferred to peripheral      
        EVENT_COIN_IN_CASHBOX,            // Coin inserted which is recognized and loaded into cashbox
        EVENT_COIN_IN_TUBE,               // Coin serted which is recognized as payout and loaded into payout hopuer
        EVENT_COIN_OUT,                   // Coin manually dispensed from payout hopper
        EVENT_COIN_PAYOUT,                // Coin dispensed from payout hopper
        EVENT_COIN_REJECT,                // Coin inserted is not recognized
        EVENT_BILL_IN,                    // Bill inserted which is returned to customer
        EVENT_BILL_ESCROW,                // Bill inserted which is held in escrow
        EVENT_BILL_OUT,                   // Bill manually dispensed from cashbox
        EVENT_BILL_REJECT,                // Bill inserted is not recognized
        EVENT_CARD_IN,                    // Card inserted which is returned to the customer
        EVENT_CARD_REVALUE_LIMIT,         // Card inserted which has been over-charged during the revaluation
        EVENT_CARD_OUT,                   // Card manually ejected then removed from Cashless MDB/ID003 port 
        EVENT_SELECTION_START,            // Selection started
        EVENT_SELECTION_OK,               // Product successfully vend
        EVENT_SELECTION_FAILED,           // Product vend malfunction or unsuccessfull
        EVENT_ESCROW,                     // Escrow button pressed to initiate a refund
        EVENT_ASK_CHANGE,                 // Customer inqure for available change
        EVENT_TOKEN_IN_CASHBOX,           // Token inserted which is recognized and loaded into cashbox
        EVENT_TOKEN_IN_TUBE,              // Token serted which is recognized as payout and loaded into payout hopuer
        EVENT_TOKEN_IN,                   // Token inserted which is returned to customer
        EVENT_TOKEN_ESCROW,               // Token inserted which is held in escrow
        EVENT_FORCE_ESCROW,               // Manual refund request
        EVENT_STACKER_FULL,               // Indicates a full stacker
        EVENT_SELECTION_WIN,              // Selection successfully completed with payout
        EVENT_BILL_RECYCLE,               // Bill successfully loaded into payout box by recycler
        EVENT_BILL_MANUAL_FILL_RECYCLE,   // Bill manually loaded into payout box by recycler
        EVENT_BILL_MANUAL_DISPENSE,       // Bill manually dispense from payout box via recycler
        EVENT_BILL_TRANSFER_RECYCLE,      // Bill loaded from cashbox into payout box
        EVENT_HEALTH_TIMEOUT_ON,          // VMC HS/bill collect timeout turned on
        EVENT_HEALTH_TIMEOUT_OFF,         // VMC HS/bill collect timeout turned off
        EVENT_SELECTION_UNAVAIL,          // Selection not available
        EVENT_BILL_PAYOUT,		            // Bill dispensed from payout box via recycler
        EVENT_PROGRAMMING_OPTION_SAVING   // Indicates when device is saving a programming option
    };
    public enum CardReadErrorTypes
    {
        CHIP_FALLBACK_MSR = 0,
        MSR_USE_CHIP = 1,
        MSR_READ_FAILURE = 2,
        EMV_READ_FAILURE = 3,
        EMV_CID_AAC = 4,
        EMVCL_READ_FAILURE = 5,
        EMVCL_NORMAL_DECLINE = 6,
        EMVCL_TIMEOUT = 7,
        EMVCL_EXPIRED_CARD = 8
    };
    public enum CardType
    {
        CREDIT = 0x0001,
        STORED_VALUE = 0x0002
    }
    /// <summary>
    /// Order matters: Enum.TryParse maps a digit to the member at that position. For example, "0"
    /// is READY, "3" is SELECTION_OK and "9" lands on UNKNOWN.
    /// </summary>
    public enum UcbMachineStatus
    {
        READY,
        READY_EXACT_CHANGE,
        SELECTION_START_MOTOR_START_MOVING,
        SELECTION_OK,
        SELECTION_FAILED,
        SELECTION_LOCKED,
        SELECTION_NOT_AVAILABLE,
        SELECTION_ISUFFICIENT_FUNDS,
        PROGRAMMING_MODE,
        UNKNOWN
    }
    /// <summary>
    /// The values match the digits in the H status section, e.g. "2" parses as FAIL.
    /// </summary>
    public enum HealthStatus
    {
        OK = 0,
        DOOR_OPEN = 1,
        FAIL = 2,
        DISABLED = 3,
        UNKNOWN = 4
    }
    /// <summary>
    /// UNKNOWN is 1, so a "1" in the S section parses the same as an unparsable value.
    /// </summary>
    public enum MotionSensorStatus
    {
        ENABLED = 0,
        DISABLED = 2,
        UNKNOWN = 1
    }
    public enum CoffeeSize
    {
        [System.ComponentModel.Description("SMALL")]
        SMALL,
        [System.ComponentModel.Description("MEDIUM")]
        MEDIUM,
        [System.ComponentModel.Description("LARGE")]
        LARGE
    }

    public enum FallBackStatus
    {
        NONE,
        CHIP_FAILED_PREV_SUCCESS,
        CHIP_FAILED_PREV_FAILED
    }

    /// <summary>
    /// Universal control board on a serial port. Commands run through a SerialCommandRunner that is
    /// created on Start.
    /// </summary>
    public class VEUcb : DeviceAbstract, IUcb
    {
        private static NLog.Logger ucbLogger = LogManager.GetLogger("ucbLog");
        private  SerialPort sp;
        private string serialPort;
        private const string deviceName = "VE Universal Control Board";

        public const int DefaultBaudRate = 9600;
        public const int DefaultDataBits = 8;
        public const Parity DefaultParity = Parity.None;
        public const StopBits DefaultStopBits = StopBits.One;

        public iSerialCommand CurrentCommand;

        public const byte STX = 0x02;
        public const byte ETX = 0x03;
        public const byte CR = 0x0D;
        public const byte LF = 0x0A;

        private byte[] buffer;
        private byte[] temp;

        private bool commandComplete;
        private AutoResetEvent commandTimeout;
        private CancellationTokenSource cts;
        private Task commandRunner;

        SerialCommandRunner serialCommandRunner;

        public event EventHandler<bool> CommandComplete;
        private string comPort;
        public VEUcb(string serialPort)
        {
            cts = new CancellationTokenSource();
            commandTimeout = new AutoResetEvent(false);

            // Accepts a port name listed by the OS, compared after upper-casing the input, or an
            // existing file path. Anything else throws, so an unknown port fails at construction
            // rather than at Start.
            if (SerialPort.GetPortNames().Contains(serialPort.ToUpper()) || System.IO.File.Exists(serialPort))
            {
                comPort = serialPort;
                this.serialPort = serialPort;
                ucbLogger.Info("VE Universal Control Board detected on port: " + serialPort + ", awaiting Start");
                sp = new SerialPort(serialPort, DefaultBaudRate, DefaultParity, DefaultDataBits, DefaultStopBits);
            }
            else
            {
                throw new Exception("UCB - Port not recognized as valid system COM port");
            }
        }

        public override void Start()
        {
            // Start does nothing while the port is already open.
            if (!sp.IsOpen)
            {
                try
                {
                    // If Open throws, the error is only logged, the port stays closed and the
                    // runner is never started.
                    serialCommandRunner = new SerialCommandRunner(sp);
                    sp.Open();
                    serialCommandRunner.Start();
                }
                catch (UnauthorizedAccessException unauthEx)
                {
                    ucbLogger.Error(unauthEx, "An error has occurred attempting to open the VE Universal Control Board on port: " + serialPort);
                }
                catch (Exception ex)
                {
                    ucbLogger.Error(ex, "An unhandled exception has occurred while attemting to Start the VE Universal Control Board");
                }
            }
        }
        
        public override void Stop()
        {
            // Stop does nothing unless the port is open.
            if (sp.IsOpen)
            {
                try
                {
                    cts.Cancel();
                    // The runner stops before the port closes, so its data handler is detached
                    // first and the queue is cleared.
                    serialCommandRunner.Stop();
                    sp.Close();
                    ucbLogger.Info("The VE Universal Control Board was successfully stopped");
                }
                catch (UnauthorizedAccessException unauthEx)
                {
                    ucbLogger.Error(unauthEx, "An error has occurred attempting to close the VE Universal Control Board on port: " + serialPort);
                }
                catch (Exception ex)
                {
                    ucbLogger.Error(ex, "An unhandled exception has occurred while attempting to Stop the VE Universal Control Board");
                }
            }
        }

        public override bool Status()
        {
            if(String.IsNullOrEmpty(comPort))
            {
               return false;
            }
            else
            {
                return (sp != null && sp.IsOpen);
            }
        }


        /// <summary>
        /// SetResponse and Complete reach the last submitted command, which is not necessarily the
        /// one running. Start must have run first, because the runner is created there.
        /// </summary>
        public void SubmitCommand(iSerialCommand command)
        {
            CurrentCommand = command;
            serialCommandRunner.SubmitCommand(command);
        }

        public void AddRunnerCommand(string name, RunnerCommand command)
        {
            serialCommandRunner.AddRunnerCommand(name, command);
        }

        public void setCommandDelay(int commandDelayMs)
        {
            serialCommandRunner.setCommandDelay(commandDelayMs);
        }

        /// <summary>
        /// Enum.TryParse accepts case-sensitive member names and numeric strings, e.g. "1" gives
        /// READY_EXACT_CHANGE. Null or unmatched text gives UNKNOWN.
        /// </summary>
        public static UcbMachineStatus ParseMachineStatus(string statusWord)
        {
            UcbMachineStatus result;

            if (!Enum.TryParse<UcbMachineStatus>(statusWord, out result))
            {
                result = UcbMachineStatus.UNKNOWN;
            }

            return result;
        }

        /// <summary>
        /// A digit maps to the numeric value, e.g. "3" gives DISABLED. Null or unmatched text gives
        /// UNKNOWN.
        /// </summary>
        public static HealthStatus ParseHealthStatus(string statusWord)
        {
            HealthStatus result;

            if (!Enum.TryParse<HealthStatus>(statusWord, out result))
            {
                result = HealthStatus.UNKNOWN;
            }

            return result;
        }

        /// <summary>
        /// A digit maps to the numeric value, e.g. "2" gives DISABLED. Null or unmatched text gives
        /// UNKNOWN.
        /// </summary>
        public static MotionSensorStatus ParseMotionSensorStatus(string statusWord)
        {
            MotionSensorStatus result;

            if (!Enum.TryParse<MotionSensorStatus>(statusWord, out result))
            {
                result = MotionSensorStatus.UNKNOWN;
            }

            return result;
        }

        /// <summary>
        /// These mirror iSerialCommand members, and SetResponse and Complete forward to
        /// CurrentCommand, which is null until SubmitCommand runs.
        /// </summary>
        public byte[] GetAcknowledgement()
        {
            return null;
        }

        public void SetResponse(byte[] response)
        {
            CurrentCommand.SetResponse(response);
        }

        public int GetTimeout()
        {
            return 0;
        }

        public void Complete(bool success)
        {
            CurrentCommand.Complete(success);
        }
    }


}
