// Stand-in for the Castles UPT1000 payment terminal (Service.Device.UPT1000 with the commands of
// 003_ServiceCreditHandler/src/Commands), for tests and trials.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;

namespace Stubs.Devices
{
    /// <summary>
    /// Answers the terminal commands that the Swipe credit client submits, from its own state.
    /// Every request and reply is STX, ASCII text and CR LF; the text is the command's name and its
    /// fields, each after a ';', and a reply starts with the name of the request it answers.
    /// Amounts are in cents.
    /// <list type="bullet">
    /// <item>"serial?" → "serial?;&lt;serial number&gt;;&lt;version&gt;".</item>
    /// <item>"status?" → "status?;&lt;ACI 1|0&gt;;&lt;max vends&gt;;&lt;max amount&gt;".</item>
    /// <item>"session" → "session;CARDSWIPE;&lt;stored-value number, empty for a bank card&gt;" as soon
    /// as a card is swiped (or at once for a swipe made while no session was open), else, after
    /// HeartbeatMs, "session;HEARTBEAT;&lt;ACI 1|0&gt;;&lt;max vends&gt;;&lt;max amount&gt;". Any
    /// other request ends an open session unanswered.</item>
    /// <item>"sale;&lt;amount&gt;;&lt;items&gt;" → "sale;&lt;result&gt;;&lt;brand&gt;;&lt;STAN&gt;;&lt;last 4&gt;".
    /// A zero amount gives back the swiped card: CANCELLED. Otherwise the sale charges the swiped
    /// card, waiting up to SaleWaitMs for a swipe (TIMEOUT). It is DECLINED when the card is on the
    /// decline list or is a stored-value card, when the amount is above the max amount or the
    /// items above the max vends; else SUCCESS. The card is used up either way, and each sale
    /// takes the next STAN.</item>
    /// <item>"svscan;&lt;barcode&gt;" → "svscan"; the barcode is kept as the last scan.</item>
    /// <item>"reboot" → "reboot"; the swiped card and any session are dropped.</item>
    /// </list>
    /// A card is stored value when its number starts with one of StoredValuePrefixes.
    /// </summary>
    public class Upt1000Device : SerialDevice
    {
        private const byte STX = 0x02;
        private const byte CR = 0x0D;
        private const byte LF = 0x0A;

        private readonly object sync = new object();
        private readonly List<byte> frame = new List<byte>();
        private readonly HashSet<string> declined = new HashSet<string> { "4000000000000002" };
        private bool inFrame;

        private string serialNumber = "00012345";
        private string version = "1.0.0";
        private bool aciConnected = true;
        private int maxVends = 10;
        private int maxAmount = 5000;
        private int heartbeatMs = 2000;
        private int saleWaitMs = 30000;
        private string[] storedValuePrefixes = { "6396", "CC", "GC" };
        private string card;
        private bool swipeToReport;
        private Timer session;
        private int stan;
        private string lastSale = "none";
        private string lastScan = "none";
        private int reboots;

        /// <summary>
        /// Creates the terminal on the device end of a pty pair: serial 00012345, version 1.0.0,
        /// connected with the ACI, limits of 10 vends and 5000 cents, heartbeats every 2 s, card
        /// 4000000000000002 declined, no card swiped.
        /// </summary>
        public Upt1000Device(string path) : base(path, 8)
        {
        }

        #region State

        /// <summary>Serial number of serial? ("00012345").</summary>
        public string SerialNumber { get { lock (sync) { return serialNumber; } } set { lock (sync) { serialNumber = value; } } }

        /// <summary>Software version of serial? ("1.0.0").</summary>
        public string Version { get { lock (sync) { return version; } } set { lock (sync) { version = value; } } }

        /// <summary>Whether the terminal is connected with its host (the ACI), sent in heartbeats and status?.</summary>
        public bool AciConnected { get { lock (sync) { return aciConnected; } } set { lock (sync) { aciConnected = value; } } }

