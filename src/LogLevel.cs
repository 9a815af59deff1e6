/// <summary>
/// DebugConsole channel numbers as the refresh and grid code names them (LogError's channel is 2).
/// </summary>
public enum LogLevel
{
    LOG_LEVEL_ERROR = 2,
}
