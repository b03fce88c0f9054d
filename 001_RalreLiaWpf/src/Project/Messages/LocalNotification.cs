/*
 * Defines plain data classes for messages passed between views. LocalNotification turns a RAG
 * status or a colour string into background and foreground brushes and a display time. Its
 * constructors that take an explicit time set that time after SetColour, so the given value
 * replaces the colour's default. The details window and tab messages carry a module id with one or
 * more instance ids, and have an optional Guid that their comments say identifies a callback.
 */
using RalreLia.Shared.Enum;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace RalreLia.Wpf.Project.Messages
{
    public class LocalNotification
    {
        public string Notification { get; set; }
        public string Subject { get; set; }
        public bool AddToToastQueue { get; set; }
        public string IconUrl { get; set; }
        public int ShowTimeSeconds { get; set; }
        public Brush BackgroudColour { get; set; }
        public Brush ForegroudColour { get; set; }

        /// <summary>
        /// Uses the same green colours and four second time as a "G" string.
        /// </summary>
        public LocalNotification(string notification)
        {
            SetColour("GREEN");
            Notification = notification;
        }

        /// <summary>
        /// Only Green, Amber and Red are mapped. Any other RagStatus value skips SetColour, so both
        /// brushes stay null and ShowTimeSeconds stays 0.
        /// </summary>
        public LocalNotification(string notification, RagStatus ragColour)
        {
            switch(ragColour)
            {
                case RagStatus.Green:
                    SetColour("G");
                    break;
                case RagStatus.Amber:
                    SetColour("A");
                    break;
                case RagStatus.Red:
                    SetColour("R");
                    break;
            }
            Notification = notification;
        }

        /// <summary>
        /// ShowTimeSeconds is assigned after the switch because SetColour writes its own default
        /// time, which would otherwise remain. For example, Red with 10 gives 10 seconds rather
        /// than 6.
        /// </summary>
        public LocalNotification(string notification, RagStatus ragColour, int showTimeSeconds)
        {
            switch (ragColour)
            {
                case RagStatus.Green:
                    SetColour("G");
                    break;
                case RagStatus.Amber:
                    SetColour("A");
                    break;
                case RagStatus.Red:
                    SetColour("R");
                    break;
            }
            Notification = notification;

            ShowTimeSeconds = showTimeSeconds;
        }

        /// <summary>
        /// The string is matched without regard to case by SetColour, so "red", "R" and "RED" all
        /// give the red style.
        /// </summary>
        public LocalNotification(string notification, string ragColour)
        {
            SetColour(ragColour);
            Notification = notification;
        }

        /// <summary>
        /// As with the RagStatus overload, the explicit time is written after SetColour so that it
        /// wins over the colour's default.
        /// </summary>
        public LocalNotification(string notification, string ragColour, int showTimeSeconds)
        {
            SetColour(ragColour);
            Notification = notification;

            ShowTimeSeconds = showTimeSeconds;
        }

        /// <summary>
        /// Fills both brushes and a default display time from the colour name. ragColour must not
        /// be null, because ToUpper is called on it before matching. Single letters and full names
        /// share each branch. Any other text gets the amber brushes with the green four second
        /// time, rather than amber's five.
        /// </summary>
        private void SetColour(string ragColour)
        {
            switch (ragColour.ToUpper())
            {
                case "G":
                case "GREEN":
                    // Opaque pure green with black text, shown for 4 seconds.
                    BackgroudColour = new SolidColorBrush(Color.FromArgb(255, 0, 255, 0));
                    ForegroudColour = new SolidColorBrush(Colors.Black);
                    ShowTimeSeconds = 4;
                    break;

                case "A":
                case "AMBER":
                    // Opaque orange with black text, shown for 5 seconds.
                    BackgroudColour = new SolidColorBrush(Color.FromArgb(255, 255, 165, 0));
                    ForegroudColour = new SolidColorBrush(Colors.Black);
                    ShowTimeSeconds = 5;
                    break;

                case "R":
                case "RED":
                    // Opaque pure red with white text, shown for 6 seconds. This is the only style
                    // that uses a light foreground.
                    BackgroudColour = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
                    ForegroudColour = new SolidColorBrush(Colors.White);
                    ShowTimeSeconds = 6;
                    break;

                default:
                    BackgroudColour = new SolidColorBrush(Color.FromArgb(255, 255, 165, 0));
                    ForegroudColour = new SolidColorBrush(Colors.Black);
                    ShowTimeSeconds = 4;
                    break;
            }
        }
    }

    public class NewLinkedTaskMsg
    {
        public int ModuleId { get; set; }
        public List<int> InstanceIds { get; set; }

        public NewLinkedTaskMsg(int moduleId, List<int> instanceIds)
        {
            ModuleId = moduleId;
            InstanceIds = instanceIds;
        }
    }

    public class OpenDetailsWindowMsg
    {
        public int ModuleId { get; }
        public int InstanceId { get; }
        public Guid CallBackId { get; }

        /// <summary>
        /// This constructor and the ModuleType overload leave CallBackId at its default Guid.
        /// </summary>
        public OpenDetailsWindowMsg(int moduleId, int instanceId)
        {
            ModuleId = moduleId;
            InstanceId = instanceId;
        }

        /// <summary>
        /// Convenience message constructor
        /// </summary>
        public OpenDetailsWindowMsg(ModuleType module, int instanceId)
        {
            // Uses the enum's underlying integer as the module id, so it gives the same message as
            // the int constructor.
            ModuleId = (int)module;
            InstanceId = instanceId;
        }

        /// <summary>
        /// Message constructor supporting callback notification
        /// </summary>
        /// <param name="moduleId"></param>
        /// <param name="instanceId"></param>
        /// <param name="callBackId">To identify the corresponding callback</param>
        public OpenDetailsWindowMsg(int moduleId, int instanceId, Guid callBackId)
        {
            ModuleId = moduleId;
            InstanceId = instanceId;
            CallBackId = callBackId;
        }
    }

    /// <summary>
    /// Plural form of OpenDetailsWindowMsg, with a list of instance ids in place of a single id.
    /// </summary>
    public class OpenDetailsWindowsMsg
    {
        public int ModuleId { get; }
        public List<int> InstanceIds { get; }
        public Guid CallBackId { get; }

        public OpenDetailsWindowsMsg(int moduleId, List<int> instanceIds)
        {
            ModuleId = moduleId;
            InstanceIds = instanceIds;
        }

        /// <summary>
        /// Message constructor supporting callback notification
        /// </summary>
        /// <param name="moduleId"></param>
        /// <param name="instanceIds"></param>
        /// <param name="callBackId">To identify the corresponding callback</param>
        public OpenDetailsWindowsMsg(int moduleId, List<int> instanceIds, Guid callBackId)
        {
            ModuleId = moduleId;
            InstanceIds = instanceIds;
            CallBackId = callBackId;
        }
    }

    public class OpenDetailsTabsMsg
    {
        public int ModuleId { get; }
        public List<int> InstanceIds { get; }
        public Guid CallBackId { get; }

        public OpenDetailsTabsMsg(int moduleId, List<int> instanceIds)
        {
            ModuleId = moduleId;
            InstanceIds = instanceIds;
        }

        /// <summary>
        /// Message constructor supporting callback notification
        /// </summary>
        /// <param name="moduleId"></param>
        /// <param name="instanceIds"></param>
        /// <param name="callBackId">To identify the corresponding callback</param>
        public OpenDetailsTabsMsg(int moduleId, List<int> instanceIds, Guid callBackId)
        {
            ModuleId = moduleId;
            InstanceIds = instanceIds;
            CallBackId = callBackId;
        }

    }

    public class CloseDetailsTabsMsg
    {
        /// <summary>
        /// The private setters make this message read-only once built, unlike the settable messages
        /// around it.
        /// </summary>
        public int ModuleId { get; private set; }

        public int InstanceId { get; private set; }

        public CloseDetailsTabsMsg(int moduleId, int instanceId)
        {
            ModuleId = moduleId;
            InstanceId = instanceId;
        }
    }

    public class ReloadContactMsg
    {
        public Guid CallbackId { get; set; }

        public ReloadContactMsg(Guid callbackId)
        {
            CallbackId = callbackId;
        }
    }

    public class ReloadTaskMsg
    {
        public Guid CallbackId { get; set; }

        public ReloadTaskMsg(Guid callbackId)
        {
            CallbackId = callbackId;
        }
    }
}
