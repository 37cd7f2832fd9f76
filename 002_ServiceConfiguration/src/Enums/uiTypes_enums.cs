/*
 * Defines integer-backed option lists for hardware devices, payment and loyalty clients, tiered
 * pricing, themes, languages and camera display. Most lists start with None = 0, so their zero or
 * default value means no choice, but a few make a real option their zero member. ucbMachineTypes
 * attaches DescriptionAttribute display text to members whose identifiers are lowercase.
 */
using System.ComponentModel;

namespace Service.Configuration.Enums
{
    public enum billValidatorTypes
    {
        None = 0,
        AE281U5M = 1,
        PTI = 2
    }

    public enum castlesTerminalTypes 
    {
        None = 0,
        UPT1000 = 1
    }

    public enum ucbMachineTypes
    {
        /// <summary>
        /// The Description string is read through reflection on the member, for example "VEI BEV"
        /// for vei_bev, and it leaves the member's name and numeric value unchanged.
        /// </summary>
        [Description("VEI BEV")]
        vei_bev = 0,
        [Description("MERCHA6")]
        mercha6 = 1,
        [Description("VEI DOOR")]
        vei_door = 2
    }

    public enum creditHandlerClientTypes 
    {
        None = 0,
        TradeShow = 1,
        USAT = 2,
        Heartland = 3,
        Swipe = 4,
        Adaria = 5,
        Apriva = 6
    }

    public enum fingerprintScannerTypes
    {
        None = 0,
        DP4500 = 1
    }

    public enum magneticStripeReaderTypes
    {
        None = 0,
        IngenicoUC285 = 1,
        IngenicoSelf = 2
    }

    public enum barcodeScannerTypes
    {
        None = 0,
        Motorola = 1,
        NewlandFM430 = 2,
        Jadak = 3
    }

    public enum printerTypes
    {
        None = 0,
        Epson = 1
    }

    public enum rfidReaderTypes
    {
        None = 0,
        PcProxPlus = 1,
    }

    public enum scaleTypes
    {
        None = 0,
        MettlerToledo = 1
    }

    public enum sensorBoardTypes
    {
        None = 0,
        VE1015234 = 1
    }

    public enum nayaxTerminalTypes
    {
        None = 0,
        VPOS = 1
    }

    public enum tieredPricingTypes 
    {
        None = 0,
        Fee = 1,
        Discount = 2
    }

    public enum tieredPricingFeeTypes
    {
        /// <summary>
        /// With no None member, 0 and default(tieredPricingFeeTypes) are Percentage.
        /// </summary>
        Percentage = 0,
        Fixed = 1
    }

    public enum heartlandApiTypes
    {
        Production = 0
        ,Testing = 1
    }

    public enum loyaltyClientTypes
    {
        None = 0,
        TradeShow = 1,
        USATMoreCard = 2,
        MoreCard = 3,
        BiteBucks = 4,
        Volante = 5,
        TalveNo = 6
    }

    public enum themeTypes
    {
        Default = 0,
        TalveNo = 1,
        MMR = 2,
        CastlesCoke = 3,
        Hyatt = 4,
        IHG = 5,
        Hilton = 6,
        Marriott = 7,
        Legacy = 8,
        Market24 = 9,
        BiteBucks = 10,
        Epic = 11,
        Egov = 12
    }

    public enum coffeeMachineTypes
    {
        None = 0,
        Evoca = 1
    }

    public enum defaultLanguages 
    {
        /// <summary>
        /// Select takes 0, so default(defaultLanguages) is Select rather than a language.
        /// </summary>
        Select = 0,
        English = 1,
        French = 2,
        Spanish = 3
    }

    public enum cameraDisplayOptions
    {
        /// <summary>
        /// Enabled is 0, so default(cameraDisplayOptions) is Enabled.
        /// </summary>
        Enabled = 0,
        Disabled = 1,
        CancelledCartOnly = 2
    }
}
