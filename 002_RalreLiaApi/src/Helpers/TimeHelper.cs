/*
 * Estimates the server's current time by adding the server-minus-client offset recorded at login
 * to the client clock. InitServerAndClientTime must run first; otherwise both login times are
 * DateTime.MinValue and the offset is zero.
 */
using System;

namespace RalreLia.Api.Helpers
{
    public class TimeHelper
    {
        public DateTime ServerTimeAtLogin { get; set; }
        public DateTime ClientTimeAtLogin { get; set; }

        /// <summary>
        /// Example: server 10:05 and client 10:00 at login give a +5 minute offset, so a client
        /// time of 11:00 reports 11:05.
        /// </summary>
        public DateTime GetServerTimeNow()
        {
            try
            {
                var serverTimeNow = DateTime.Now;
                var diff = ServerTimeAtLogin - ClientTimeAtLogin;
                return serverTimeNow.Add(diff);
            }
            catch
            {
                return DateTime.Now;
            }
        }

        public void InitServerAndClientTime(string serverTime)
        {
            try
            {
                ClientTimeAtLogin = DateTime.Now;
                // An unparseable server time falls back to the client time, which gives a zero
                // offset.
                if (!DateTime.TryParse(serverTime, out var sd))
                    sd = ClientTimeAtLogin;
                ServerTimeAtLogin = sd;
            }
            catch
            {
                ServerTimeAtLogin = DateTime.Now;
            }
        }
    }
}
