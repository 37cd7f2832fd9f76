// Stand-in serial devices, for tests and trials: the console program that runs one of them on
// the device end of a socat pty pair and changes its state from standard input.
using System;
using System.Globalization;
using System.Linq;

namespace Stubs.Devices
{
    /// <summary>
    /// dotnet run --project stubs/Devices -- &lt;ucb|scale|sensorboard|upt1000&gt; &lt;device path&gt;
    /// </summary>
    public static class Program
    {
        private const string Usage = "usage: Devices <ucb|scale|sensorboard|upt1000> <device path>";

        private const string UcbHelp =
            "door open|closed, credit <cents>, cashless <cents>, sel <sel> <price cents> <stock>, unsel <sel>,\n" +
            "status|health|motion|cashlessstatus <digit>, pending <sel|none>, temp <text|none>, vendms <ms>,\n" +
            "fail on|off, event <text>, disabled <text>, discount <text>, rev <id> <firmware>, slaves <flags>";
        private const string ScaleHelp = "weight <decimal>";
        private const string SensorBoardHelp = "temp <probe 1-5> <decimal|none>, door open|closed";
        private const string Upt1000Help =
            "swipe <card number>, decline <card number>, approve <card number>, aci on|off, limits <max vends> <max amount cents>,\n" +
            "heartbeat <ms>, salewait <ms>, svprefix <prefix,prefix,...>, serial <serial number>, version <text>";
        private const string CommonHelp = "state, quiet on|off, help, quit";

        private static volatile bool quiet;

        /// <summary>
        /// Starts the device, then reads state commands from standard input until EOF, quit or
        /// Ctrl+C.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            SerialDevice device;
            Func<string[], bool> command;
            Func<string> state;
            string help;
            switch (args[0].ToLowerInvariant())
            {
                case "ucb":
                    var ucb = new UcbDevice(args[1]);
                    device = ucb;
                    command = words => UcbCommand(ucb, words);
                    state = () => UcbState(ucb);
                    help = UcbHelp;
                    break;
                case "scale":
                    var scale = new ScaleDevice(args[1]);
                    device = scale;
                    command = words => ScaleCommand(scale, words);
                    state = () => $"weight {scale.Weight.ToString(CultureInfo.InvariantCulture)}";
                    help = ScaleHelp;
                    break;
                case "sensorboard":
                    var board = new SensorBoardDevice(args[1]);
                    device = board;
                    command = words => SensorBoardCommand(board, words);
                    state = () => SensorBoardState(board);
                    help = SensorBoardHelp;
                    break;
                case "upt1000":
                    var terminal = new Upt1000Device(args[1]);
                    device = terminal;
                    command = words => Upt1000Command(terminal, words);
                    state = () => Upt1000State(terminal);
                    help = Upt1000Help;
                    break;
                default:
                    Console.Error.WriteLine(Usage);
                    return 2;
            }

            device.RequestAnswered += (sender, line) =>
            {
                if (!quiet)
                {
                    Console.WriteLine(line);
                }
            };
            device.Error += (sender, message) => Console.Error.WriteLine(message);

            if (!System.IO.File.Exists(args[1]))
            {
                Console.Error.WriteLine($"{args[1]} does not exist: start the socat pty pair first");
                return 1;
            }

