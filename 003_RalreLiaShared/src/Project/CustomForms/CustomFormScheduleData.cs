/*
 * Plain record that ties a module, section, field and instance to a schedule and the script it
 * refers to, with up to three string event arguments. Priority and ScriptId are nullable, and
 * ScriptFound and ScriptEnabled start false.
 */
namespace RalreLia.Shared.Project.CustomForms
{
    public class CustomFormScheduleData
    {
        public int ModuleId { get; set; }
        public int SectionId { get; set; }
        public int FieldId { get; set; }
        public int InstanceId { get; set; }
        public int ScheduleId { get; set; }

        public int? Priority { get; set; }
        public int? ScriptId { get; set; }
        public bool ScriptFound { get; set; }
        public bool ScriptEnabled { get; set; }

        public string ScriptLabel { get; set; }
        public string EventArg1 { get; set; }
        public string EventArg2 { get; set; }
        public string EventArg3 { get; set; }

        public CustomFormScheduleData()
        {

        }
    }
}
