// Part of the stand-in for Telerik's spreadsheet format providers, written from the calls of
// 001_RalreLiaWpf: each import and export is given a time limit.
using System;
using System.Threading.Tasks;

namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders
{
    internal static class TimedWork
    {
        /// <summary>
        /// Runs the work and gives its result, or throws a TimeoutException once the limit has
        /// passed. The work's own exceptions come through unwrapped.
        /// </summary>
        internal static T Run<T>(Func<T> work, TimeSpan timeout)
        {
            Task<T> task = Task.Run(work);
            if (Task.WhenAny(task, Task.Delay(timeout)).GetAwaiter().GetResult() != task)
                throw new TimeoutException($"The spreadsheet did not finish within {timeout}.");

            return task.GetAwaiter().GetResult();
        }
    }
}
