/*
 * Helpers shared by the portal page design types. WrapIfTest turns a PowerShell-style condition
 * into C-style operators and encloses markup in #if/#endif text, with an optional #else; rows,
 * cells and element wrappers call it as their last step. Serialize and Deserialize move a
 * PortalPageDesign to and from JSON that carries $type names. Deserialize first runs
 * HasOnlyKnownElementTypes over the text and falls back to an empty design on a rejection or an
 * exception. ControlList and NewFromType supply fresh default element instances.
 */
using RalreLia.Shared.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;


namespace RalreLia.Shared.Project.Portal
{
    public static class PortalPageDesignTools
    {
        /// <summary>
        /// Applied in enumeration order by plain substring replacement, so "-like" and "-notlike"
        /// come before "-not", which would otherwise match inside "-notlike"; "-ne" does not match
        /// it. "-like" and "-notlike" become plain equality, with no wildcard matching.
        /// </summary>
        public static Dictionary<string, string> PowerShellOperatorMap = new Dictionary<string, string>()
        {
            { "-eq", "==" },
            { "-ne", "!=" },
            { "-gt", ">" },
            { "-ge", ">=" },
            { "-lt", "<" },
            { "-le", "<=" },
            { "-and", "&&" },
            { "-or", "||" },
            { "-like","==" },
            { "-notlike","!=" },
            { "-not","!" },
        };




        /// <summary>
        /// Single-branch form: the empty false branch makes the three-argument overload emit no
        /// #else.
        /// </summary>
        public static  string WrapIfTest(string trueHtml, string ifTest)
        {            
            return WrapIfTest(trueHtml, "", ifTest);

        }

        public static string WrapIfTest(string trueHtml, string falseHtml, string ifTest)
        {
            if (string.IsNullOrWhiteSpace(ifTest))
            {
                return trueHtml;
            }

            // Example: "$a -eq 1 -and $b -ne 2" becomes "$a == 1 && $b != 2", giving "#if($a == 1
            // && $b != 2) \r\n \t" + trueHtml + " \r\n#endif".
            foreach (var pm in PowerShellOperatorMap)
            {
                ifTest = ifTest.Replace(pm.Key, pm.Value);
            }

            // A blank falseHtml means no #else section at all, not an empty one.
            if (string.IsNullOrWhiteSpace(falseHtml))
            {
                return "#if(" + ifTest + ") \r\n \t" + trueHtml + " \r\n#endif";
            }
            else
            {
                return "#if(" + ifTest + ") \r\n \t" + trueHtml + " \r\n#else \r\n\t" + falseHtml + " \r\n#endif";
            }
            
        }



        /// <summary>
        /// Form the html text fragment for any emphasis e.g. -text-danger -text-primary -display-primary etc from one shared method
        /// </summary>
        /// <param name="emphasis">The emphasis e.g. warning; see PortalPageEmphasis</param>
        /// <param name="prefix">The type of emphasis e.g. "text" or "display"</param>
        /// <returns></returns>
        public static string GetEmphasis(string emphasis, string prefix)
        {
            // Example: ("Danger ", "text") gives "text-danger ". The trailing space lets callers
            // append further classes directly. A null emphasis throws here.
            return prefix + "-" + emphasis.ToLowerInvariant().Trim() + " " ;
        }



        /// <summary>
        /// Serialize a  PortalPage Design
        /// </summary>
        /// <param name="page">The page to serialize</param>
        /// <returns>A JSON string version of the pagedesign</returns>
        public static string Serialize(PortalPageDesign page)
        {
            if (page == null)
            {
                return "";
            }

            // Auto writes a $type entry only where the runtime type differs from the declared one.
            // An element held through the IPortalPageUIElement-typed UIElement property is one
            // such case, and the entry lets Deserialize rebuild the concrete class.
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto
            };


            return JsonConvert.SerializeObject(page, Newtonsoft.Json.Formatting.Indented, settings);
        }

