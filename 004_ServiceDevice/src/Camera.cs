using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Service.Device
{
    /// <summary>
    /// Static class to host methods for Camera device factory and image handling
    /// </summary>
    public static class Camera
    {
        private const string serviceName = "Camera";
        /// <summary>
        /// Initialize new Emgu Capture Camera Object from provided settings
        /// </summary>
        /// <param name="configurationService">Service to check device configuration</param>
        /// <returns>New Camera object</returns>
        public static ICamera Factory(Configuration.IConfigurationService configurationService, IDeviceService deviceService)
        {
            ICamera newCamera = null;

            // Defaults are 360x640 when unset; the log prints height before width.
            var height = configurationService.GetValue(Configuration.Enums.SettingNames.DEVICES_CAMERAHEIGHT, 360);
            var width = configurationService.GetValue(Configuration.Enums.SettingNames.DEVICES_CAMERAWIDTH, 640);

            logger.Info($"{serviceName} loading config HxW {height}x{width}, selecting device");

            try
            {
                // A constructor failure falls back to MockCamera and raises an alert, so this
                // method never returns null.
                newCamera = new EmguCapture(width, height);                

            }
            catch(Exception e)
            {
                newCamera = new MockCamera();
                logger.Error(e, deviceService.CreateDeviceServiceAlert("DeviceAlert", "Camera Failure - Failed to initialize"));
            }

            return newCamera;
        }
        /// <summary>
        /// Returns a Hash value for the provided Image
        /// This function is essential to direct image comparisons.
        /// </summary>
        /// <param name="image">Image to convert to hash</param>
        /// <returns>Byte[] representing the hash</returns>
        public static byte[] ShaHash(this Image image)
        {
            // Hashes the bytes that ImageConverter produces, so two images count as equal only
            // when their encoded bytes match, not merely their pixels.
            SHA256 sha256Hash = SHA256.Create();

            byte[] finalImage = new byte[1];

            finalImage = (byte[])(new ImageConverter().ConvertTo(image, finalImage.GetType()));

            return sha256Hash.ComputeHash(finalImage);
        }
        /// <summary>
        /// Compares provided image attributes to determine equality
        /// </summary>
        /// <param name="imageA">Image 1 to be compared</param>
        /// <param name="imageB">Image 2 to be compared</param>
        /// <returns>Boolean value for if the two images are an exact match</returns>
        public static bool AreEqual(Image imageA, Image imageB)
        {
            // Size checks first, to skip hashing images that cannot match.
            if (imageA.Width != imageB.Width)
            {
                return false;
            }

            if (imageA.Height != imageB.Height)
            {
                return false;
            }

            var hashA = imageA.ShaHash();
            var hashB = imageB.ShaHash();

            // Both hashes are SHA-256, so they have equal length and indexing hashB is in range.
            if (hashA.Where((nextByte, index) => nextByte != hashB[index]).Any())
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// References a COM Interop library to gather a listing of device names for all connected WebCams
        /// </summary>
        /// <returns>List of Worded friendly names of all Devices conntected</returns>
        public static List<string> GetWebCameras()
        {
            List<string> ret = new List<string>();
            object capDevice = null;
            System.Runtime.InteropServices.ComTypes.IEnumMoniker enumMon = null;
            // Enumeration reads one moniker at a time into slot 0; the other slots are unused.
            System.Runtime.InteropServices.ComTypes.IMoniker[] devMon = new System.Runtime.InteropServices.ComTypes.IMoniker[100];
            int hr;

            try
            {
                Type systemDeviceEnumType = Type.GetTypeFromCLSID(SystemDeviceEnum);

                ICreateDevEnum sysDevEnum = (ICreateDevEnum)Activator.CreateInstance(systemDeviceEnumType);

                Guid videoInputDevice = VideoInputDevice;
                hr = sysDevEnum.CreateClassEnumerator(ref videoInputDevice, out enumMon, 0);

                if (enumMon != null)
                {
                    Guid strDarrTypeId = typeof(IPropertyBag).GUID;
                    // Next returns 0 (S_OK) while a device was fetched, so the loop ends when no
                    // more devices remain.
                    while (enumMon.Next(1, devMon, IntPtr.Zero) == 0)
                    {
                        devMon[0].BindToStorage(null, null, ref strDarrTypeId, out capDevice);
                        IPropertyBag bag = (IPropertyBag)capDevice;
                        object obj = "";
                        // The HRESULT is ignored; a device with no FriendlyName would add an empty
                        // string.
                        bag.Read("FriendlyName", ref obj, IntPtr.Zero);
                        ret.Add((string)obj);
                    }
                }
            }catch(Exception e)
            {
                logger.Error(e, "An unhandled exception has occurred");
            }
            finally
            {
                // Only the last bound property bag is released, because capDevice is overwritten
                // on each pass.
                if (capDevice != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(capDevice);
                    capDevice = null;
                }
                enumMon = null;
                devMon = null;
            }

            return ret;
        }

        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Contract for the ICreateDevEnum COM object
        /// </summary>
        [ComImport, Guid("29840822-5B84-11D0-BD3B-00A0C911CE86"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface ICreateDevEnum
        {
            /// <summary>
            /// PreserveSig returns the HRESULT as an int instead of throwing, so callers must check
            /// it themselves.
            /// </summary>
            [PreserveSig]
            int CreateClassEnumerator([In] ref Guid type, [Out] out System.Runtime.InteropServices.ComTypes.IEnumMoniker enumMoniker, [In] int flags);
        }
        /// <summary>
        /// Contract for the IPropertyBag COM object
        /// </summary>
        [ComImport, Guid("55272A00-42CB-11CE-8135-00AA004BB851"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        
        internal interface IPropertyBag
        {
            [PreserveSig]
            int Read([In, MarshalAs(UnmanagedType.LPWStr)] string propertyName, [In, Out, MarshalAs(UnmanagedType.Struct)] ref object pVar, [In] IntPtr pErrorLog);
            [PreserveSig]
            int Write([In, MarshalAs(UnmanagedType.LPWStr)] string propertyName, [In, MarshalAs(UnmanagedType.Struct)] ref object pVar);
        }
        /// <summary>
        /// ID of the Default System enumeration object
        /// </summary>
        internal static readonly Guid SystemDeviceEnum = new Guid(0x62BE5D10, 0x60EB, 0x11d0, 0xBD, 0x3B, 0x00, 0xA0, 0xC9, 0x11, 0xCE, 0x86);
        /// <summary>
        /// ID of system type for Video Streaming devices
        /// </summary>
        internal static readonly Guid VideoInputDevice = new Guid(0x860BB310, 0x5D01, 0x11d0, 0xBD, 0x3B, 0x00, 0xA0, 0xC9, 0x11, 0xCE, 0x86);
    }
}
