namespace CALMENO.Utility
{
    /// <summary>
    /// 日志类型
    /// </summary>
    public enum LogType
    {
        ERROR,
        WARN,
        Worker
    }
}
