/*
 * Appends timestamped lines to one log file under Logs, named by the date of the first write. UI
 * actions get the UI prefix, and RF calls and results get the RF prefix. Each line starts with the
 * current Task id, which prints as empty outside a task.
 */
namespace Alrator.JALVOMEX.Core.Utils
{
    public static class Logger
    {
        /// <summary>
        /// Set on the first write and reused from then on, because it is never reset, so logging
        /// past midnight stays in the earlier day's file.
        /// </summary>
        private static string _file = "";

        public static void LogAction(string step, params string[] data)
        {
            var dataToStr = string.Join(", ", data);
            // LogAction("Save", "a", "b") inside task 7 logs "7 Save: [a, b]"; with no data the
            // brackets are left off.
            var logText = $"{Task.CurrentId} {step}";
            if (!string.IsNullOrEmpty(dataToStr))
            {
                logText += $": [{dataToStr}]";
            }

            WriteToFile("UI", logText);
        }
        public static void LogRfCall(string function)
        {
            var logText = $"{Task.CurrentId} {function}";

            WriteToFile("RF", logText);
        }
        public static void LogRfCall(string function, string data)
        {
            var logText = $"{Task.CurrentId} {function}: {data}";

            WriteToFile("RF", logText);
        }
        public static void LogRfResult(string function, int result)
        {
            var logText = $"{Task.CurrentId} {function}: {result}";

            WriteToFile("RF", logText);
        }
        public static void LogRfResult(string function, string result)
        {
            var logText = $"{Task.CurrentId} {function}: {result}";

            WriteToFile("RF", logText);
        }

        private static void WriteToFile(string prefix, string logText)
        {
            var now = DateTime.Now;
            if (string.IsNullOrEmpty(_file))
            {
                // Year, month and day are written without zero-padding, so month 3 and day 5 give
                // a name ending in _3_5, with no file extension.
                _file = Path.Combine("Logs", $"{now.Year}_{now.Month}_{now.Day}");
                if (!Directory.Exists("Logs"))
                {
                    Directory.CreateDirectory("Logs");
                }
            }
            // The timestamp comes from the time captured at the start of this call, not from when
            // a retry finally succeeds.
            var time = now.ToString("yyyy-MM-dd-HH-mm-ss");

            bool isWritten = false;
            // This retries every 50 ms for about a second, then drops the line, so a file that can't
            // be written doesn't block the caller for good.
            for (var attempt = 0; !isWritten && attempt < 20; attempt++)
            {
                try
                {
                    File.AppendAllText(_file, $"{time} {prefix}: {logText}\n");
                    isWritten = true;
                }
                catch
                {
                    Thread.Sleep(50);
                }
            }
        }
    }
}
