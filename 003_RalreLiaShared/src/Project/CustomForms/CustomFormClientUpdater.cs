/*
 * Groups the field updates for one named form together with an optional execute-button field
 * config. The constructor starts Fields as an empty list and leaves CustomFormId at 0 until it is
 * set.
 */
using System.Collections.Generic;

namespace RalreLia.Shared.Project.CustomForms
{
    // Used to updated Task Specific rows with project/module related data
    public class CustomFormClientUpdater
    {
        public List<CustomFieldUpdater> Fields { get; set; }
        public string CustomFormName { get; set; }
        public int CustomFormId { get; set; }
        public CustomFieldClientConfig ExecuteButtonField { get; set; }

        public CustomFormClientUpdater(string formName)
        {
            CustomFormName = formName;
            Fields = new List<CustomFieldUpdater>();
            ExecuteButtonField = null;
        }

    }
}
