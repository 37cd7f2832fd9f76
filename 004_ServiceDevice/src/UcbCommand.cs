/*
 * Base for board commands, holding a response buffer, a parameter array, a wait handle, a timeout
 * and a name. Initialize, SetResponse and Complete have empty bodies, GetAcknowledgement returns
 * null, GetTimeout returns Timeout, and SetParams stores the array and always returns true.
 */
using Service.Device.Helpers;
using System.Threading;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using NLog;

namespace Service.Device
{
  public abstract class UcbCommand
  {
    public Logger ucbLogger = NLog.LogManager.GetLogger("ucbLog");
    protected byte[] response;
    protected object[] objParams;
    protected AutoResetEvent commandTimeout;
    
    public int Timeout { get; set; }
    public string Name { get; set; }

    public void Initialize()
    {
    }

    public void SetResponse(byte[] response)
    {
    }

    public void Complete(bool success)
    {
    }

    public byte[] GetAcknowledgement()
    {
      return null;
    }

    public int GetTimeout()
    {
      return Timeout;
    }

    public bool SetParams(object[] objParams)
    {
      this.objParams = objParams;
      return true;
    }
  }
}
