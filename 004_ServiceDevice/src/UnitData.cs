using System.Drawing;

namespace Service.Device
{
    /// <summary>
    /// Json Convert Class : Save Unit Data -
    /// </summary>
    public class UnitData
    {
        /// <summary>
        /// Gets or sets attribute value : Manufacture
        /// </summary>
        public string MANUFACTURE { get; set; }

        /// <summary>
        /// Gets or sets attribute value : Device
        /// </summary>
        public string DEVICE { get; set; }

        /// <summary>
        /// Gets or sets attribute value : UnitSerialNumber
        /// </summary>
        public string UNIT_SERIAL_NUMBER { get; set; }

        /// <summary>
        /// Gets or sets attribute value : RAM Size
        /// </summary>
        public string RAM_SIZE { get; set; }

        /// <summary>
        /// Gets or sets attribute value : Flash Size
        /// </summary>
        public string FLASH_SIZE { get; set; }

        /// <summary>
        /// Gets or sets attribute value : Digitizer version
        /// </summary>
        public string DIGITIZER_VERSION { get; set; }

        /// <summary>
        /// Gets or sets attribute value : SecurityModuleVersion
        /// </summary>
        public string SECURITY_MODULE_VERSION { get; set; }

        /// <summary>
        /// Gets or sets attribute value : OSVersion
        /// </summary>
        public string OS_VERSION { get; set; }

        /// <summary>
        /// Gets or sets attribute value : ApplicationVersion
        /// </summary>
        public string APPLICATION_VERSION { get; set; }

        /// <summary>
        /// Gets or sets attribute value : EFT Loader Version
        /// </summary>
        public string EFTL_VERSION { get; set; }

        /// <summary>
        /// Gets or sets attribute value : EFT PClient Version
        /// </summary>
        public string EFTP_VERSION { get; set; }

        /// <summary>
        /// Gets or sets attribute value : Manufacturing Serial Number
        /// </summary>
        public string MANUFACTURING_SERIAL_NUMBER { get; set; }

        /// <summary>
        /// Gets or sets attribute value : Kernel Type
        /// </summary>
        public string EMV_DC_KERNEL_TYPE { get; set; }

        /// <summary>
        /// Gets or sets attribute value : Kernel Type
        /// </summary>
        public string EMV_ENGINE_KERNEL_TYPE { get; set; }

        /// <summary>
        /// Gets or sets attribute value : CLESS Kernel Type Discover
        /// </summary>
        public string CLESS_DISCOVER_KERNEL_TYPE { get; set; }

        /// <summary>
        /// Gets or sets attribute value : CLESS Kernel Type ExpressPay V3
        /// </summary>
        public string CLESS_EXPRESSPAY_V3_KERNEL_TYPE { get; set; }

        /// <summary>
        /// Gets or sets attribute value : CLESS Kernel Type ExpressPay V2
        /// </summary>
        public string CLESS_EXPRESSPAY_V2_KERNEL_TYPE { get; set; }

        /// <summary>
        /// Gets or sets attribute value : CLESS Kernel Type PayPass v3
        /// </summary>
        public string CLESS_PAYPASS_V3_KERNEL_TYPE { get; set; }

        /// <summary>
        /// Gets or sets attribute value : CLESS AppType PayPass v3
        /// </summary>
        public string CLESS_PAYPASS_V3_APP_TYPE { get; set; }

        /// <summary>
        /// Gets or sets attribute value : CLESS Kernel Type Visa PayWave
        /// </summary>
        public string CLESS_VISA_PAYWAVE_KERNEL_TYPE { get; set; }

        /// <summary>
        /// Gets or sets attribute value : CLESS Kernel Type Interac Flash
        /// </summary>
        public string CLESS_INTERAC_KERNEL_TYPE { get; set; }
    }
}
