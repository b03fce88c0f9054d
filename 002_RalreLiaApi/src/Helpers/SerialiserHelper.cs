/*
 * Converts the Properties of each new module item to a JSON string in place, writing property
 * names as they are declared in C#.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RalreLia.Shared.Interfaces;

namespace RalreLia.Api.Helpers
{
    public class SerialiserHelper
    {
        /// <summary>
        /// Replaces each property's JSON name with its underlying member name, so renames from
        /// attributes such as JsonProperty do not appear in the output.
        /// </summary>
        protected class UnderlyingNamePropertiesResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var pros = base.CreateProperties(type, memberSerialization);
                foreach (var prop in pros)
                {
                    prop.PropertyName = prop.UnderlyingName;
                }

                return pros;
            }
        }

        /// <summary>
        /// Changes the items in place and returns the same array. Items that are not
        /// INewModuleItem, or whose Properties is null, are left as they are. Running it twice
        /// serialises the string already produced again, wrapping it in quotes.
        /// </summary>
        public static T[] SerialiseNewItemAdditionalProperties<T>(T[] items)
        {
            var jss = new JsonSerializerSettings
            {
                ContractResolver = new UnderlyingNamePropertiesResolver()
            };

            foreach (var item in items)
            {
                if (item is INewModuleItem newItem)
                {
                    if (newItem.Properties != null)
                    {
                        newItem.Properties = JsonConvert.SerializeObject(newItem.Properties, jss);
                    }
                }
            }

            return items;
        }
    }
}
