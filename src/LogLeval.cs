/// <summary>
/// DebugConsole channel numbers as GlobalPath names them (LogWarn's channel is 3).
/// </summary>
public enum LogLeval
{
    Leval_Warning = 3,
}
