/*
 * Defines named module tabs as a small class hierarchy. ModuleTab holds only a string Value, and
 * PrimaryModuleTabs exposes eight tabs as static properties and collects them in Tabs().
 */
using System.Collections.Generic;

namespace RalreLia.Shared.Enum
{
    public class PrimaryModuleTabs : ModuleTab
    {
        /// <summary>
        /// Each getter builds a new instance on every read, so two reads give different objects.
        /// ModuleTab does not override Equals, so compare tabs by Value.
        /// </summary>
        public static ModuleTab Details { get { return new PrimaryModuleTabs("Details"); } }

        public static ModuleTab Discovery { get { return new PrimaryModuleTabs("Discovery"); } }

        public static ModuleTab Contacts { get { return new PrimaryModuleTabs("Contacts"); } }

        public static ModuleTab CustomTab1 { get { return new PrimaryModuleTabs("CustomTab1"); } }

        public static ModuleTab CustomTab2 { get { return new PrimaryModuleTabs("CustomTab2"); } }

        public static ModuleTab HiddenTab { get { return new PrimaryModuleTabs("HiddenTab"); } }

        public static ModuleTab Attachments { get { return new PrimaryModuleTabs("Attachments"); } }

        public static ModuleTab History { get { return new PrimaryModuleTabs("History"); } }

        public static List<ModuleTab> Tabs()
        {
            return new List<ModuleTab>() { Details, Discovery, Contacts, CustomTab1, CustomTab2, HiddenTab, Attachments, History };
        }

        protected PrimaryModuleTabs(string value) : base(value) {  }
    }

    public class ModuleTab
    {
        /// <summary>
        /// Protected, so tabs are created only through subclasses.
        /// </summary>
        protected ModuleTab(string value)
        {
            Value = value;
        }

        public string Value {get; set; }
    }
}
