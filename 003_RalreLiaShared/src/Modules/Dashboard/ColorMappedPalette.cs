using System.Collections.Generic;

namespace RalreLia.Shared.Modules.Dashboard
{
    /// <summary>
    /// A widget's own palette: each category or label mapped to a colour given as (A, R, G, B).
    /// </summary>
    public class ColorMappedPalette
    {
        public string Name { get; set; }
        public Dictionary<string, (byte, byte, byte, byte)> ColorMappings { get; set; } = new Dictionary<string, (byte, byte, byte, byte)>();
    }
}
