/*
 * Loads and saves user preferences as indented JSON with Newtonsoft: one entry per server URL,
 * plus window, logging and miscellaneous settings. ReadPrefs is the single read path, fills
 * missing sections with defaults and applies any client policy to logging. Updates and removals
 * start from a fresh ReadPrefs, change it in memory and serialize the result back.
 * UserServersPrefs trims and lowercases server URLs before any lookup, so differently cased URLs
 * share one entry.
 */
using System;
using System.IO;
using System.Linq;
using RalreLia.Api.Helpers;
using RalreLia.Wpf.ViewModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Shared.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Windows.Controls;

namespace RalreLia.Wpf.Assets.Controls
{

    /// <summary>
    /// All servers' prefs share one JSON file under AppData\RalreLia. Every update reads the whole
    /// file, changes one part and rewrites all of it.
    /// </summary>
    public static class UserPrefsFactory
    {

        /// <summary>
        /// Orders entries by LastLogin, newest first, and returns each entry's ServerUrl.
        /// </summary>
        public static List<string> GetServerUrls()
        {
            var serverUrls = ReadPrefs().Servers.Values.OrderByDescending(x => x.LastLogin);
            return serverUrls.Select(x => x.ServerUrl).ToList();
        }

        /// <summary>
        /// An unknown URL gets a fresh entry in the in-memory copy only; nothing is written until
        /// an update call saves.
        /// </summary>
        public static UserPrefsStore GetUserPrefs(string serverUrl)
        {
            var servers = ReadPrefs();
            return servers.GetUserServerPrefs(serverUrl);
        }

        /// <summary>
        /// Uses the URL the main view model's API points at, and only this overload calls Repair.
        /// Any failure, such as no registered MainViewModel, yields a new default store instead of
        /// an exception.
        /// </summary>
        public static UserPrefsStore GetUserPrefs()
        {
            try
            {
                var viewModel = Ioc.Default.GetService<MainViewModel>();
                var serverUrl = viewModel.Api.BaseUrl;

                var servers = ReadPrefs();
                var store = servers.GetUserServerPrefs(serverUrl);
                store.Repair();
                return store;
            }
            catch (Exception)
            {
                return new();
            }
        }
        public static void UpdateAllPrefs(UserServersPrefs config)
        {
            try
            {

                // Write failures, including a missing RalreLia folder, are swallowed, so the
                // caller can't tell that nothing was saved.
                var folderLocation = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\RalreLia\\UserConfig.cfg";

                var json = JsonConvert.SerializeObject(config, Formatting.Indented);
                File.WriteAllText(folderLocation, json);
            }
            catch (Exception)
            { }
        }
        public static void UpdateUserPrefs(UserPrefsStore userPrefs)
        {
            // A store without a ServerUrl is dropped silently, since there would be no key to file
            // it under.
            if (string.IsNullOrWhiteSpace(userPrefs.ServerUrl))
                return;
            var config = ReadPrefs();
            try
            {
                if (config == null) config = new();
                config.SetUserServerPrefs(userPrefs);
            }
            catch (Exception ex)
            {
                return;
            }

            try
            {
                var folderLocation = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\RalreLia\\UserConfig.cfg";

                var json = JsonConvert.SerializeObject(config, Formatting.Indented);
                File.WriteAllText(folderLocation, json);
            }
            catch (Exception ex)
            { }
        }
        public static void RemoveUserPrefs(string serverUrl)
        {
            if (string.IsNullOrWhiteSpace(serverUrl))
                return;

            var config = ReadPrefs();



            serverUrl = serverUrl.TrimSafe().ToLower();
            if (config.Servers.ContainsKey(serverUrl))
            {
                config.Servers.Remove(serverUrl);
            }

            try
            {
                var folderLocation = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\RalreLia\\UserConfig.cfg";

                var json = JsonConvert.SerializeObject(config, Formatting.Indented);
                File.WriteAllText(folderLocation, json);
            }
            catch (Exception ex)
            { }
        }
        internal static UserServersPrefs ReadPrefs()
        {
            UserServersPrefs config = new();
            try
            {
                var folderLocation = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\RalreLia\\UserConfig.cfg";
                var json = File.ReadAllText(folderLocation);
                // A missing file or bad JSON throws before this assignment and leaves the defaults
                // created above. A file holding only null deserializes to null, so the next line
                // throws, the catch swallows it, and the ??= below replaces it with defaults.
                config = JsonConvert.DeserializeObject<UserServersPrefs>(json);

                config.Servers ??= [];
                config.Window ??= new();
                config.Logging ??= new();
                config.MiscPrefs ??= new();
            }
            catch (Exception)
            { }

            config ??= new(); ;

            // The policy overrides the saved logging switches on every read, defaults included.
            // Saves start from this read, so the policy values are also written back to the file.
            if (ClientPolicy.HasClientPolicy)
            {
                config.Logging.LogException = ClientPolicy.LogException;
                config.Logging.LogFunctionCall = ClientPolicy.LogFunctionCall;
                config.Logging.LogRequest = ClientPolicy.LogRequest;
                config.Logging.LogRequestContent = ClientPolicy.LogRequestContent;
            }
            return config;
        }

