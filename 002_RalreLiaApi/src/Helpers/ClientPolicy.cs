/*
 * Holds process-wide client settings in static properties, filled from two sources.
 * ApplyArgsPolicy reads command-line arguments or a JSON shortcut file. ApplyFilePolicy reads a
 * ClientPolicy.json found next to the executing assembly or one folder above it. ApplyFilePolicy
 * assigns every setting it reads and uses a default for absent keys, while ApplyArgsPolicy assigns
 * only the settings named in the arguments, so whichever runs last decides the settings they
 * share. HasSecurityProtocol and GetSecurityProtocol then read the stored SecurityProtocol text,
 * and GetSecurityProtocol turns a pipe-separated list into a SecurityProtocolType flag set.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project.Common;

namespace RalreLia.Api.Helpers
{
    public static class ClientPolicy
    {
        /// <summary>
        /// Only ApplyFilePolicy sets this to true, once a policy file has been found and before it
        /// is parsed.
        /// </summary>
        public static bool HasClientPolicy { get; set; }
        /// <summary>
        /// Set by "-serverurl" (lower-cased), by a shortcut file, or by the file policy, where a
        /// missing key resets it to an empty string.
        /// </summary>
        public static string ServerUrl = "";
        public static int ArgProjectId { get; set; }
        /// <summary>
        /// Defaults to true and changes only through the "UpdateCheck" key of the file policy; no
        /// argument sets it.
        /// </summary>
        public static bool UpdateCheck { get; set; } = true;
        public static string SecurityProtocol { get; set; }
        public static bool VerifyApiVersion { get; set; }
        public static bool IgnoreSslErrors { get; set; }
        public static string UseProxy { get; set; }
        public static bool BypassProxy { get; set; }
        /// <summary>
        /// Defaults to true; only the file policy can turn it off.
        /// </summary>
        public static bool LogException { get; set; } = true;
        public static bool LogRequest { get; set; }
        public static bool LogRequestContent { get; set; }
        public static bool LogFunctionCall { get; set; }
        /// <summary>
        /// Stays null until ApplyArgsPolicy receives at least one argument, so readers must allow
        /// for null when no arguments were passed.
        /// </summary>
        public static MsShortcutFileFormat Shortcut { get; set; }

        /// <summary>
        /// Holds the last non-empty argument array; a null or empty array leaves the previous value
        /// in place.
        /// </summary>
        public static string[] Args { get; set; } = Array.Empty<string>();

        /// <summary>
        /// Any exception, such as an unreadable shortcut path, is swallowed, and settings assigned
        /// before the failure stay as they are.
        /// </summary>
        public static void ApplyArgsPolicy(string[] args)
        {
            try
            {
                if (args == null)
                {
                    return;
                }
                if (args.Length == 0)
                {
                    return;
                }

                Args = args;

                // A fresh shortcut is created here so the option cases below can fill its ids even
                // when no shortcut file is given.
                Shortcut = new MsShortcutFileFormat();

                // An argument that contains "MgmtStu" anywhere, in any case, is taken as a
                // shortcut file path; it takes precedence and all other arguments are then
                // ignored.
                var shortcutArg = Args.FirstOrDefault(a => a.Contains("MgmtStu", StringComparison.OrdinalIgnoreCase));
                if (shortcutArg != null)
                {
                    // A missing file throws here and the catch ends the method, leaving Shortcut
                    // as the empty instance created above.
                    var json = File.ReadAllText(shortcutArg);
                    var msShortcut =
                        JsonConvert.DeserializeObject<MsShortcutFileFormat>(json);
                    if (msShortcut == null)
                    {
                        return;
                    }

                    ServerUrl = msShortcut.ServerUrl;
                    ArgProjectId = msShortcut.ProjectId;
                    Shortcut = msShortcut;

                    return;
                }

                // Arguments are read as key/value pairs, with the value taken from the next
                // element; because the loop stops one short, the final element is only read as a
                // value and a key in last position has no effect. Example: "-projectid 7" sets
                // ArgProjectId to 7. A key does not consume its value, so the value is also tested
                // as a key on the next pass.
                for (int i = 0; i < Args.Length-1; i++)
                {
                    // Keys and values are trimmed and lower-cased, so "-ServerUrl" matches and the
                    // stored URL and protocol text are in lower case.
                    var arg = Args[i].TrimSafe().ToLower();
                    var val = "";
                    if (i < Args.Length-1)
                    {
                        val = Args[i + 1].TrimSafe().ToLower();
                    }
                    
                    switch (arg)
                    {
                        case "-serverurl": 
                            ServerUrl = val;
                            Shortcut.ServerUrl = val;
                            break;
                        case "-projectid": 
                            // A non-numeric id is ignored and the previous value kept.
                            if (int.TryParse(val, out var projId))
                            {
                                ArgProjectId = projId;
                                Shortcut.ProjectId = projId;
                            }
                            break;
                        case "-moduleid": 
                            if (int.TryParse(val, out var modId))
                            {
                                Shortcut.ModuleId = modId;
                            }

                            break;
                        case "-instanceid": 
                            if (int.TryParse(val, out var instId))
                            {
                                Shortcut.InstanceId = instId;
                            }
                            break;
                        case "-securityprotocol": 
                            SecurityProtocol = val;
                            break;
                        case "-verifyapiversion":
                            // Only the text "true" turns the flag on; any other value leaves it
                            // unchanged, so an argument cannot switch a flag off.
                            if (val.TrimSafe().Equals("true", StringComparison.OrdinalIgnoreCase))
                            {
                                VerifyApiVersion = true;
                            }
                            break;
                        case "-ignoresslerrors":
                            if (val.TrimSafe().Equals("true", StringComparison.OrdinalIgnoreCase))
                            {
                                IgnoreSslErrors = true;
                            }
                            break;
                        case "-bypassproxy":
                            if (val.TrimSafe().Equals("true", StringComparison.OrdinalIgnoreCase))
                            {
                                BypassProxy = true;
                            }
                            break;
                        case "-useproxy":
                            UseProxy = val;
                            break;
                        case "-shortcut":
                            // A missing file here is skipped and parsing goes on. The loaded
                            // shortcut replaces values set by earlier arguments, while a later
                            // "-serverurl" or "-projectid" still overrides it.
                            if (File.Exists(val))
                            {                                
                                var json = File.ReadAllText(val);
                                var msShortcut =
                                    JsonConvert.DeserializeObject<MsShortcutFileFormat>(json);
                                if (msShortcut == null)
                                {
                                    // A JSON document that deserialises to null is skipped and the
                                    // loop moves to the next argument.
                                    continue;
                                }
                                
                                ServerUrl = msShortcut.ServerUrl;
                                ArgProjectId = msShortcut.ProjectId;
                                Shortcut = msShortcut;
                            }
                            break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Looks for ClientPolicy.json first in the parent of the assembly's folder, then in the
        /// assembly's folder; if neither exists it returns and nothing changes.
        /// </summary>
        public static void ApplyFilePolicy()
        {
            var path = "";
            try
            {
                // Failures while locating the file return quietly, but reading and parsing happen
                // after the try block, so a malformed file throws to the caller.
                var dir = Directory.GetParent(Assembly.GetExecutingAssembly().Location);
                if (dir == null)
                {
                    return;
                }

                var parentDir = dir.Parent?.FullName;

                if (parentDir != null && File.Exists(parentDir + "\\ClientPolicy.json"))
                {
                    path = parentDir + "\\ClientPolicy.json";
                }
                else if (File.Exists(dir + "\\ClientPolicy.json"))
                {
                    path = dir + "\\ClientPolicy.json";
                }
                
                if (!File.Exists(path))
                {
                    return;
                }
            }
            catch
            {
                return;
            }

            // Set before the file is read, so it stays true even if parsing below throws.
            HasClientPolicy = true;

            var json = File.ReadAllText(path);
            var fromFile = JObject.Parse(json);

            // Each key falls back to a default when absent: an empty string for text, true for
            // UpdateCheck and LogException, and false for the other flags. Each call therefore
            // overwrites all ten settings, including any that came from arguments.
            ServerUrl = (fromFile["ServerUrl"] ?? "").Value<string>();
            SecurityProtocol = (fromFile["SecurityProtocol"] ?? "").Value<string>();
            UpdateCheck = (fromFile["UpdateCheck"] ?? true).Value<bool>();
            IgnoreSslErrors = (fromFile["IgnoreSslErrors"] ?? false).Value<bool>();
            VerifyApiVersion = (fromFile["VerifyApiVersion"] ?? false).Value<bool>();
            BypassProxy = (fromFile["BypassProxy"] ?? false).Value<bool>();
            LogException = (fromFile["LogException"] ?? true).Value<bool>();
            LogRequest = (fromFile["LogRequest"] ?? false).Value<bool>();
            LogRequestContent = (fromFile["LogRequestContent"] ?? false).Value<bool>();
            LogFunctionCall = (fromFile["LogFunctionCall"] ?? false).Value<bool>();
        }

        /// <summary>
        /// Any text containing "tls" in any case returns true, and that test also covers the
        /// "tls12" and "tls11" checks. For example "Tls13" passes here even though
        /// GetSecurityProtocol maps no member for it and returns SystemDefault.
        /// </summary>
        public static bool HasSecurityProtocol()
        {
            if (string.IsNullOrWhiteSpace(SecurityProtocol))
            {
                return false;
            }

            if (SecurityProtocol.ToLowerSafe().Contains("tls12"))
            {
                return true;
            }

            if (SecurityProtocol.ToLowerSafe().Contains("tls11"))
            {
                return true;
            }

            return SecurityProtocol.ToLowerSafe().Contains("tls");
        }

        /// <summary>
        /// Splits the text on '|' and compares each part case-insensitively without trimming. So
        /// "Tls12|Tls11" yields Tls12 | Tls11, while "Tls12 | Tls11" matches nothing and returns
        /// SystemDefault.
        /// </summary>
        public static SecurityProtocolType GetSecurityProtocol()
        {
            if (string.IsNullOrWhiteSpace(SecurityProtocol))
            {
              return SecurityProtocolType.SystemDefault;  
            }

            var spt = SecurityProtocolType.SystemDefault;

            var list = SecurityProtocol.Split('|').ToList();
            foreach (var protocol in list)
            {   
                if (protocol.Equals("Tls12", StringComparison.OrdinalIgnoreCase))
                {
                    // SystemDefault is the empty starting value: the first match replaces it and
                    // later matches are OR-ed in. Example: "tls|tls12" gives Tls, then Tls |
                    // Tls12. Unknown parts are skipped.
                    spt = spt == SecurityProtocolType.SystemDefault ? SecurityProtocolType.Tls12 : spt | SecurityProtocolType.Tls12;
                }

                if (protocol.Equals("Tls11", StringComparison.OrdinalIgnoreCase))
                {
                    spt = spt == SecurityProtocolType.SystemDefault ? SecurityProtocolType.Tls11 : spt | SecurityProtocolType.Tls11;
                }
                
                if (protocol.Equals("Tls", StringComparison.OrdinalIgnoreCase))
                {
                    spt = spt == SecurityProtocolType.SystemDefault ? SecurityProtocolType.Tls : spt | SecurityProtocolType.Tls;
                }
            }
            
            return spt;
        }
    }
}
