/*
 * Writes each Error and Exception log message, followed by its stack trace, to log/log.txt under
 * FileConfig.LocalPath, and ignores other log types. The handler is attached in Start and detached
 * in OnDestroy.
 */
using UnityEngine;
using System.IO;
using Framework;

namespace Core
{
    public class ErrorHandler : MonoBehaviour 
    {
        static string LogFilePath;

        void Start()
        {
            LogFilePath = FileConfig.LocalPath + "/log/log.txt";
            Application.logMessageReceived += OnLogMessage;
        }

        void OnDestroy()
        {
            Application.logMessageReceived -= OnLogMessage;
        }

        void OnLogMessage(string logString, string stackTrace, LogType type)
        {
            if (type == LogType.Exception || type == LogType.Error)
            {
                // The folder is made first because neither File write call creates missing
                // directories.
                FileUtil.CreateFileDirectory(LogFilePath);
                if (!File.Exists(LogFilePath))
                {
                    File.WriteAllText(LogFilePath, logString + "\n" + stackTrace + "\n");
                }
                else
                {
                    File.AppendAllText(LogFilePath, logString + "\n" + stackTrace + "\n");
                }
            }
        }

    }
}
