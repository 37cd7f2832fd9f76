/*
 * Holds a single settable Response string.
 */
namespace Service.Device
{
    public interface IUcbResponse
    {
        string Response { get; set; }
    }
}
