/// <summary>
/// Buffers log entries in a memory logger constructed with 500 and forwards each level method to
/// it. Every method carries Conditional("LOG"), so calls to these methods are dropped when the LOG
/// symbol is not defined. ExportToFile moves the buffered entries into a file logger named by the
/// constructor argument; its cast holds because the constructor always assigns a MemoryLogger.
/// </summary>
sealed class GameLogger
{
    private readonly BitFactory.Logging.Logger log;
    private readonly string name;

    public GameLogger(string logname)
    {
        this.name = logname;
        this.log = new BitFactory.Logging.MemoryLogger(500);
    }

    [System.Diagnostics.Conditional("LOG")]
    public void LogWarning(object value)
    {
        this.log.LogWarning(value);
    }

    [System.Diagnostics.Conditional("LOG")]
    public void LogStatus(object value)
    {
        this.log.LogStatus(value);
    }

    [System.Diagnostics.Conditional("LOG")]
    public void LogInfo(object value)
    {
        this.log.LogInfo(value);
    }

    [System.Diagnostics.Conditional("LOG")]
    public void LogFatal(object value)
    {
        this.log.LogFatal(value);
    }
    [System.Diagnostics.Conditional("LOG")]
    public void LogError(object value)
    {
        this.log.LogError(value);
    }

    [System.Diagnostics.Conditional("LOG")]
    public void ExportToFile()
    {
        BitFactory.Logging.FileLogger newlog = new BitFactory.Logging.FileLogger(this.name);
        ((BitFactory.Logging.MemoryLogger)this.log).TransferTo(newlog);
    }
}
