namespace DataModel
{
    public enum AdvertisementTypes
    {
        /// <summary>
        /// App Advertisement
        /// </summary>
        MenuBarImage = 1,
        /// <summary>
        /// Values are implicit and follow MenuBarImage = 1, so CarouselImage is 2 and
        /// SplitScreenVideoLarge is 8. Inserting a member here renumbers every member after it.
        /// </summary>
        CarouselImage,
        MarqueeImage,
        CarouselVideo,
        Screensaver,
        MarqueeImageSmall,
        SplitScreenVideoSmall,
        SplitScreenVideoLarge
    }

    public enum ImageTypes
    {
        /// <summary>
        /// App Sale Item Details
        /// </summary>
        NutritionalLandscape = 1,
        /// <summary>
        /// The gap is deliberate: Thumbnail is 10, not 2, so a new member added after
        /// NutritionalLandscape gets 2 and cannot collide with it.
        /// </summary>
        Thumbnail = 10
    }

    public enum KeyType
    {
        /// <summary>
        /// No explicit values, so Barcode is 0 and Magstripe is 3. Reordering changes them.
        /// </summary>
        Barcode,
        Badge,
        FingerPrint,
        Magstripe
    }

    /// <summary>
    /// Message type
    /// </summary>
    public enum MessageTypes
    {
        /// <summary>
        /// Values 3 to 5 are unused. Keep the explicit numbers when adding types.
        /// </summary>
        EQUIPMENTALERT = 1,
        EMAIL = 2,
        RECEIPTEMAIL = 6,
        RECEIPTSMS = 7,
        /// <summary>
        /// A report with no recipient (an event log entry, the outcome of a back-office command),
        /// stored like an email and sent with the messages.
        /// </summary>
        Information = 8
    }

    public enum PaymentTypes
    {
        /// <summary>
        /// UNKNOWN is 0, the default of an unset PaymentTypes field.
        /// </summary>
        UNKNOWN=0,
        STORED_VALUE = 1,
        CREDIT_CARD = 2, 
        CASH = 3,
        BADGE = 4
    }

    /// <summary>
    /// Active Promotion Type
    /// </summary>
    public enum PromotionTypes
    {
        /// <summary>
        /// Members are numbered implicitly from 0, as the trailing comments record. Reordering
        /// breaks that mapping.
        /// </summary>
        NONE,    //0
        BOGO,    //1
        BuyOneGetOneDiscounted, //2
        DiscountedBundle, //3
        FreeProduct, //4
        MarketCategoryDiscount, //5
        SingleItemDiscount, //6
    }

    public enum TimeframeTypes
    {
        /// <summary>
        /// TEN_MIN is 0 and DAY is 1.
        /// </summary>
        TEN_MIN,
        DAY
    }

    public enum TransactionMethod
    {
        /// <summary>
        /// App from card transaction
        /// </summary>
        CARD = 1,
        /// <summary>
        /// Implicit numbering continues from CARD = 1, so CASH is 2 and BADGE is 5. Unlike
        /// PaymentTypes, nothing here equals 0.
        /// </summary>
        CASH,
        TOKEN,
        BARCODE,
        BADGE,
        /// <summary>
        /// Stored value for a digital receipt (Volante): the card number is looked up as track
        /// text, and the badge and the stored-value payment type go on the sale. Value 6.
        /// </summary>
        DigitalReceipt
    }

    public enum TransactionStatus
    {
        /// <summary>
        /// App transaction start
        /// </summary>
        SUBMITTED,
        /// <summary>
        /// SUBMITTED is implicitly 0, so a default TransactionStatus reads as SUBMITTED, and
        /// PROCESSING is 1.
        /// </summary>
        PROCESSING,
        OPENAUTH,
        CLOSEBATCH,
        SUCCESS,
        FAILURE
    }

    public enum TransactionType
    {
        /// <summary>
        /// App transaction balance inquiry on register click
        /// </summary>
        BALANCE_INQUIRY,
        /// <summary>
        /// App Normal transaction
        /// </summary>
        SALE,
        /// <summary>
        /// App Reload Transaction
        /// </summary>
        RELOAD,
        /// <summary>
        /// BALANCE_INQUIRY is 0, SALE 1 and RELOAD 2. This member is 3, and later members continue
        /// upward in order.
        /// </summary>
        REDEEM_PROMO_CODE,
        REGISTER_TOKEN,
        UNREGISTER_TOKEN,
        CAPTURE,
        REVERSAL,
        AUTH,
        CLAIMPOINTS
    }
}
