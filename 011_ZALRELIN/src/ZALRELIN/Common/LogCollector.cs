using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ZALRELIN.UI.DataCollectUtil;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Collects the log lines, named values and step results of one subject (a device's connection):
    /// the values and steps go out as one usage record, the log lines are written to the log file
    /// when submitted. Data and log are kept until reset.
    /// </summary>
    public class LogCollector
    {
        /// <summary>
        /// The result of one step: its status (0 = done) and what was said about it.
        /// </summary>
        public class StepInfo
        {
            public string step;
            public int status;
            public string info;
        }

        private readonly string logPath;
        private readonly StringBuilder log = new StringBuilder();
        private readonly List<KeyValuePair<string, string>> datas = new List<KeyValuePair<string, string>>();
        private readonly List<StepInfo> steps = new List<StepInfo>();
        private readonly object locker = new object();

        public LogCollector(string logPath)
        {
            this.logPath = logPath;
        }

        public void Log(LogLevel level, string line)
        {
            Loger.WriteLine(line, level);
            lock (locker)
            {
                log.AppendFormat("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, level, line).AppendLine();
            }
        }

        public void Log(LogLevel level, string[] lines)
        {
            foreach (string line in lines)
            {
                Log(level, line);
            }
        }

        public void LogInfo(string line)
        {
            Log(LogLevel.Info, line);
        }

        public void LogError(string line)
        {
            Log(LogLevel.Error, line);
        }

        /// <summary>
        /// Sets a value; a key keeps the place it was first set at.
        /// </summary>
        public void SetDataValue(string key, string value)
        {
            lock (locker)
            {
                int index = datas.FindIndex(pair => pair.Key == key);
                if (index >= 0)
                {
                    datas[index] = new KeyValuePair<string, string>(key, value);
                }
                else
                {
                    datas.Add(new KeyValuePair<string, string>(key, value));
                }
            }
        }

        public void SetDataValue(Enum key, string value)
        {
            SetDataValue(key.ToString(), value);
        }

        /// <summary>
        /// The value set under key, or an empty string.
        /// </summary>
        public string GetDataValue(string key)
        {
            lock (locker)
            {
                foreach (KeyValuePair<string, string> pair in datas)
                {
                    if (pair.Key == key)
                    {
                        return pair.Value;
                    }
                }
            }
            return string.Empty;
        }

        public void SetStepInfo(string step, int status, string info)
        {
            lock (locker)
            {
                StepInfo stepInfo = FindStepInfo(step);
                if (stepInfo == null)
                {
                    stepInfo = new StepInfo { step = step };
                    steps.Add(stepInfo);
                }
                stepInfo.status = status;
                stepInfo.info = info ?? string.Empty;
            }
            Log(LogLevel.Info, string.Format("{0} : {1}, {2}", step, status, info));
        }

        public void SetStepInfo(Enum step, int status, string info)
        {
            SetStepInfo(step.ToString(), status, info);
        }

        public StepInfo FindStepInfo(string step)
        {
            lock (locker)
            {
                return steps.Find(s => s.step == step);
            }
        }

        /// <summary>
        /// Forgets the values and steps.
        /// </summary>
        public void ResetData()
        {
            lock (locker)
            {
                datas.Clear();
                steps.Clear();
            }
        }

        /// <summary>
        /// Forgets the log lines not yet written.
        /// </summary>
        public void ResetLog()
        {
            lock (locker)
            {
                log.Length = 0;
            }
        }

        /// <summary>
        /// Sends the values and steps as the record name: queued, or at once (as the program exits).
        /// A step's value is its status and its info.
        /// </summary>
        public void SubmitCollectData(string name, bool submitRightNow)
        {
            CollectDataBase data = new CollectDataBase();
            lock (locker)
            {
                foreach (KeyValuePair<string, string> pair in datas)
                {
                    data.Append(pair.Key, pair.Value);
                }
                foreach (StepInfo step in steps)
                {
                    data.Append(step.step, string.Format("{0}:{1}", step.status, step.info));
                }
            }

            if (submitRightNow)
            {
                DataCollectorHelper.SubmitDataCollector(name, data);
            }
            else
            {
                DataCollectorHelper.WAFCollectData(name, data);
            }
        }

        /// <summary>
        /// Appends the log lines to the log file and forgets them.
        /// </summary>
        public void SubmitLogFile()
        {
            lock (locker)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(logPath));
                    File.AppendAllText(logPath, log.ToString());
                    log.Length = 0;
                }
                catch (Exception ex)
                {
                    Loger.WriteLine("LogCollector.SubmitLogFile", ex);
                }
            }
        }
    }
}