        /// <summary>
        /// After deletion, the next ReadPrefs returns defaults, with logging still taken from any
        /// client policy.
        /// </summary>
        public static void ClearAllUserPrefs()
        {
            try
            {
                var folderLocation = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\RalreLia\\UserConfig.cfg";
                File.Delete(folderLocation);
            }
            catch (Exception)
            { }
        }
    }
    public class UserServersPrefs
    {
        /// <summary>
        /// Keys are trimmed, lowercased server URLs.
        /// </summary>
        public Dictionary<string, UserPrefsStore> Servers { get; set; }
        public WindowPrefs Window { get; set; }

        public LoggingPrefs Logging { get; set; }
        public MiscPrefs MiscPrefs { get; set; }

        public UserServersPrefs()
        {
            Servers = [];
            Window = new();
            Logging = new();
            MiscPrefs = new();
        }

        /// <summary>
        /// Returns the live entry held in Servers, so changes to it are included when this same
        /// instance is serialized. Each lookup overwrites the entry's ServerUrl with the normalized
        /// key.
        /// </summary>
        public UserPrefsStore GetUserServerPrefs(string serverUrl)
        {

            serverUrl = serverUrl.TrimSafe().ToLower();
            if (!Servers.ContainsKey(serverUrl))
                Servers.Add(serverUrl, new());
            Servers[serverUrl].ServerUrl = serverUrl;
            return Servers[serverUrl];
        }

        public void SetUserServerPrefs(UserPrefsStore userPrefs)
        {



            // Stores the given object under the normalized key, replacing any existing entry. The
            // object's own ServerUrl keeps the text it was given.
            var serverUrl = userPrefs.ServerUrl.TrimSafe().ToLower();
            if (!Servers.ContainsKey(serverUrl))
                Servers.Add(serverUrl, new());

            Servers[serverUrl] = userPrefs;
        }
    }

    public class WindowPrefs
    {
        public double WindowTop { get; set; }
        public double WindowLeft { get; set; }
        public double WindowHeight { get; set; }
        public double WindowWidth { get; set; }
        public System.Windows.WindowState WindowState { get; set; }

        /// <summary>
        /// Defaults place the window near the top-left at 70% of the primary screen's width and 80%
        /// of its height: on a 1920x1080 screen, 1344 wide by 864 tall.
        /// </summary>
        public WindowPrefs()
        {
            WindowTop = 10;
            WindowLeft = 10;
            WindowHeight = System.Windows.SystemParameters.PrimaryScreenHeight * .8;
            WindowWidth = System.Windows.SystemParameters.PrimaryScreenWidth * .7;
            WindowState = System.Windows.WindowState.Normal;
        }
    }

    public class LoggingPrefs
    {
        public bool LogException { get; set; }
        public bool LogRequest { get; set; }
        public bool LogRequestContent { get; set; }
        public bool LogFunctionCall { get; set; }

        /// <summary>
        /// Only exception logging is on by default, and ReadPrefs may override all four switches
        /// from client policy.
        /// </summary>
        public LoggingPrefs()
        {
            LogException = true;
            LogRequest = false;
            LogRequestContent = false;
            LogFunctionCall = false;
        }
    }
    public class MiscPrefs
    {
        public string LastAnnouncement { get; set; }
        public MiscPrefs()
        {
            LastAnnouncement = "";
        }
    }
}
