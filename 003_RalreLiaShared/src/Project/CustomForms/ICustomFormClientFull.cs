using System.Collections.Generic;
using System.Linq;

namespace RalreLia.Shared.Project.CustomForms
{
    /// <summary>
    /// This is the 2025 Form all client objects for Custom Forms will be based on.
    /// This interface is what will be sent to and from the API
    /// </summary>
    public interface ICustomFormClientFull
    {
        /// <summary>
        /// The form definition and its sections travel together in one object.
        /// </summary>
        CustomFormType CustomForm { get; set; }
        List<CustomClientSection> Sections { get; set; }
    }
}
