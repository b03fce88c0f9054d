/*
 * Stream helpers: an async copy that reports the running byte total, supports cancellation and
 * closes the source when no chunk arrives within an optional timeout, plus a synchronous read of
 * the rest of a stream into one array.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;

namespace RalreLia.Wpf.Extensions
{
#nullable disable

    public static class StreamExtensions
    {
        public static async Task CopyToAsync(this Stream source, Stream destination, Action<long> progress, System.Threading.CancellationToken cancellationToken = default, TimeSpan timeout = default, int bufferSize = 4096)
        {
            Timer timeoutTimer = null;
            byte[] buffer = new byte[bufferSize];
            int bytesRead;
            long totalRead = 0;
            // A zero or negative timeout leaves the timer null, so no inactivity limit applies.
            if (timeout > TimeSpan.Zero)
            {
                timeoutTimer = new Timer(timeout.TotalMilliseconds);
                timeoutTimer.Elapsed += (s, e) =>
                {
                    timeoutTimer.Dispose();
                    // Closing the source is how the timeout stops a read that has stalled.
                    source.Close();
                };
                timeoutTimer.Start();
            }

            cancellationToken.Register(() => timeoutTimer?.Dispose());

            while ((bytesRead = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
            {
                // Setting Interval restarts the countdown, so the timeout limits the time between
                // chunks, not the whole copy.
                if (timeoutTimer != null)
                    timeoutTimer.Interval = timeout.TotalMilliseconds;

                // Check if the operation was cancelled
                cancellationToken.ThrowIfCancellationRequested();

                await destination.WriteAsync(buffer, 0, bytesRead, cancellationToken);

                cancellationToken.ThrowIfCancellationRequested();

                totalRead += bytesRead;
                // Progress gets the running total, for example 4096 and then 8192 after two full
                // reads, not each chunk's size.
                progress?.Invoke(totalRead);
            }
        }

        public static byte[] ReadAllBytes(this Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            using var memoryStream = new MemoryStream();
            byte[] buffer = new byte[4096];
            int bytesRead;

            while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                memoryStream.Write(buffer, 0, bytesRead);
            }

            return memoryStream.ToArray();
        }
    }
}
