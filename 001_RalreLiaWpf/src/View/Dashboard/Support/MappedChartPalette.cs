/*
 * A Telerik chart palette whose global entries come from a label-to-colour map. It starts with
 * eight empty entries. SetColorMappings fills them with the mapped colours in dictionary order and
 * pads with transparent entries, and ClearColorMappings makes every entry transparent while
 * keeping the count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using RalreLia.Shared.Modules.Dashboard;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;

namespace RalreLia.Wpf.View.Dashboard.Support
{
    public class MappedChartPalette : ChartPalette
    {
        public Dictionary<string, Color> ColorMappings { get; private set; } = new Dictionary<string, Color>();

        public MappedChartPalette(string name)
        {
            Name = name;
            // These eight placeholders set the minimum size that SetColorMappings pads up to.
            GlobalEntries.AddRange(Enumerable.Range(0, 8).Select(x => new PaletteEntry()));
        }
        
        public MappedChartPalette(string name, ColorMappedPalette palette) : this(name)
        {
            Name = name;
            SetColorMappings(palette.ColorMappings);
        }
        public bool HasFreeTextMappings { get; set; }

        /// <summary>
        /// Set the color mappings of free text data sources, maps Label/Data to succesive colors
        /// </summary>
        public void SetColorMappings(Dictionary<string, (byte, byte, byte, byte)> mappings)
        {
            // Tuples are read as (A, R, G, B), the argument order of Color.FromArgb.
            ColorMappings = mappings.ToDictionary(m => m.Key, m => Color.FromArgb(m.Value.Item1, m.Value.Item2, m.Value.Item3, m.Value.Item4));

            var brushesList = ColorMappings.Values.Select(c => new SolidColorBrush(c)).ToList();

            var diff = GlobalEntries.Count - brushesList.Count;
            // Only the count matters, not the start. Example: 8 entries and 3 colours give 5
            // transparent pads, so the entries are replaced in place. With 10 colours there are no
            // pads, and the 10 replace all entries.
            var additionalBrushes = Enumerable.Range(GlobalEntries.Count - 1, Math.Max(0, diff)).Select(x => Brushes.Transparent);

            var allBrushes = brushesList.Concat(additionalBrushes).ToList();

            if (GlobalEntries.Count != allBrushes.Count)
            {
                GlobalEntries.Clear();
                GlobalEntries.AddRange(allBrushes.Select(c => new PaletteEntry((Brush)c)));
            }
            else
            {
                for (int i = 0; i < GlobalEntries.Count; i++)
                {
                    GlobalEntries[i] = new PaletteEntry(allBrushes[i]);
                }
            }
        }

        
        /// <summary>
        /// Clears the color mapping, replacing them with transparent entries
        /// </summary>
        public void ClearColorMappings()
        {
            ColorMappings.Clear();
            for (int i = 0; i < GlobalEntries.Count; i++)
            {
                GlobalEntries[i] = new PaletteEntry(Brushes.Transparent);
            }
        }
    }
}