        /// <summary>The most items a sale may have (10), sent in heartbeats and status?.</summary>
        public int MaxVends { get { lock (sync) { return maxVends; } } set { lock (sync) { maxVends = value; } } }

        /// <summary>The highest sale amount in cents (5000), sent in heartbeats and status?.</summary>
        public int MaxAmount { get { lock (sync) { return maxAmount; } } set { lock (sync) { maxAmount = value; } } }

        /// <summary>Milliseconds an open session waits for a swipe before its heartbeat (2000).</summary>
        public int HeartbeatMs { get { lock (sync) { return heartbeatMs; } } set { lock (sync) { heartbeatMs = value; } } }

        /// <summary>Milliseconds a sale waits for a swipe when no card is swiped (30000).</summary>
        public int SaleWaitMs { get { lock (sync) { return saleWaitMs; } } set { lock (sync) { saleWaitMs = value; } } }

        /// <summary>Numbers starting with one of these are stored-value cards ("6396", "CC", "GC").</summary>
        public string[] StoredValuePrefixes { get { lock (sync) { return storedValuePrefixes.ToArray(); } } set { lock (sync) { storedValuePrefixes = value ?? new string[0]; } } }

        /// <summary>The swiped card a sale will charge, or null.</summary>
        public string Card { get { lock (sync) { return card; } } }

        /// <summary>The result, amount, items and card of the last sale ("none").</summary>
        public string LastSale { get { lock (sync) { return lastSale; } } }

        /// <summary>The barcode of the last svscan ("none").</summary>
        public string LastScan { get { lock (sync) { return lastScan; } } }

        /// <summary>How many reboots the terminal has had.</summary>
        public int Reboots { get { lock (sync) { return reboots; } } }

        /// <summary>The cards on the decline list.</summary>
        public IList<string> GetDeclined()
        {
            lock (sync)
            {
                return declined.ToList();
            }
        }

        /// <summary>Puts a card on the decline list, or takes it off.</summary>
        public void Decline(string number, bool decline)
        {
            lock (sync)
            {
                if (decline)
                {
                    declined.Add(number);
                }
                else
                {
                    declined.Remove(number);
                }
            }
        }

        /// <summary>
        /// A card swiped at the terminal: an open session answers CARDSWIPE at once, else the next
        /// session does; a sale waiting for a card charges it.
        /// </summary>
        public void Swipe(string number)
        {
            lock (sync)
            {
                card = number;
                swipeToReport = true;
                if (session != null)
                {
                    EndSession();
                    ReportSwipe();
                }
                Monitor.PulseAll(sync);
            }
        }

        #endregion

        #region Replies

        private bool IsStoredValue(string number)
        {
            return storedValuePrefixes.Any(x => x.Length > 0 && number.StartsWith(x, StringComparison.Ordinal));
        }

        private void ReportSwipe()
        {
            swipeToReport = false;
            Reply("session", Frame("session", "CARDSWIPE", IsStoredValue(card) ? card : string.Empty));
        }

        /// <summary>
        /// The fields of a heartbeat and of status?: ACI 1|0, max vends, max amount.
        /// </summary>
        private string[] Limits()
        {
            return new[] { aciConnected ? "1" : "0", maxVends.ToString(CultureInfo.InvariantCulture), maxAmount.ToString(CultureInfo.InvariantCulture) };
        }

        /// <summary>
        /// Opens a session: answered at once when a swipe waits to be reported, else by Swipe or
        /// by the heartbeat timer.
        /// </summary>
        private void BeginSession()
        {
            lock (sync)
            {
                if (swipeToReport && card != null)
                {
                    ReportSwipe();
                    return;
                }

                Timer timer = null;
                timer = new Timer(x =>
                {
                    lock (sync)
                    {
                        if (session == timer && IsRunning)
                        {
                            EndSession();
                            try
                            {
                                Reply("session", Frame("session", new[] { "HEARTBEAT" }.Concat(Limits()).ToArray()));
                            }
                            catch (Exception)
                            {
                                // The port closed under the heartbeat (Stop).
                            }
                        }
                    }
                });
                session = timer;
                timer.Change(heartbeatMs, Timeout.Infinite);
            }
        }

