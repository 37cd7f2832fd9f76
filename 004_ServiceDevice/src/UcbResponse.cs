/*
 * Plain IUcbResponse implementation that keeps Response in an auto-property.
 */
namespace Service.Device
{
    public  class UcbResponse: IUcbResponse
    {
        public string Response { get; set; }
    }
}
