namespace Melmevan.Forms
{
    /// <summary>
    /// GetDpiForMonitorで取得するDPIの種類(MONITOR_DPI_TYPE)
    /// </summary>
    public enum DpiType
    {
        Effective = 0,
        Angular = 1,
        Raw = 2,
    }
}
