// Stand-in for the UCB vending controller (Service.Device.VEUcb and its command classes), for
// tests and trials.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Stubs.Devices
{
    /// <summary>
    /// Answers the controller commands that VEUcb's command classes send (STX, text, CR LF) from
    /// its own state. Each reply is STX, an echo of the request cut or space-padded to exactly the
    /// number of bytes the class's parser skips, the payload, and CR LF; Escrow, LED and
    /// MAXCREDIT get bare STX CR LF ("OK"); DEX and read get STX, the text and ETX, since those
    /// parsers drop only the first and last byte. Money is in cents.
    /// </summary>
    public class UcbDevice : SerialDevice
    {
        private const byte STX = 0x02;
        private const byte ETX = 0x03;
        private const byte CR = 0x0D;
        private const byte LF = 0x0A;

        /// <summary>Status digits, as UcbMachineStatus numbers them.</summary>
        public const int Ready = 0, MotorMoving = 2, SelectionOk = 3, SelectionFailed = 4,
            SelectionLocked = 5, SelectionNotAvailable = 6, InsufficientFunds = 7;

        private readonly object sync = new object();
        private readonly Dictionary<string, Selection> selections = new Dictionary<string, Selection>();
        private readonly Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> events = new List<string>();
        private readonly List<byte> frame = new List<byte>();
        private bool inFrame;

        private bool doorOpen;
        private int machineStatus;
        private int healthStatus;
        private int motionStatus;
        private int cashlessStatus;
        private string cashlessPendingSelection;
        private string temperature = "38";
        private int credit;
        private int cashlessCredit;
        private int vendMs = 1000;
        private bool failVends;
        private string disabled = "0";
        private string discount = "0";
        private string machineId = "UCB0001";
        private string firmware = "1.0";
        private string slaves = "000";
        private string led = string.Empty;
        private string maxCredit = string.Empty;
        private string lastKey = string.Empty;

        private class Selection
        {
            public int Price;
            public int Stock;
            public int Vends;
            public int Sales;
        }

        /// <summary>
        /// Creates the controller on the device end of a pty pair, e.g. /tmp/kiosk-ucb-device:
        /// door closed, all status digits 0, no credit, no selections.
        /// </summary>
        public UcbDevice(string path) : base(path, 8)
        {
        }

        #region State

        /// <summary>Door digit of status and sell replies (1 = open). A sell is locked (5) while it is open.</summary>
        public bool DoorOpen { get { lock (sync) { return doorOpen; } } set { lock (sync) { doorOpen = value; } } }

        /// <summary>Machine status digit of status?, price? and the sell's third field (0 = ready).</summary>
        public int MachineStatus { get { lock (sync) { return machineStatus; } } set { lock (sync) { machineStatus = Digit(value); } } }

        /// <summary>Health digit, the H field of status? (0 ok, 1 door open, 2 fail, 3 disabled).</summary>
        public int HealthStatus { get { lock (sync) { return healthStatus; } } set { lock (sync) { healthStatus = Digit(value); } } }

        /// <summary>Motion sensor digit, the S field of status?.</summary>
        public int MotionStatus { get { lock (sync) { return motionStatus; } } set { lock (sync) { motionStatus = Digit(value); } } }

        /// <summary>Cashless status digit, the R field of status? when no selection is pending.</summary>
        public int CashlessStatus { get { lock (sync) { return cashlessStatus; } } set { lock (sync) { cashlessStatus = Digit(value); } } }

        /// <summary>A pending cashless selection, sent as the R field instead of the digit; null for none.</summary>
        public string CashlessPendingSelection { get { lock (sync) { return cashlessPendingSelection; } } set { lock (sync) { cashlessPendingSelection = value; } } }

        /// <summary>Text of the F (temperature) field of status?; null or empty leaves the field out.</summary>
        public string Temperature { get { lock (sync) { return temperature; } } set { lock (sync) { temperature = value; } } }

        /// <summary>Cash credit in cents. A sell charges it first; escrow pays it back (sets it to 0).</summary>
        public int Credit { get { lock (sync) { return credit; } } set { lock (sync) { credit = value; } } }

        /// <summary>Cashless credit in cents, charged after the cash credit.</summary>
        public int CashlessCredit { get { lock (sync) { return cashlessCredit; } } set { lock (sync) { cashlessCredit = value; } } }

        /// <summary>Milliseconds between the motor-moving reply and the final one of a sell (1000).</summary>
        public int VendMs { get { lock (sync) { return vendMs; } } set { lock (sync) { vendMs = value; } } }

        /// <summary>When true, a sell that starts ends in 4 (failed), with nothing charged or taken from stock.</summary>
        public bool FailVends { get { lock (sync) { return failVends; } } set { lock (sync) { failVends = value; } } }

        /// <summary>Payload of disabled? ("0").</summary>
        public string Disabled { get { lock (sync) { return disabled; } } set { lock (sync) { disabled = value ?? string.Empty; } } }

        /// <summary>Payload of discount? ("0").</summary>
        public string Discount { get { lock (sync) { return discount; } } set { lock (sync) { discount = value ?? string.Empty; } } }

        /// <summary>Machine id of REV? ("UCB0001"); a '-' in it comes back to the kiosk as a space.</summary>
        public string MachineId { get { lock (sync) { return machineId; } } set { lock (sync) { machineId = value ?? string.Empty; } } }

        /// <summary>Firmware of REV? ("1.0"), sent after the last '-'.</summary>
        public string Firmware { get { lock (sync) { return firmware; } } set { lock (sync) { firmware = value ?? string.Empty; } } }

        /// <summary>Flags of slaves?, one '0'/'1' per attached machine ("000").</summary>
        public string Slaves { get { lock (sync) { return slaves; } } set { lock (sync) { slaves = value ?? string.Empty; } } }

        /// <summary>The code of the last LED; command.</summary>
        public string Led { get { lock (sync) { return led; } } }

        /// <summary>The values of the last MAXCREDIT; command, as "a;b".</summary>
        public string MaxCredit { get { lock (sync) { return maxCredit; } } }

        /// <summary>The code of the last key; command.</summary>
        public string LastKey { get { lock (sync) { return lastKey; } } }

        /// <summary>
        /// Adds or replaces a selection with its price in cents and its stock.
        /// </summary>
        public void SetSelection(string sel, int priceCents, int stock)
        {
            lock (sync)
            {
                if (!selections.TryGetValue(sel, out var selection))
                {
                    selection = new Selection();
                    selections.Add(sel, selection);
                }
                selection.Price = priceCents;
                selection.Stock = stock;
            }
        }

        /// <summary>
        /// Removes a selection; a sell of it then answers 6 (not available).
        /// </summary>
        public void RemoveSelection(string sel)
        {
            lock (sync)
            {
                selections.Remove(sel);
            }
        }

        /// <summary>The selection codes; sels? answers them joined by ';'.</summary>
        public IList<string> GetSelections()
        {
            lock (sync)
            {
                return selections.Keys.ToList();
            }
        }

        /// <summary>The price of a selection in cents, or -1 for an unknown one.</summary>
        public int GetPrice(string sel)
        {
            lock (sync)
            {
                return selections.TryGetValue(sel, out var selection) ? selection.Price : -1;
            }
        }

        /// <summary>The stock of a selection, or -1 for an unknown one.</summary>
        public int GetStock(string sel)
        {
            lock (sync)
            {
                return selections.TryGetValue(sel, out var selection) ? selection.Stock : -1;
            }
        }

        /// <summary>The value stored by a "name;value" setting command, or null.</summary>
        public string GetSetting(string name)
        {
            lock (sync)
            {
                return settings.TryGetValue(name, out var value) ? value : null;
            }
        }

        /// <summary>Queues an event text; events? answers the queued texts joined by ';' and empties the queue.</summary>
        public void AddEvent(string text)
        {
            lock (sync)
            {
                events.Add(text);
            }
        }

        #endregion

        #region Replies

        /// <summary>
        /// The reply to one request other than a sell, given as its text between STX and CR LF.
        /// </summary>
        private byte[] Answer(string text)
        {
            lock (sync)
            {
                switch (text.ToLowerInvariant())
                {
                    case "status?":
                        return Frame("status?", StatusPayload());
                    case "funds?":
                        // Funds skips 8 bytes: STX and "Funds?" are 7.
                        return Frame(Fit("Funds?", 7), $"{credit};{cashlessCredit}");
                    case "dex?":
                        return Text(Audit());
                    case "read?":
                        return Text(Audit());
                    case "disabled?":
                        return Frame("disabled?", disabled);
                    case "discount?":
                        return Frame("discount?", discount);
                    case "escrow":
                        credit = 0;
                        return Empty();
                    case "events?":
                        var queued = string.Join(";", events);
                        events.Clear();
                        return Frame("events?", queued);
                    case "rev?":
                        return Frame("REV?", $"{machineId}-{firmware}");
                    case "sels?":
                        return Frame("sels?", string.Join(";", selections.Keys));
                    case "slaves?":
                        return Frame("slaves?", slaves);
                }

                if (text.StartsWith("price?", StringComparison.OrdinalIgnoreCase))
                {
                    // amount;discounted;S<status>;credit, after the 7 bytes STX "price?".
                    var sel = text.Substring(6);
                    int amount = 0;
                    int status = machineStatus;
                    if (sel.Length > 0)
                    {
                        if (selections.TryGetValue(sel, out var selection) && selection.Stock > 0)
                        {
                            amount = selection.Price;
                        }
                        else
                        {
                            amount = selection?.Price ?? 0;
                            status = SelectionNotAvailable;
                        }
                    }
                    return Frame("price?", $"{amount};{amount};S{status};{credit + cashlessCredit}");
                }
                if (text.StartsWith("key;", StringComparison.OrdinalIgnoreCase))
                {
                    // Key skips 9 bytes: STX and 8 of the echo.
                    lastKey = text.Substring(4);
                    return Frame(Fit(text, 8), "OK");
                }
                if (text.StartsWith("LED;", StringComparison.OrdinalIgnoreCase))
                {
                    led = text.Substring(4);
                    return Empty();
                }
                if (text.StartsWith("MAXCREDIT;", StringComparison.OrdinalIgnoreCase))
                {
                    maxCredit = text.Substring(10);
                    return Empty();
                }

                var separator = text.IndexOf(';');
                if (separator > 0)
                {
                    // UcbSetting skips 8 bytes: STX and 7 of "name;".
                    var name = text.Substring(0, separator);
                    var value = text.Substring(separator + 1);
                    settings[name] = value;
                    return Frame(Fit(name + ";", 7), value);
                }
                if (text.EndsWith("?") && settings.TryGetValue(text.TrimEnd('?'), out var stored))
                {
                    return Frame(text, stored);
                }

                return Frame(text, string.Empty);
            }
        }

        private class SellRun
        {
            public string Selection;
            public int Price;
            public byte[] Final;
        }

        /// <summary>
        /// Checks a sell: the final reply of a sell that cannot start (6 unknown or empty, 5 door
        /// open, 7 too little credit), or the motor-moving reply to send before the vend.
        /// </summary>
        private SellRun StartSell(string text)
        {
            var parts = text.Split(';');
            var run = new SellRun { Selection = parts.Length > 1 ? parts[1] : string.Empty };
            lock (sync)
            {
                if (!selections.TryGetValue(run.Selection, out var selection) || selection.Stock <= 0)
                {
                    run.Final = SellFrame(text, SelectionNotAvailable);
                    return run;
                }

                run.Price = selection.Price;
                if (parts.Length > 2 && !string.IsNullOrEmpty(parts[2]))
                {
                    run.Price = Cents(parts[2], selection.Price);
                }

                if (doorOpen)
                {
                    run.Final = SellFrame(text, SelectionLocked);
                }
                else if (credit + cashlessCredit < run.Price)
                {
                    run.Final = SellFrame(text, InsufficientFunds);
                }
                return run;
            }
        }

        /// <summary>
        /// Ends a started sell: 3 with the stock taken and the price charged, or 4 when FailVends.
        /// </summary>
        private byte[] FinishSell(SellRun run, string text)
        {
            lock (sync)
            {
                if (failVends || !selections.TryGetValue(run.Selection, out var selection) || selection.Stock <= 0)
                {
                    return SellFrame(text, SelectionFailed);
                }

                selection.Stock--;
                selection.Vends++;
                selection.Sales += run.Price;
                var fromCash = Math.Min(credit, run.Price);
                credit -= fromCash;
                cashlessCredit -= run.Price - fromCash;
                return SellFrame(text, SelectionOk);
            }
        }

        /// <summary>
        /// A sell reply: &lt;door&gt;&lt;status&gt;;credit;S&lt;machine status&gt; after 8 bytes
        /// (STX and the echo "sell;" plus the selection, fitted to 7).
        /// </summary>
        private byte[] SellFrame(string text, int status)
        {
            lock (sync)
            {
                return Frame(Fit(text, 7), $"{(doorOpen ? 1 : 0)}{status};{credit + cashlessCredit};S{machineStatus}");
            }
        }

        private string StatusPayload()
        {
            var payload = new StringBuilder();
            payload.Append($"{(doorOpen ? 1 : 0)}{machineStatus};{credit + cashlessCredit}");
            if (!string.IsNullOrEmpty(temperature))
            {
                payload.Append($";F{temperature}");
            }
            payload.Append($";H{healthStatus};S{motionStatus}");
            payload.Append(string.IsNullOrEmpty(cashlessPendingSelection) ? $";R{cashlessStatus}" : $";R{cashlessPendingSelection}");
            return payload.ToString();
        }

        /// <summary>
        /// A short DEX-style audit: machine id, then price, vends and sales per selection.
        /// </summary>
        private string Audit()
        {
            var lines = new List<string> { "DXS*STANDIN*VA*V1/1*1", "ST*001*0001", $"ID1*{machineId}" };
            foreach (var selection in selections)
            {
                lines.Add($"PA1*{selection.Key}*{selection.Value.Price}");
                lines.Add($"PA2*{selection.Value.Vends}*{selection.Value.Sales}");
            }
            lines.Add($"VA1*{selections.Values.Sum(x => x.Sales)}*{selections.Values.Sum(x => x.Vends)}");
            lines.Add($"SE*{lines.Count}*0001");
            lines.Add("DXE*1*1");
            return string.Join("\r\n", lines);
        }

        private static byte[] Frame(string echo, string payload)
        {
            var bytes = new List<byte> { STX };
            bytes.AddRange(Encoding.ASCII.GetBytes(echo + payload));
            bytes.Add(CR);
            bytes.Add(LF);
            return bytes.ToArray();
        }

        private static byte[] Text(string text)
        {
            var bytes = new List<byte> { STX };
            bytes.AddRange(Encoding.ASCII.GetBytes(text));
            bytes.Add(ETX);
            return bytes.ToArray();
        }

        private static byte[] Empty()
        {
            return new byte[] { STX, CR, LF };
        }

        /// <summary>
        /// The echo cut or space-padded to the length the parser skips after STX.
        /// </summary>
        private static string Fit(string echo, int length)
        {
            return echo.Length >= length ? echo.Substring(0, length) : echo.PadRight(length);
        }

        private static int Cents(string price, int fallback)
        {
            if (price.Contains('.') && decimal.TryParse(price, NumberStyles.Number, CultureInfo.InvariantCulture, out var amount))
            {
                return (int)decimal.Round(amount * 100m);
            }
            return int.TryParse(price, NumberStyles.Integer, CultureInfo.InvariantCulture, out var cents) ? cents : fallback;
        }

        private static int Digit(int value)
        {
            if (value < 0 || value > 9)
            {
                throw new ArgumentOutOfRangeException(nameof(value), "A status is one digit");
            }
            return value;
        }

        #endregion

        /// <inheritdoc/>
        protected override void Received(byte[] data, int count)
        {
            for (int i = 0; i < count; i++)
            {
                var b = data[i];
                if (b == STX)
                {
                    frame.Clear();
                    inFrame = true;
                }
                else if (b == LF && inFrame)
                {
                    inFrame = false;
                    var text = Encoding.ASCII.GetString(frame.ToArray()).TrimEnd('\r');
                    Handle(text);
                }
                else if (inFrame)
                {
                    frame.Add(b);
                }
            }
        }

        private void Handle(string text)
        {
            if (!text.StartsWith("sell;", StringComparison.OrdinalIgnoreCase))
            {
                Reply(text, Answer(text));
                return;
            }

            var run = StartSell(text);
            if (run.Final != null)
            {
                Reply(text, run.Final);
                return;
            }

            // The motor-moving reply and the final one go out as separate chunks: Sell keeps the
            // command open on 2 and completes on the next reply.
            Reply(text, SellFrame(text, MotorMoving));
            if (Stopping.WaitOne(VendMs))
            {
                return;
            }
            Reply(text, FinishSell(run, text));
        }
    }
}