            try
            {
                device.Start();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"Cannot open {args[1]}: {ex.Message}");
                return 1;
            }

            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                device.Stop();
                Environment.Exit(0);
            };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => device.Stop();

            Console.WriteLine($"{args[0]} stand-in answering on {args[1]}; commands: {help}; {CommonHelp}");
            string input;
            while ((input = Console.ReadLine()) != null)
            {
                var words = input.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                if (words.Length == 0)
                {
                    continue;
                }

                try
                {
                    switch (words[0].ToLowerInvariant())
                    {
                        case "quit":
                        case "exit":
                            device.Stop();
                            return 0;
                        case "help":
                            Console.WriteLine($"{help}; {CommonHelp}");
                            break;
                        case "state":
                            Console.WriteLine(state());
                            break;
                        case "quiet":
                            quiet = OnOff(words);
                            break;
                        default:
                            if (!command(words))
                            {
                                Console.WriteLine($"Unknown command; {help}; {CommonHelp}");
                            }
                            else
                            {
                                Console.WriteLine(state());
                            }
                            break;
                    }
                }
                catch (IndexOutOfRangeException)
                {
                    Console.WriteLine($"{input}: a value is missing; {help}");
                }
                catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentException)
                {
                    Console.WriteLine($"{input}: {ex.Message}");
                }
            }

            device.Stop();
            return 0;
        }

        #region ucb

        private static bool UcbCommand(UcbDevice ucb, string[] words)
        {
            switch (words[0].ToLowerInvariant())
            {
                case "door": ucb.DoorOpen = Door(words); return true;
                case "credit": ucb.Credit = int.Parse(words[1], CultureInfo.InvariantCulture); return true;
                case "cashless": ucb.CashlessCredit = int.Parse(words[1], CultureInfo.InvariantCulture); return true;
                case "sel":
                    ucb.SetSelection(words[1], int.Parse(words[2], CultureInfo.InvariantCulture), int.Parse(words[3], CultureInfo.InvariantCulture));
                    return true;
                case "unsel": ucb.RemoveSelection(words[1]); return true;
                case "status": ucb.MachineStatus = int.Parse(words[1], CultureInfo.InvariantCulture); return true;
                case "health": ucb.HealthStatus = int.Parse(words[1], CultureInfo.InvariantCulture); return true;
                case "motion": ucb.MotionStatus = int.Parse(words[1], CultureInfo.InvariantCulture); return true;
                case "cashlessstatus": ucb.CashlessStatus = int.Parse(words[1], CultureInfo.InvariantCulture); return true;
                case "pending": ucb.CashlessPendingSelection = NoneOr(words[1]); return true;
                case "temp": ucb.Temperature = NoneOr(words[1]); return true;
                case "vendms": ucb.VendMs = int.Parse(words[1], CultureInfo.InvariantCulture); return true;
                case "fail": ucb.FailVends = OnOff(words); return true;
                case "event": ucb.AddEvent(string.Join(" ", words.Skip(1))); return true;
                case "disabled": ucb.Disabled = words[1]; return true;
                case "discount": ucb.Discount = words[1]; return true;
                case "rev": ucb.MachineId = words[1]; ucb.Firmware = words[2]; return true;
                case "slaves": ucb.Slaves = words[1]; return true;
                default: return false;
            }
        }

        private static string UcbState(UcbDevice ucb)
        {
            var sels = string.Join(" ", ucb.GetSelections().Select(x => $"{x}:{ucb.GetPrice(x)}c x{ucb.GetStock(x)}"));
            return $"door {(ucb.DoorOpen ? "open" : "closed")}, credit {ucb.Credit}, cashless {ucb.CashlessCredit}, " +
                $"status {ucb.MachineStatus}, health {ucb.HealthStatus}, motion {ucb.MotionStatus}, " +
                $"cashlessstatus {ucb.CashlessStatus}, pending {ucb.CashlessPendingSelection ?? "none"}, temp {ucb.Temperature ?? "none"}, " +
                $"vendms {ucb.VendMs}, fail {(ucb.FailVends ? "on" : "off")}, rev {ucb.MachineId}-{ucb.Firmware}, slaves {ucb.Slaves}, " +
                $"sels [{sels}]";
        }

        #endregion

        #region scale and sensor board

        private static bool ScaleCommand(ScaleDevice scale, string[] words)
        {
            if (words[0].ToLowerInvariant() != "weight")
            {
                return false;
            }

            scale.Weight = decimal.Parse(words[1], NumberStyles.Number, CultureInfo.InvariantCulture);
            return true;
        }

        private static bool SensorBoardCommand(SensorBoardDevice board, string[] words)
        {
            switch (words[0].ToLowerInvariant())
            {
                case "temp":
                    var probe = int.Parse(words[1], CultureInfo.InvariantCulture);
                    var value = NoneOr(words[2]);
                    board.SetTemperature(probe, value == null ? (decimal?)null : decimal.Parse(value, NumberStyles.Number, CultureInfo.InvariantCulture));
                    return true;
                case "door":
                    board.DoorOpen = Door(words);
                    return true;
                default:
                    return false;
            }
        }

        private static string SensorBoardState(SensorBoardDevice board)
        {
            var probes = Enumerable.Range(1, SensorBoardDevice.Probes)
                .Select(x => $"{x}:{board.GetTemperature(x)?.ToString(CultureInfo.InvariantCulture) ?? "none"}");
            return $"temps {string.Join(" ", probes)}, door {(board.DoorOpen ? "open" : "closed")}";
        }

        #endregion

        #region upt1000

        private static bool Upt1000Command(Upt1000Device terminal, string[] words)
        {
            switch (words[0].ToLowerInvariant())
            {
                case "swipe": terminal.Swipe(words[1]); return true;
                case "decline": terminal.Decline(words[1], true); return true;
                case "approve": terminal.Decline(words[1], false); return true;
                case "aci": terminal.AciConnected = OnOff(words); return true;
                case "limits":
                    terminal.MaxVends = int.Parse(words[1], CultureInfo.InvariantCulture);
                    terminal.MaxAmount = int.Parse(words[2], CultureInfo.InvariantCulture);
                    return true;
                case "heartbeat": terminal.HeartbeatMs = int.Parse(words[1], CultureInfo.InvariantCulture); return true;
                case "salewait": terminal.SaleWaitMs = int.Parse(words[1], CultureInfo.InvariantCulture); return true;
                case "svprefix": terminal.StoredValuePrefixes = words[1].Split(','); return true;
                case "serial": terminal.SerialNumber = words[1]; return true;
                case "version": terminal.Version = words[1]; return true;
                default: return false;
            }
        }

        private static string Upt1000State(Upt1000Device terminal)
        {
            return $"serial {terminal.SerialNumber}, version {terminal.Version}, aci {(terminal.AciConnected ? "on" : "off")}, " +
                $"limits {terminal.MaxVends} {terminal.MaxAmount}, heartbeat {terminal.HeartbeatMs}, salewait {terminal.SaleWaitMs}, " +
                $"svprefix {string.Join(",", terminal.StoredValuePrefixes)}, declined [{string.Join(" ", terminal.GetDeclined())}], " +
                $"card {terminal.Card ?? "none"}, last sale {terminal.LastSale}, last scan {terminal.LastScan}, reboots {terminal.Reboots}";
        }

        #endregion

        #region words

        private static bool Door(string[] words)
        {
            switch (words[1].ToLowerInvariant())
            {
                case "open": return true;
                case "closed": return false;
                default: throw new FormatException("door open|closed");
            }
        }

        private static bool OnOff(string[] words)
        {
            switch (words[1].ToLowerInvariant())
            {
                case "on": return true;
                case "off": return false;
                default: throw new FormatException($"{words[0]} on|off");
            }
        }

        private static string NoneOr(string word)
        {
            return word.ToLowerInvariant() == "none" ? null : word;
        }

        #endregion
    }
}
