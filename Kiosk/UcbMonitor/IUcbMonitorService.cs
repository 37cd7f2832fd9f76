namespace Service.UcbMonitor
{
    /// <summary>
    /// The vending controller's monitor. The middleware takes one and uses none of its members;
    /// no class in this program implements it.
    /// </summary>
    public interface IUcbMonitorService
    {
    }
}
