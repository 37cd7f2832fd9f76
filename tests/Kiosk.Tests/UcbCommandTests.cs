/*
 * Each test wires a serial command object to the `Run` helper: it subscribes to `CommandComplete`,
 * calls `Initialize`, and passes reply bytes to `SetResponse` one chunk at a time. The tests then
 * check the list of completion flags and the parsed `result` fields. Several tests cut one framed
 * reply into two chunks, so a single completion shows the reply is parsed only once the whole
 * frame has arrived.
 */
using Service.Device;
using Service.Device.Extensions.MettlerToledo;
using Service.Device.Helpers;
using System.Collections.Generic;
using System.Text;
using Xunit;

namespace Kiosk.Tests
{
    /// <summary>
    /// The serial commands' parsing of replies, whole and split across reads.
    /// </summary>
    public class UcbCommandTests
    {
        /// <summary>
        /// Wraps text in the STX start byte and a CRLF ending. The tests use this frame both as
        /// replies and as the expected `GetCommand` output.
        /// </summary>
        private static byte[] Frame(string text)
        {
            return Encoding.ASCII.GetBytes("\u0002" + text + "\r\n");
        }

        /// <summary>
        /// Subscribes before `Initialize` so no completion is missed. The returned list stays live,
        /// so later `SetResponse` calls still add to it, as the Sell test relies on.
        /// </summary>
        private static List<bool> Run(iSerialCommand command, params byte[][] chunks)
        {
            var completions = new List<bool>();
            command.CommandComplete += (s, ok) => completions.Add(ok);
            command.Initialize();
            foreach (var chunk in chunks)
            {
                command.SetResponse(chunk);
            }
            return completions;
        }

        [Fact]
        public void StatusParsesAWholeReplyAndOneSplitAcrossReads()
        {
            var whole = new Status();
            // Credit 250 is read as 2.5, so amounts arrive in hundredths. F38 gives Temperature
            // "38" and R12 gives the pending selection "12".
            Assert.Equal(new[] { true }, Run(whole, Frame("status?10;250;F38;H0;R12")));
            Assert.True(whole.result.DoorOpen);
            Assert.Equal(UcbMachineStatus.READY, whole.result.Status);
            Assert.Equal(2.5m, whole.result.Credit);
            Assert.Equal("38", whole.result.Temperature);
            Assert.Equal("12", whole.result.CashlessPendingSelection);

            var split = new Status();
            byte[] reply = Frame("status?01;75;H2");
            // `reply[..6]` holds STX plus "statu", so the first read ends mid-word. Exactly one
            // completion follows both chunks.
            Assert.Equal(new[] { true }, Run(split, reply[..6], reply[6..]));
            Assert.False(split.result.DoorOpen);
            Assert.Equal(UcbMachineStatus.READY_EXACT_CHANGE, split.result.Status);
            Assert.Equal(HealthStatus.FAIL, split.result.HealthStatus);
            // 75 hundredths gives 0.75.
            Assert.Equal(0.75m, split.result.Credit);
        }

        [Fact]
        public void PriceParsesAmountsStatusAndCredit()
        {
            var price = new Price(new object[] { "12" });
            Assert.Equal(Frame("price?12"), price.GetCommand());
            Assert.Equal(new[] { true }, Run(price, Frame("price?150;125;S7;200")));
            Assert.Equal(1.5m, price.result.Amount);
            Assert.Equal(1.25m, price.result.Discounted);
            Assert.Equal(UcbMachineStatus.SELECTION_ISUFFICIENT_FUNDS, price.result.Status);
            Assert.Equal(2m, price.result.Credit);
        }

        [Fact]
        public void SellStaysOpenWhileTheMotorMovesAndReportsEachStatus()
        {
            var sell = new Sell(new object[] { "12" });
            var statuses = new List<UcbMachineStatus>();
            sell.SellStatusChanged += (s, status) => statuses.Add(status);
            // A reply with code 2 (motor moving) raises a status change but no completion. Only
            // the code 3 reply below completes the command.
            var completions = Run(sell, Frame("sell;12?2;150;S0"));
            Assert.Empty(completions);
            sell.SetResponse(Frame("sell;12?3;0;S0"));
            Assert.Equal(new[] { true }, completions);
            Assert.Equal(new[] { UcbMachineStatus.SELECTION_START_MOTOR_START_MOVING, UcbMachineStatus.SELECTION_OK }, statuses);
            Assert.Equal(UcbMachineStatus.SELECTION_OK, sell.result.Status);
        }

        [Fact]
        public void ASettingCommandCompletesOnItsReply()
        {
            var setting = new UcbSetting(new object[] { "name", "7" });
            Assert.Equal(new[] { true }, Run(setting, Frame("name;7;OK")));
            // `MaxCredit` with no arguments still builds "MAXCREDIT;0;0".
            Assert.Equal(Frame("MAXCREDIT;0;0"), new MaxCredit(new object[0]).GetCommand());
        }

        [Fact]
        public void FundsReadsCashAndCashlessFromAReplySplitAcrossReads()
        {
            var funds = new Funds();
            byte[] reply = Frame("Funds?=150;275");
            Assert.Equal(new[] { true }, Run(funds, reply[..5], reply[5..]));
            Assert.Equal(1.50m, funds.result.Cash);
            Assert.Equal(2.75m, funds.result.Cashless);
        }

        [Fact]
        public void AWeightSplitAcrossReadsIsReadWhole()
        {
            var read = new ReadWeightCommand();
            // The scale reply ends with CR only, not CRLF, so it is built here without `Frame`.
            byte[] reply = Encoding.ASCII.GetBytes("\u000212.34\r");
            // `reply[..3]` is STX plus "12", so the decimal point and the rest of the number
            // arrive in the second read.
            Assert.Equal(new[] { true }, Run(read, reply[..3], reply[3..]));
            Assert.Equal(12.34m, read.Weight);
        }
    }
}
