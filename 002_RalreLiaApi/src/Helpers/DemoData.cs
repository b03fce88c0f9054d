/*
 * Generates random demo links between migrations, devices and apps. For each migration,
 * WeightedUserAppLinks draws a device count, and for each device it draws an app count. It then
 * picks apps by cumulative weight with no repeats per device and gives each link a random
 * last-used date within about the past six months. All helpers share one static Random. Every
 * weighted pick uses the same rule: a seed from Random.Next(max) selects the first cumulative key
 * that is at least the seed.
 */
using System;
using System.Collections.Generic;
using RalreLia.Shared.Extensions;

namespace RalreLia.Api.Helpers
{
    public static class DemoData
    {
        private static readonly Random Random = new Random();

        public class DemoUserAppLinks
        {
            public int MigrationId { get; set; }
            public int AppId { get; set; }
            public int DeviceId { get; set; }
            public DateTime AppLastUsedDate { get; set; }
        }
        
        /// <summary>
        /// appWeights is read by index alongside appIds, so it must be at least as long. A zero
        /// weight repeats a cumulative key, which makes SortedList.Add throw. When a device asks
        /// for more apps than remain unpicked, max becomes 0, the list is empty, and those extra
        /// draws add nothing.
        /// </summary>
        public static List<DemoUserAppLinks> WeightedUserAppLinks(List<int> migrationIds, List<int> deviceIds, List<int> appIds, List<int> appWeights, int appsPerUser)
        {
            var app = new List<DemoUserAppLinks>();

            var startDate = DateTime.Now.AddMonths(-6);
            // Days between six months ago and today; each date is the start plus 0 to days-1 whole
            // days and keeps the start's time of day.
            var days = (DateTime.Today - startDate).Days;

            foreach (var migrationId in migrationIds)
            {
                var deviceNum = GetNumOfDevices();
                for (int i = 0; i < deviceNum; i++)
                {
                    var deviceId = deviceIds.GetRandom();
                    var numOfApps = GetNumberOfApps(appsPerUser);
                    // Created per device, so one app can appear on several devices of a migration
                    // but only once per device.
                    var noDuplicates = new HashSet<int>();
                    for (int j = 0; j < numOfApps; j++)
                    {
                        var appList = GetAppsSortedList(appIds, appWeights, noDuplicates, out var max);
                        // Example: weights 5, 3 and 2 give keys 5, 8 and 10 with max 10; seeds 0–5
                        // choose the first app, 6–8 the second and 9 the third.
                        var seed = Random.Next(max);
                        foreach (var key in appList.Keys)
                        {
                            if (seed <= key)
                            {
                                var id = appList[key];
                                noDuplicates.Add(id);
                                app.Add(new DemoUserAppLinks
                                {
                                    MigrationId = migrationId,
                                    AppId = id,
                                    DeviceId = deviceId,
                                    AppLastUsedDate = startDate.AddDays(Random.Next(days)),
                                });
                                break;
                            }
                        }
                    }
                }
            }

            return app;
        }

        /// <summary>
        /// Box–Muller transform: two uniform values become a standard normal draw, which is scaled
        /// to a standard deviation of 25 around avgApps, truncated to int and floored at 1.
        /// Subtracting from 1.0 keeps each value in (0, 1], so the logarithm is defined.
        /// </summary>
        private static int GetNumberOfApps(int avgApps)
        {
            double Random1 = 1.0 - Random.NextDouble();
            double Random2 = 1.0 - Random.NextDouble();
            double randStdNormal = Math.Sqrt(-2.0 * Math.Log(Random1)) *
                                   Math.Sin(2.0 * Math.PI * Random2);

            var num = avgApps + (25.0 * randStdNormal);
            if (num < 1)
            {
                return 1;
            }

            return (int)num;
        }

        /// <summary>
        /// Keys are running totals of the weights of apps not in ignore, each mapped to its app id;
        /// max is the final total.
        /// </summary>
        private static SortedList<int, int> GetAppsSortedList(List<int> appIds, List<int> appWeights, HashSet<int> ignore, out int max)
        {
            var list = new SortedList<int, int>();
            var count = 0;
            for (var j = 0; j < appIds.Count; j++)
            {
                var appId = appIds[j];
                if (ignore.Contains(appId))
                {
                    continue;
                }

                count += appWeights[j];
                list.Add(count, appIds[j]);
            }

            max = count;
            return list;
        }

        private static int GetNumOfDevices()
        {
            var sortedList = new SortedList<int, int>
            {
                { 20, 1 },
                { 25, 2 },
                { 28, 3 },
                { 29, 4 }
            };

            // Seeds run from 0 to 28, so 0–20 give one device, 21–25 give two and 26–28 give
            // three.
            var seed = Random.Next(29);
            foreach (var key in sortedList.Keys)
            {
                if (seed <= key)
                {
                    return sortedList[key];
                }
            }

            return 1;
        }
        
        /// <summary>
        /// max is the last key and the seed ranges over 0 to max-1; an empty list throws on the
        /// index. Example: keys 10 and 30 return the first value for seeds 0–10 and the second for
        /// 11–29.
        /// </summary>
        public static T WeightedRandom<T>(SortedList<int, T> list)
        {
            var max = list.Keys[list.Keys.Count - 1];
            var seed = Random.Next(max);
            foreach (var key in list.Keys)
            {
                if (seed <= key)
                {
                    return list[key];
                }
            }

            return default(T);
        }
    }
}
