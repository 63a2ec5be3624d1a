/*
 * Checks the shared logger against the day's file under Logs. The first test writes a UI entry and
 * an RF entry tagged with a unique marker and finds each by pattern. The second test swaps that
 * file for a folder so that every append fails, and requires logging to return within ten seconds.
 */
using System.Text.RegularExpressions;
using Alrator.JALVOMEX.Core.Utils;
using Xunit;

namespace Alrator.JALVOMEX.Core.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void UiAndRfLinesGoToTheDaysFileUnderLogs()
        {
            // A fresh marker per run keeps the patterns from matching lines that other runs left
            // in the same day's file.
            var marker = Guid.NewGuid().ToString("N");
            Logger.LogAction($"Step {marker}", "a", "b");
            Logger.LogRfResult($"RfCall{marker}", 7);

            var now = DateTime.Now;
            var lines = File.ReadAllLines(Path.Combine("Logs", $"{now.Year}_{now.Month}_{now.Day}"));
            Assert.Contains(lines, l => Regex.IsMatch(l, $@"^[\d-]+ UI: \d* Step {marker}: \[a, b\]$"));
            Assert.Contains(lines, l => Regex.IsMatch(l, $@"^[\d-]+ RF: \d* RfCall{marker}: 7$"));
        }

        [Fact]
        public async Task LoggingGivesUpOnAFileThatCannotBeWritten()
        {
            // Logging once first makes sure the day's file exists before it is moved aside.
            Logger.LogAction("Before");
            var now = DateTime.Now;
            var file = Path.Combine("Logs", $"{now.Year}_{now.Month}_{now.Day}");
            // A folder where the day's file should be: every append fails.
            File.Move(file, file + ".kept");
            Directory.CreateDirectory(file);
            try
            {
                // WaitAsync throws a TimeoutException after ten seconds, so the test fails if
                // LogAction does not return on a failing file.
                await Task.Run(() => Logger.LogAction("Blocked")).WaitAsync(TimeSpan.FromSeconds(10));
            }
            finally
            {
                Directory.Delete(file);
                File.Move(file + ".kept", file, true);
            }
        }
    }
}
