using System;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// The program's log. Every form writes one line with a time stamp to the log file in the user
/// data folder and keeps it for the crash report of this run.
/// </summary>
static class Logger
{
    private const string LOG_FILE_NAME = "Snippets.log";

    private static readonly object _sync = new object();
    private static readonly StringBuilder _report = new StringBuilder();

    public static void Log(string format, params object[] args)
    {
        string line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} {1}", DateTime.Now, FormatMessage(format, args));
        lock (_sync)
        {
            _report.AppendLine(line);
            try
            {
                File.AppendAllText(Path.Combine(AppPaths.GetUserDataFolder(), LOG_FILE_NAME), line + Environment.NewLine);
            }
            catch (IOException)
            {
                // The report keeps the line when the file is locked or the disk is full.
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }

    public static void Log(object value)
    {
        Log("{0}", value);
    }

    public static void Write(string format, params object[] args) { Log(format, args); }
    public static void Write(object value) { Log(value); }
    public static void WriteLine(string format, params object[] args) { Log(format, args); }
    public static void DebugText(string format, params object[] args) { Log(format, args); }
    public static void DebugText(object value) { Log(value); }
    public static void Debug(string format, params object[] args) { Log(format, args); }
    public static void Info(string format, params object[] args) { Log(format, args); }
    public static void Error(string format, params object[] args) { Log(format, args); }
    public static void Error(object value) { Log(value); }
    public static void LogError(string format, params object[] args) { Log(format, args); }
    public static void LogWarning(string format, params object[] args) { Log(format, args); }
    public static void bau(string format, params object[] args) { Log(format, args); }

    /// <summary>
    /// Everything logged since the program started.
    /// </summary>
    public static string GetReport()
    {
        lock (_sync)
        {
            return _report.ToString();
        }
    }

    /// <summary>
    /// Callers pass exceptions and values beside texts that have no placeholder for them; those
    /// are appended, so nothing handed to the log is lost.
    /// </summary>
    private static string FormatMessage(string format, object[] args)
    {
        if (args == null || args.Length == 0) return format;
        if (format != null && format.Contains("{0"))
        {
            try
            {
                return string.Format(CultureInfo.InvariantCulture, format, args);
            }
            catch (FormatException)
            {
            }
        }
        return format + " " + string.Join(" ", args);
    }
}
