/*
 * Holds one named option property for a custom field, with an item list and separate typed value
 * slots.
 */
using System;
using System.Collections.Generic;

namespace RalreLia.Shared.Project.CustomForms;

public class CustomFieldOptionProperty
{
    public string PropertyName { get; set; }
    public List<string> Items { get; set; }

    public string StringValue { get; set; }
    public bool BoolValue { get; set; }
    public int? IntValue { get; set; }
    public Guid? GuidValue { get; set; }
    public DateTime? DateValue { get; set; }

    public CustomFieldOptionProperty()
    {
        // Starts Items empty so callers can add to it without a null check.
        Items = [];
    }
}
