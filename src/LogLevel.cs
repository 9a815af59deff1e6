/// <summary>
/// DebugConsole channel numbers (LogError's channel is 2, LogWarn's is 3).
/// </summary>
public enum LogLevel
{
    LOG_LEVEL_ERROR = 2,
    LOG_LEVEL_WARNING = 3,
}