        /// <summary>
        /// Deserialize a page design
        /// </summary>
        /// <param name="page">String form of the page design</param>
        /// <returns>A portalpagedesign object</returns>
        public static PortalPageDesign Deserialize(string page)
        {
            // Blank input, a rejected $type and malformed JSON each give a new empty
            // PortalPageDesign. Malformed JSON makes JToken.Parse or DeserializeObject throw
            // inside the try.
            if (string.IsNullOrWhiteSpace(page))
            {
                return new PortalPageDesign();
            }

            try
            {
                // The check runs on the raw text before any object is built, so a disallowed $type
                // stops deserialization before Newtonsoft resolves that type.
                if (!HasOnlyKnownElementTypes(page))
                {
                    return new PortalPageDesign();
                }

                var settings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Auto
                };


                return JsonConvert.DeserializeObject<PortalPageDesign>(page, settings);                
            }
            catch (Exception)
            {
                return new PortalPageDesign();
            }
        }

        private static bool HasOnlyKnownElementTypes(string page)
        {
            // A root that is a bare value, such as a string or number, has no properties and so no
            // $type to check. It passes and is left to DeserializeObject.
            if (!(JToken.Parse(page) is JContainer container))
            {
                return true;
            }

            var assembly = typeof(PortalPageDesignTools).Assembly;
            var assemblyName = assembly.GetName().Name;

            // DescendantsAndSelf walks the whole tree, so $type entries nested at any depth, such
            // as inside cells, are each checked. One failure rejects the whole page.
            foreach (var property in container.DescendantsAndSelf().OfType<JProperty>())
            {
                if (property.Name != "$type")
                {
                    continue;
                }

                var typeName = property.Value.Type == JTokenType.String ? (string)property.Value : null;
                // Non-string values are rejected, and so is any name containing '[', as in generic
                // or array type names.
                if (typeName == null || typeName.Contains('['))
                {
                    return false;
                }

                // Example: "RalreLia.Shared.Project.Portal.PortalPageUIText, Asm" splits at the
                // comma, and Asm must equal this assembly's name, ignoring case. A name with no
                // assembly part skips that test but must still resolve in this assembly.
                var parts = typeName.Split(',');
                if (parts.Length > 1 && !parts[1].Trim().Equals(assemblyName, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                var type = assembly.GetType(parts[0].Trim(), false);
                // The resolved type must be concrete and implement IPortalPageUIElement. This also
                // admits PortalPageDesignRow and PortalPageDesignCell, which implement it.
                if (type == null || type.IsAbstract || !typeof(IPortalPageUIElement).IsAssignableFrom(type))
                {
                    return false;
                }
            }

            return true;
        }
        
        public static List<IPortalPageUIElement> ControlList()
        {
            //These get instantiated with default values when added to a portal page design and the surface is built
            List<IPortalPageUIElement> elements = new List<IPortalPageUIElement>();
            elements.Add(new PortalPageUIText());
            elements.Add(new PortalPageUIButton());
            elements.Add(new PortalPageUIImage());
            elements.Add(new PortalPageUIAlertOrCallOut());
            elements.Add(new PortalPageUICard());            
            elements.Add(new PortalPageUILine());            
            elements.Add(new PortalPageUIDataminingReport());                        

            return elements;
        }


        /// <summary>
        /// Matches on the simple type name and returns a new default instance, so none of the given
        /// element's settings carry over. Any name not listed, for example PortalPageUIPieBarChart,
        /// yields a new PortalPageUIText. A null element throws.
        /// </summary>
        public static IPortalPageUIElement NewFromType(IPortalPageUIElement element)
        {
            switch (element.GetType().Name)
            {
                case "PortalPageUIText":
                    return new PortalPageUIText();
                case "PortalPageAuthRedirect":
                    return new PortalPageAuthRedirect();
                case "PortalPageUIButton":
                    return new PortalPageUIButton();
                case "PortalPageUIImage":
                    return new PortalPageUIImage();                
                case "PortalPageUIAlertOrCallOut":
                    return new PortalPageUIAlertOrCallOut();
                case "PortalPageUICard":
                    return new PortalPageUICard();
                case "PortalPageUILine":
                    return new PortalPageUILine();                
                case "PortalPageUIDataminingReport":
                    return new PortalPageUIDataminingReport();                
                default:
                    return new PortalPageUIText();
            }
        }

    }
}
