/*
 * Captures Unity log messages through Application.logMessageReceived and appends each one as a
 * line to rotating text files in a Logs directory, using the StorageService from the Container. It
 * also keeps recent entries in an in-memory queue. OnEnable and OnDisable pair the subscription,
 * so no callback arrives while the component is disabled. AddLog picks the target file by file
 * count and size and formats the line with or without a stack trace depending on isDebug. It then
 * appends the line and trims the queue; LogFormat wipes both the queue and the directory.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;
using Or.DI;
using Brirezo.Services;

namespace Brirezo.Core
{
    public class Logger : MonoBehaviour
    {
        /// <summary>
        /// Cap on in-memory entries; zero or a negative value turns off trimming in AddLog.
        /// </summary>
        [SerializeField]
        private int m_maxLogCount = 1000;

        [SerializeField]
        private int m_maxFileCount = 10;

        /// <summary>
        /// Size limit per file in bytes (8 * 1024 = 8192); a file at or above it is no longer
        /// picked for appending while the directory holds fewer than m_maxFileCount files.
        /// </summary>
        [SerializeField]
        private long m_maxFileSize = 8 * 1024;

        /// <summary>
        /// When false, plain LogType.Log messages are dropped, and the other types are written
        /// without stack traces.
        /// </summary>
        public bool isDebug = true;
        public string path;
        string m_fileName;

        public LogData[] GetLogData()
        {
            // Returns a copy of the queue, oldest entry first.
            return m_logQueue.ToArray();
        }

        Queue<LogData> m_logQueue;
        void Awake()
        {
            m_logQueue = new Queue<LogData>();
            // An empty path means the app's persistent data folder; either way "/Logs" is appended
            // and the directory is created if absent, so AddLog can list it.
            if (string.IsNullOrEmpty(path))
            {
                path = Application.persistentDataPath + "/Logs";
            }
            else
            {
                path = path + "/Logs";
            }

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        void OnEnable()
        {
            Application.logMessageReceived += LogCallBack;
        }

        void OnDisable()
        {
            Application.logMessageReceived -= LogCallBack;
        }

        LogData m_selectedLogData;

        void LogCallBack(string condition, string stackTrace, LogType type)
        {
            // The stack trace Unity passes in is replaced by one captured here with file info, so
            // it starts at this callback; the timestamp is the local time of the callback.
            stackTrace = string.Empty;
            var trace = new System.Diagnostics.StackTrace(true);
            stackTrace = trace.ToString();
            AddLog(new LogData(condition, stackTrace, System.DateTime.Now.ToString(), type));
        }

        void AddLog(LogData item)
        {
            if (!isDebug && item.type == LogType.Log)
            {
                //Debugフラグがfalseならlogは処理しない
                return;
            }
            //First initialize the DirectoryInfo object  
            StorageService storageService = Or.DI.Container.Get<StorageService>();
            DirectoryInfo directoryInfo = new DirectoryInfo(path);
            // An empty directory gives BrirezoLog1.txt. With fewer than m_maxFileCount files, the
            // first file under m_maxFileSize is reused, otherwise a new name numbered count + 1 is
            // used, so three full files lead to BrirezoLog4.txt.
            if (directoryInfo.GetFiles().Count() == 0)
            {
                m_fileName = "BrirezoLog1" + ".txt";
            }
            else
            if (directoryInfo.GetFiles().Count() < m_maxFileCount)
            {
                foreach (var FInfo in directoryInfo.GetFiles())
                {
                    if (FInfo.Length < m_maxFileSize)
                    {
                        m_fileName = FInfo.FullName;
                        break;
                    }
                    else
                    {
                        m_fileName = "BrirezoLog" + (directoryInfo.GetFiles().Count() + 1) + ".txt";
                    }
                }
            }
            else
            {
                //ファイル数が最大な場合最古のファイルを削除
                for (int i = m_maxFileCount + 1; i < directoryInfo.GetFiles().Count(); i++)
                {
                    // Deletes the numbered files from m_maxFileCount + 1 up to one below the
                    // current file count.
                    storageService.DeleteFile(path, "BrirezoLog" + i + ".txt");
                }
                // The loop keeps in tempFile the file with the earliest last-write time seen so
                // far, starting from the entry at index 1. When index reaches m_maxFileCount, that
                // file is deleted and its name is reused, so the oldest log gets rewritten.
                int index = 1;
                int compare = 0;
                string tempFile = null;
                foreach (var FInfo in directoryInfo.GetFiles())
                {
                    m_fileName = FInfo.Name;
                    if(index == 1)
                    {
                        tempFile = directoryInfo.GetFiles()[index].Name;
                    }
                    if (!string.IsNullOrEmpty(tempFile))
                    {
                        compare = System.DateTime.Compare(File.GetLastWriteTime(path+"/"+ tempFile),File.GetLastWriteTime(path + "/" + m_fileName));
                        if (compare != -1)
                        {
                            tempFile = m_fileName;
                        }
                    }
                    if (index >= m_maxFileCount)
                    {
                        //最大数を超えたらファイルを削除し保存
                        m_fileName = tempFile;
                        storageService.DeleteFile(path, m_fileName);
                        break;
                    }
                    index++;
                }
            }

            // Each line holds Time, Type and Message, plus StackTrace only in debug mode.
            string saveMessage = null;
            if (isDebug)
            {
                //デバッグ時はStackTraceを付ける
                saveMessage = "Time:" + item.dateTime + " Type:" + item.type + " Message:" + item.condition + " StackTrace:" + item.stackTrace;
            }
            else
            {
                saveMessage = "Time:" + item.dateTime + " Type:" + item.type + " Message:" + item.condition;
            }
            storageService.AppendWriteText(path, m_fileName, saveMessage);

            m_logQueue.Enqueue(item);
            // Trimming runs while the count is at least the cap, so after each add the queue holds
            // at most m_maxLogCount - 1 entries; with the default of 1000 it settles at 999.
            while (0 < m_maxLogCount && m_maxLogCount <= m_logQueue.Count)
            {
                m_logQueue.Dequeue();
            }
        }
        public void LogFormat()
        {
            // Does nothing when path is empty; otherwise it clears the queue and deletes every
            // file in the log directory.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            StorageService storageService = Or.DI.Container.Get<StorageService>();
            m_logQueue.Clear();
            DirectoryInfo directoryInfo = new DirectoryInfo(path);
            foreach (var FInfo in directoryInfo.GetFiles())
            {
                storageService.DeleteFile(path, FInfo.Name);
            }
        }
        public void LogFlush()
        {
        }
        /// <summary>
        /// The path parameter shadows the field, so the read goes to whatever directory the caller
        /// passes.
        /// </summary>
        public string LogFileRead(string path, string fileName)
        {
            StorageService storageService = Or.DI.Container.Get<StorageService>();
            return storageService.ReadText(path, fileName);
        }

        /// <summary>
        /// Read-only record of one log message; dateTime holds the formatted string built in
        /// LogCallBack.
        /// </summary>
        public class LogData
        {
            public readonly string condition;
            public readonly string stackTrace;
            public readonly string dateTime;
            public readonly LogType type;

            public LogData(string condition, string stackTrace, string dateTime, LogType type)
            {
                this.condition = condition;
                this.stackTrace = stackTrace;
                this.dateTime = dateTime;
                this.type = type;
            }
        }
    }
}
