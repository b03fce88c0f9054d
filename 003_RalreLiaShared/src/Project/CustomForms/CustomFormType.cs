/*
 * Describes one custom form by id, name, code, label, module and tab name. The setters are
 * private, so values are fixed by one of the two constructors. The parameterless one uses empty
 * strings and ModuleType.Invalid rather than nulls, giving a placeholder form that can be read
 * without null checks.
 */
using RalreLia.Shared.Enum;

namespace RalreLia.Shared.Project.CustomForms
{
    /// <summary>
    /// Inherit this class and define the different objects that come under each heading
    /// </summary>
    public class CustomFormType
    {
        public CustomFormType(int id, string name, string code, string label, ModuleType module, string tabName)
        {
            Id = id;
            Name = name;
            Code = code;
            Label = label;
            Module = module;
            TabName = tabName;
        }
        public CustomFormType()
        {
            Id = 0;
            Name = "";
            Code = "";
            Label = "";
            Module = ModuleType.Invalid;
            TabName = "";
        }
        public int Id { get; private set; }
        public string Name { get; private set; }
        public string Code { get; private set; }
        public string Label { get; private set; }
        public ModuleType Module { get; private set; }
        public string TabName { get; private set; }
    }
}
