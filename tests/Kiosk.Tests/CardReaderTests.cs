/*
 * Builds the UC285 and Self readers through MagneticStripeReader.Factory and checks the CardData
 * they raise for swiped, inserted and tapped cards. The constructor makes a private folder holding
 * an empty port file. Start links the reader's USB ids to that file, points KIOSK_PNP_LINKS at the
 * folder, then builds the database, language and DeviceService and starts the reader. Present
 * appends one JSON line describing a card and waits for CardRead. Dispose stops the devices,
 * disposes the database, clears the variable and deletes the folder; each test calls Start once,
 * since Start fills the fields Dispose releases.
 */
using RBA_SDK;
using Service.Configuration.Enums;
using Service.Device;
using Service.Language;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace Kiosk.Tests
{
    /// <summary>
    /// The card readers as the program builds them, over the RBA_SDK stand-in: the factory finds
    /// the reader through a KIOSK_PNP_LINKS link to a plain file, and each line appended to the
    /// file presents a card. The stand-in is static, so these tests stay in one class, which
    /// xunit runs one test at a time.
    /// </summary>
    public sealed class CardReaderTests : IDisposable
    {
        /// <summary>
        /// xunit builds a new instance for every test, so the random name gives each test its own
        /// folder, link and port.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "kiosk-cards-" + Path.GetRandomFileName());
        private readonly string port;
        /// <summary>
        /// Set by Start; the null-conditional calls in Dispose cover a test that fails before Start
        /// sets them.
        /// </summary>
        private TempDatabase db;
        private DeviceService devices;

        public CardReaderTests()
        {
            Directory.CreateDirectory(folder);
            port = Path.Combine(folder, "port");
            File.WriteAllText(port, string.Empty);
        }

        public void Dispose()
        {
            devices?.StopAll();
            db?.Dispose();
            // Cleared so no later reader creation looks in a folder deleted on the next line.
            Environment.SetEnvironmentVariable("KIOSK_PNP_LINKS", null);
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Builds the reader the setting names through the factory, as the program does, with a
        /// link named by the reader's USB ids to the port, and starts it.
        /// </summary>
        private IMagneticStripeReader Start(magneticStripeReaderTypes type, string usbIds)
        {
            // The link is named by the USB id string and targets the port file, so the factory
            // reaches the port through those ids.
            File.CreateSymbolicLink(Path.Combine(folder, usbIds), port);
            Environment.SetEnvironmentVariable("KIOSK_PNP_LINKS", folder);
            db = new TempDatabase();
            db.Services.Configuration.SetValue(SettingNames.DEVICES_MAGNETICSTRIPEREADER, type);
            // The language service handed to the factory is loaded from the bundled English file
            // and then from the database.
            var language = new LanguageService(Iso639languages.en_us, db.Services.Repository, db.Services.Configuration);
            language.LoadFromFile(Path.Combine("Resources", "Language", "ENG.xml"));
            language.LoadFromDB();
            devices = new DeviceService();
            var reader = MagneticStripeReader.Factory(db.Services.Configuration, devices, language);
            devices.AddDevice(reader);
            devices.StartAll();
            return reader;
        }

        /// <summary>
        /// Presents a card to the stand-in and gives the CardData the reader raises.
        /// </summary>
        private CardData Present(IMagneticStripeReader reader, object card)
        {
            var read = new TaskCompletionSource<CardData>();
            // TrySetResult, not SetResult: handlers from earlier Present calls stay subscribed and
            // fire again on later cards after their own task is complete.
            reader.CardRead += (s, data) => read.TrySetResult(data);
            // Serialize turns the anonymous object's property names, such as entry, track2 and
            // cipher, into the fields of one JSON line.
            File.AppendAllText(port, JsonSerializer.Serialize(card) + "\n");
            Assert.True(read.Task.Wait(5000), "no CardRead");
            return read.Task.Result;
        }

        private static string Hex(string text)
        {
            return Convert.ToHexString(Encoding.ASCII.GetBytes(text));
        }

        [Fact]
        public void TheUc285FromTheFactoryReadsItsUnitAndBuildsASwipedCard()
        {
            var reader = Start(magneticStripeReaderTypes.IngenicoUC285, "VID_0B00&PID_0057");
            Assert.IsType<IngenicoUC285>(reader);
            Assert.NotEmpty(reader.GetSerialNumber());
            // Both reads must give the same non-empty serial number.
            Assert.Equal(reader.IngenicoHealthData().UNIT_SERIAL_NUMBER, reader.GetSerialNumber());

            var card = Present(reader, new
            {
                entry = "M",
                track1 = "%B411111******1111^TEST/CARD^2512101?",
                track2 = "411111******1111=2512101*********",
                cipher = "FFFF9876543210E00001:4:1:0123456789ABCDEFFEDCBA9876543210"
            });
            Assert.Equal("%B411111******1111^TEST/CARD^2512101?", card.Track1Masked);
            Assert.Equal("411111******1111=2512101*********", card.Track2Masked);
            Assert.Equal("VISA", card.Brand);
            // Per these assertions the cipher splits at its colons: the first part is the
            // KeySerialNumber, and the last part's 32 hex digits give Track1 (first 16) and Track2
            // (last 16).
            Assert.Equal("FFFF9876543210E00001", card.KeySerialNumber);
            Assert.Equal("0123456789ABCDEF", card.Track1);
            Assert.Equal("FEDCBA9876543210", card.Track2);
            Assert.False(card.Contactless);
        }

        [Fact]
        public void TheSelfFromTheFactoryBuildsASwipedCardWithItsKeyBlock()
        {
            var reader = Start(magneticStripeReaderTypes.IngenicoSelf, "VID_0B00&PID_00A6");
            Assert.IsType<IngenicoSelf>(reader);

            // With no cipher field the masked track comes back as Track2 and ktb as
            // KeyTransmissionBlock.
            var card = Present(reader, new { entry = "M", track2 = "555555******4444=2512101*********", crypto = "5", ktb = "KTB-0001" });
            Assert.Equal("555555******4444=2512101*********", card.Track2Masked);
            Assert.Equal(card.Track2Masked, card.Track2);
            Assert.Equal("KTB-0001", card.KeyTransmissionBlock);
            Assert.Equal("MASTERCARD", card.Brand);

            // With an encrypted block the masked track still gives the brand, and a chip card is
            // refused so that it is inserted.
            card = Present(reader, new { entry = "M", track2 = "411111******1111=2512101*********", cipher = "FFFF9876543210E00001:2:1:FEDCBA9876543210" });
            Assert.Equal("VISA", card.Brand);
            var refused = new TaskCompletionSource<CardReadErrorTypes>();
            // Subscribed only now; the refused swipe differs from the accepted one above only in
            // having 201 where that one has 101 after the separator.
            reader.CardReadError += (s, error) => refused.TrySetResult(error);
            File.AppendAllText(port, JsonSerializer.Serialize(new { entry = "M", track2 = "411111******1111=2512201*********", cipher = "FFFF9876543210E00001:2:1:FEDCBA9876543210" }) + "\n");
            Assert.True(refused.Task.Wait(5000), "no CardReadError");
            Assert.Equal(CardReadErrorTypes.MSR_USE_CHIP, refused.Task.Result);
        }

        [Fact]
        public void TheUc285SendsAnInsertedChipCardWhenItIsRemoved()
        {
            var reader = Start(magneticStripeReaderTypes.IngenicoUC285, "VID_0B00&PID_0057");

            // Entry Q is an inserted card given as hex EMV tags; FF21 carries the key serial
            // number as hex ASCII, which the reader decodes back.
            var card = Present(reader, new
            {
                entry = "Q",
                tags = new Dictionary<string, string>
                {
                    { "57", "4111111111111111D2512201000F" },
                    { "9F06", "A0000000031010" },
                    { "50", Hex("VISA CREDIT") },
                    { "9F27", "80" },
                    { "9F02", "000000001234" },
                    { "FF21", Hex("FFFF9876543210E00002") }
                }
            });
            Assert.False(card.Contactless);
            // Tag 57 becomes track 2 by turning D into =, dropping the trailing F and adding ; and
            // ?: 4111111111111111D2512201000F gives ;4111111111111111=2512201000?.
            Assert.Equal(";4111111111111111=2512201000?", card.Track2Masked);
            Assert.Equal("A0000000031010", card.Aid);
            Assert.Equal("VISA", card.Brand);
            Assert.Equal("VISA CREDIT", card.Application);
            Assert.Equal("80", card.Cid);
            Assert.Equal("FFFF9876543210E00002", card.KeySerialNumber);
            // EmvTags is tag, one-byte length and value for 9F06, 50, 9F27 and 9F02 in the order
            // given, without 57 and FF21: VISA CREDIT is 11 bytes, so 0B, and 9F02 holds 6 bytes,
            // so 06.
            Assert.Equal("9F0607A0000000031010500B" + Hex("VISA CREDIT") + "9F2701809F0206000000001234", card.EmvTags);
        }

        [Fact]
        public void TheUc285SendsATappedCardThatHasNoCid()
        {
            var reader = Start(magneticStripeReaderTypes.IngenicoUC285, "VID_0B00&PID_0057");

            var card = Present(reader, new
            {
                entry = "q",
                tags = new Dictionary<string, string> { { "57", "5555555555554444D2512201000F" }, { "9F06", "A0000000041010" } }
            });
            // Lower-case q is a tap; with no 9F27 tag, Cid stays null.
            Assert.True(card.Contactless);
            Assert.Null(card.Cid);
            Assert.Equal("MASTERCARD", card.Brand);
        }

        [Fact]
        public void TheSelfSendsATappedCardWithItsEmvTags()
        {
            var reader = Start(magneticStripeReaderTypes.IngenicoSelf, "VID_0B00&PID_00A6");

            var card = Present(reader, new
            {
                entry = "q",
                tags = new Dictionary<string, string>
                {
                    { "57", "378282246310005D2512201000" },
                    { "9F06", "A00000002501" },
                    { "50", Hex("AMEX") },
                    { "95", "0000008000" }
                }
            });
            Assert.True(card.Contactless);
            // This tag 57 has no trailing F, so nothing is dropped.
            Assert.Equal(";378282246310005=2512201000?", card.Track2Masked);
            Assert.Equal("AMERICAN EXPRESS", card.Brand);
            Assert.Equal("AMEX", card.Application);
            // Tag 57 is left out again; 50 holds 4 bytes (5004) and 95 holds 5 (9505).
            Assert.Equal("9F0606A00000002501" + "5004" + Hex("AMEX") + "95050000008000", card.EmvTags);
        }

        [Fact]
        public void TheSelfSendsTheAmountItIsGiven()
        {
            var reader = (IngenicoSelf)Start(magneticStripeReaderTypes.IngenicoSelf, "VID_0B00&PID_00A6");

            // 12.34 is sent as 1234, the amount in hundredths with no point; GetParam reads it
            // back from the static RBA_API.
            reader.SetAmount(12.34m);
            Assert.Equal("1234", RBA_API.GetParam(PARAMETER_ID.PR_94));
        }
    }
}
