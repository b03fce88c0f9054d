/*
 * Flat record of one deployment unit's self-schedule state within a project, module and instance.
 * It holds the booked slot window, the lock and exception flags, and the schedule link with its
 * expiry and visit statistics. For each of five email kinds it also keeps the time the email was
 * sent plus a matching nullable id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Common;
using Newtonsoft.Json;

namespace RalreLia.Shared.Modules.DeploymentUnits;

public class DeploymentUnitSelfScheduleTierListItem
{
    public int Id { get; set; }
    public int ProjectId { get; set; }
    public int ModuleId { get; set; }
    public int InstanceId { get; set; }
    public int DeployUnitId { get; set; }
    public DateTime? DeployUnitSlotStart { get; set; }
    public DateTime? DeployUnitSlotEnd { get; set; }
    public bool SelfScheduleIsLocked { get; set; }
    public bool AllowExpiredSelfSchedule { get; set; }
    public bool IsSchedulingException { get; set; }
    public DateTime? LinkExpiryDate { get; set; }
    public string ScheduleUrl { get; set; }
    public int? PageVisitCount { get; set; }
    public DateTime? PageLastVisitDate { get; set; }
    /// <summary>
    /// Each sent timestamp pairs by prefix (Request, Reminder, Complete, Update, Cancel) with the
    /// CentreId field of the same prefix below.
    /// </summary>
    public DateTime? RequestEmailSent { get; set; }
    public DateTime? ReminderEmailSent { get; set; }
    public DateTime? CompleteEmailSent { get; set; }
    public DateTime? UpdateEmailSent { get; set; }
    public DateTime? CancelEmailSent { get; set; }
    public int? RequestEmailCentreId { get; set; }
    public int? ReminderEmailCentreId { get; set; }
    public int? CompleteEmailCentreId { get; set; }
    public int? UpdateEmailCentreId { get; set; }
    public int? CancelEmailCentreId { get; set; }
}
