using System.Collections.Generic;

namespace RalreLia.Shared.Project.CustomForms
{
    /// <summary>
    /// Contains the individual CustomForm
    /// Contains a series of sections, which each contain a series of fields
    /// Designed to be used with custom forms, to generate the client control on the fly
    /// </summary>
    public class CustomFormClientFull : ICustomFormClientFull
    {
        /// <summary>
        /// Sections start empty; each holds its own fields.
        /// </summary>
        public CustomFormType CustomForm { get; set; }
        public List<CustomClientSection> Sections { get; set; }

        public CustomFormClientFull()
        {
            Sections = new List<CustomClientSection>();
        }
    }
}
