using System.Collections.Generic;

namespace RalreLia.Shared.Project.Common
{
    /// <summary>
    /// Sets one property, named by its internal name, to the same value on every listed item.
    /// </summary>
    public class UpdateSingleProperty
    {
        public List<int> Ids { get; set; }
        public string PropertyName { get; set; }
        public string Value { get; set; }

        public UpdateSingleProperty()
        {
            Ids = new List<int>();
        }

        public UpdateSingleProperty(List<int> ids, string propertyName, string value)
        {
            Ids = ids;
            PropertyName = propertyName;
            Value = value;
        }
    }
}
