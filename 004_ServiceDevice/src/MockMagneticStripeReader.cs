using System;
using System.Timers;
using NLog;

namespace Service.Device
{
    /// <summary>
    /// CardData for Swiped Cards
    /// </summary>
    public class CardData
    {
        /// <summary>
        /// Mock swipes leave Contactless, the EMV fields, Fallback and CardType at their defaults.
        /// </summary>
        public bool Contactless { get; set; }

        public string Track1 { get; set; }

        public string Track1Masked { get; set; }

        public string Track2 { get; set; }

        public string Track2Masked { get; set; }

        public string Track3 { get; set; }

        public string Track3Masked { get; set; }

        /// <summary>
        /// The mock fills this with the current Unix time in seconds, so two mock swipes within the
        /// same second carry the same value.
        /// </summary>
        public string KeySerialNumber { get; set; }

        public string KeyTransmissionBlock { get; set; }

        public string Aid { get; set; }

        public string Application { get; set; }

        public string Brand { get; set; }

        public string EmvTags { get; set; }

        public FallBackStatus Fallback { get; set; }

        public CardType CardType { get; set; }

        public string Cid { get; set; }
    }

    /// <summary>
    /// MockMagneticStripeReader defines an mock magnetic stripe reader
    /// </summary>
    public class MockMagneticStripeReader : DeviceAbstract, IMagneticStripeReader, IDevice
    {
        /// <summary>
        /// NLog Logger for File Operations
        /// </summary>
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// default card read event
        /// </summary>
        public event EventHandler<CardData> CardRead;

        /// <summary>
        /// default card read event
        /// </summary>
        public event EventHandler<CardData> CardSwiped;

        /// <summary>
        /// default card read error event
        /// </summary>
        public event EventHandler<CardReadErrorTypes> CardReadError;

        /// <summary>
        /// Event Handler for when the Magstripe is Scanned, Mock Concrete Only
        /// </summary>
        /// <remarks>
        /// %B405501******1111^CHASE PAYMENTECH^1812***************?
        /// A2F1AB502976A52D86839D5AB7D1C87AD4CB264DABA2861B983A21A8373461010C957EA1F864269A658FB81A7994C78116C94102F05C2295
        /// ;405501******1111=1812****************?
        /// 47E29A1E0E8C23C2A79B0DFED599B7E9C19824476912B96D24ACC58A9CD937183E2EA7033B89075B
        /// </remarks>
        public void OnMagstripeScanned()
        {
            //Mocked in a successful CardData object
            CardRead?.Invoke(this, new CardData()
            {
                Track1 = "A2F1AB502976A52D86839D5AB7D1C87AD4CB264DABA2861B983A21A8373461010C957EA1F864269A658FB81A7994C78116C94102F05C2295",
                Track1Masked = "%B405501******1111^CHASE PAYMENTECH^1812***************?",
                Track2 = "47E29A1E0E8C23C2A79B0DFED599B7E9C19824476912B96D24ACC58A9CD937183E2EA7033B89075B",
                Track2Masked = ";405501******1111=1812****************?",
                Track3 = String.Empty,
                Track3Masked = String.Empty,
                KeySerialNumber = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString()
            });
        }

        /// <summary>
        /// IMagneticStripeReader Manufacturer name
        /// </summary>
        /// <returns>Manufacturer</returns>
        public string GetManufacturer()
        {
            // Fixed identity values let callers that record device info work without hardware.
            return "Mock";
        }

        /// <summary>
        /// IMagneticStripeReader Manufacturer logical serial number
        /// </summary>
        /// <returns>Logical Serial Number</returns>
        public string GetSerialNumber()
        {
            return "01234567890";
        }

        /// <summary>
        /// IMagneticStripeReader Manufacturer physical serial number
        /// </summary>
        /// <returns>Physical Serial Number</returns>
        public string GetMfgSerialNumber() 
        { 
            return "00000000"; 
        }

        /// <summary>
        /// Handler for Manual Credit Card Payment entry
        /// </summary>
        /// <param name="cardData">the Manual Card Input Widget object</param>
        public void ManualCreditPayment(CardData cardData)
        {
            // CardData has no ToString override, so this logs the type name and not the card
            // contents.
            logger.Info(String.Format("Manual Credit Entry: {0}", cardData));
            // Manual entry is raised through CardRead, the same event as a mock swipe, so
            // subscribers cannot tell the two apart. This class never raises CardSwiped or
            // CardReadError.
            CardRead?.Invoke(this, cardData);
        }

        /// <summary>
        /// IMagneticStripeReader firmware version
        /// </summary>
        public string IngenicoVersion()
        {
            return "Mock";
        }

        /// <summary>
        /// IMagneticStripeReader settings version
        /// </summary>
        public string IngenicoSettingVersion()
        {
            return "Mock";
        }

        /// <summary>
        /// IMagneticStripeReader security (key) status
        /// </summary>
        public string IngenicoSecurity()
        {
            return "Mock";
        }

        /// <summary>
        /// IMagneticStripeReader health data
        /// </summary>
        public UnitData IngenicoHealthData()
        {
            return new UnitData { MANUFACTURE = GetManufacturer(), UNIT_SERIAL_NUMBER = GetSerialNumber() };
        }
    }
}
