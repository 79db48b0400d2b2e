// Stand-in for UnityEngine.Debug and Application: the log goes to standard error; the save folder comes from an environment variable.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType
    {
        Warning = 2,
    }

    public enum StackTraceLogType
    {
        ScriptOnly = 1,
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    public static class Application
    {
        /// <summary>The environment variable that names the folder for save files.</summary>
        public const string SaveFolderVariable = "EVO_SAVE_DIR";

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(SaveFolderVariable);
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".evo", "saves");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Ignores both arguments in this stub. Unity sets here how much stack trace its log keeps
        /// for messages of that type.
        /// </summary>
        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType)
        {
        }
    }

    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        German = 15,
        Russian = 30,
    }
}