        private void EndSession()
        {
            session?.Dispose();
            session = null;
        }

        /// <summary>
        /// A sale: CANCELLED for zero, else the swiped card (waited for) charged by the rules above.
        /// </summary>
        private byte[] Sale(string[] fields)
        {
            int amount = int.Parse(fields[1], NumberStyles.Integer, CultureInfo.InvariantCulture);
            int items = fields.Length > 2 ? int.Parse(fields[2], NumberStyles.Integer, CultureInfo.InvariantCulture) : 0;
            lock (sync)
            {
                string result;
                string used = card;
                if (amount == 0)
                {
                    result = "CANCELLED";
                }
                else
                {
                    var deadline = DateTime.Now.AddMilliseconds(saleWaitMs);
                    while (card == null && DateTime.Now < deadline && !Stopping.WaitOne(0))
                    {
                        Monitor.Wait(sync, TimeSpan.FromMilliseconds(100));
                    }

                    used = card;
                    if (used == null)
                    {
                        result = "TIMEOUT";
                    }
                    else
                    {
                        stan++;
                        result = declined.Contains(used) || IsStoredValue(used) || amount > maxAmount || items > maxVends ? "DECLINED" : "SUCCESS";
                    }
                }

                card = null;
                swipeToReport = false;
                lastSale = $"{result} {amount}c x{items} {used ?? "no card"}";
                if (used == null || result == "CANCELLED")
                {
                    return Frame("sale", result, string.Empty, string.Empty, string.Empty);
                }
                return Frame("sale", result, Brand(used), stan.ToString("D6", CultureInfo.InvariantCulture), used.Length > 4 ? used.Substring(used.Length - 4) : used);
            }
        }

        private static string Brand(string number)
        {
            switch (number[0])
            {
                case '3': return "AMEX";
                case '4': return "VISA";
                case '5': return "MASTERCARD";
                case '6': return "DISCOVER";
                default: return "OTHER";
            }
        }

        private static byte[] Frame(string name, params string[] fields)
        {
            var bytes = new List<byte> { STX };
            bytes.AddRange(Encoding.ASCII.GetBytes(string.Join(";", new[] { name }.Concat(fields))));
            bytes.Add(CR);
            bytes.Add(LF);
            return bytes.ToArray();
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
                    Handle(Encoding.ASCII.GetString(frame.ToArray()).TrimEnd('\r'));
                }
                else if (inFrame)
                {
                    frame.Add(b);
                }
            }
        }

        private void Handle(string text)
        {
            var fields = text.Split(';');
            lock (sync)
            {
                // A new request ends an open session: the kiosk has given up on it.
                EndSession();
            }

            switch (fields[0])
            {
                case "serial?":
                    lock (sync)
                    {
                        Reply(text, Frame("serial?", serialNumber, version));
                    }
                    break;
                case "status?":
                    lock (sync)
                    {
                        Reply(text, Frame("status?", Limits()));
                    }
                    break;
                case "session":
                    BeginSession();
                    break;
                case "sale":
                    Reply(text, Sale(fields));
                    break;
                case "svscan":
                    lock (sync)
                    {
                        lastScan = fields.Length > 1 ? fields[1] : string.Empty;
                    }
                    Reply(text, Frame("svscan"));
                    break;
                case "reboot":
                    lock (sync)
                    {
                        card = null;
                        swipeToReport = false;
                        reboots++;
                    }
                    Reply(text, Frame("reboot"));
                    break;
                default:
                    Reply(text, Frame(fields[0], "ERROR"));
                    break;
            }
        }
    }
}
