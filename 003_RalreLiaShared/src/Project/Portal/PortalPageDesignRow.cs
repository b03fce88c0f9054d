/*
 * Lays out one row of a portal page design as a Bootstrap grid row with six fixed cell slots, of
 * which only the first NumOfCells are rendered. Each cell holds at most one UI element. The row's
 * ToHtml calls each cell's ToHtml in slot order and puts the result in a "col-md" column. It
 * passes that column through PortalPageDesignTools.WrapIfTest with the cell's condition, then
 * wraps the whole row with the row's own RenderIfTest the same way.
 */
using RalreLia.Shared.Extensions;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RalreLia.Shared.Project.Portal
{
    public class PortalPageDesignRow : IPortalPageUIElement, IPortalPageDesignToHtml, IHasRenderIfTest
    {
        public PortalPageDesignRow()
        {

        }

        /// <summary>
        /// NumOfCells is the only setting here. The six cells already exist from their
        /// initialisers, so a new row starts with six empty cells whatever count is given.
        /// </summary>
        public PortalPageDesignRow(int numOfCells)
        {
            NumOfCells = numOfCells;
        }

        /// <summary>
        /// Builds a new list on every read, always with six entries in slot order. Adding or
        /// removing items in it does not change the row; assign Cell1 to Cell6 instead.
        /// </summary>
        public List<PortalPageDesignCell> Cells => new List<PortalPageDesignCell> { Cell1, Cell2, Cell3, Cell4, Cell5, Cell6 };

        /// <summary>
        /// Slots above this count are skipped in ToHtml even when they hold an element. A value of
        /// 0 or less renders an empty row div, and anything above 6 renders all six.
        /// </summary>
        public int NumOfCells { get; set; }
        public PortalPageDesignCell Cell1 { get; set; } = new PortalPageDesignCell();
        public PortalPageDesignCell Cell2 { get; set; } = new PortalPageDesignCell();
        public PortalPageDesignCell Cell3 { get; set; } = new PortalPageDesignCell();
        public PortalPageDesignCell Cell4 { get; set; } = new PortalPageDesignCell();
        public PortalPageDesignCell Cell5 { get; set; } = new PortalPageDesignCell();
        public PortalPageDesignCell Cell6 { get; set; } = new PortalPageDesignCell();

        public string RenderIfTest { get; set; }


        public string Align { get; set; }
        public bool Border { get; set; }
        public bool RoundedBorder { get; set; }
        public int DivPadding { set; get; }
        public int DivMargin { set; get; }

        public string ControlTypeName
        {
            get;
        }

        public string ControlLabel
        {
            get;
        }

        public string DivId
        {
            get; set;
        }

        public string DivClass
        {
            get; set;
        }


        public string ToHtml()
        {

            // With NumOfCells = 2 the result is this row div, then two "col-md" divs, then the
            // closing tag. Bootstrap gives "col-md" columns equal widths from the medium
            // breakpoint up.
            string html = "<div class=\"row mb-3\">\r\n";

            if (NumOfCells >= 1 && Cell1 != null)
            {
                string cell = "";

                cell = "\t<div class=\"col-md\">\r\n\t";

                cell += Cell1.ToHtml();

                cell += "</div>";
                // The condition is applied per cell first, so one column can be dropped by its own
                // #if while the rest of the row stays.
                cell = PortalPageDesignTools.WrapIfTest(cell, Cell1.RenderIfTest );
                



                html += cell;                
            }

            if (NumOfCells >= 2 && Cell2 != null)
            {
                string cell = "";
                cell = "\t<div class=\"col-md\">\r\n\t";
                cell += Cell2.ToHtml();
                cell += "\t</div>";
                cell = PortalPageDesignTools.WrapIfTest(cell, Cell2.RenderIfTest);



                html += cell;              
            }

            if (NumOfCells >= 3 && Cell3 != null)
            {
                string cell = "";
                cell = "\t<div class=\"col-md\">\r\n\t";
                cell += Cell3.ToHtml();
                cell += "\t</div>";
                cell = PortalPageDesignTools.WrapIfTest(cell, Cell3.RenderIfTest);

                html += cell;               
            }

            if (NumOfCells >= 4 && Cell4 != null)
            {
                string cell = "";
                cell = "\t<div class=\"col-md\">\r\n\t";
                cell += Cell4.ToHtml();
                cell += "\t</div>";
                cell = PortalPageDesignTools.WrapIfTest(cell, Cell4.RenderIfTest);

                html += cell;              
            }

            if (NumOfCells >= 5 && Cell5 != null)
            {
                string cell = "";
                cell = "\t<div class=\"col-md\">\r\n\t";
                cell += Cell5.ToHtml();
                cell += "\t</div>";
                cell = PortalPageDesignTools.WrapIfTest(cell, Cell5.RenderIfTest);

                html += cell;               
            }

            if (NumOfCells >= 6 && Cell6 != null)
            {
                string cell = "";
                cell = "\t<div class=\"col-md\">\r\n\t";
                cell += Cell6.ToHtml();
                cell += "\t</div>";
                cell = PortalPageDesignTools.WrapIfTest(cell, Cell6.RenderIfTest);


                html += cell;                
            }


            html += "</div>";
            // The row test encloses everything, inner cell #if blocks included. An empty or
            // whitespace test returns the row markup unchanged.
            return PortalPageDesignTools.WrapIfTest(html, RenderIfTest);
        }
    }




    public class PortalPageDesignCell : IPortalPageUIElement, IPortalPageDesignToHtml, IHasRenderIfTest
    {
        /// <summary>
        /// May be null, in which case ToHtml returns an empty string and the column renders empty.
        /// </summary>
        public IPortalPageUIElement UIElement { get; set; }       
         

        public string ToHtml()
        {
            var html = "";

            if (UIElement != null)
            {
                html += UIElement.ToHtml();
            }

            return html;
        }

        /// <summary>
        /// Has no setter or initialiser, so it reads null and the row's WrapIfTest returns the
        /// cell's markup unwrapped.
        /// </summary>
        public string RenderIfTest
        {
            get;
        }

        public string Align { get; set; }
        public bool Border { get; set; }
        public bool RoundedBorder { get; set; }
        public int DivPadding { set; get; }
        public int DivMargin { set; get; }

        public string ControlTypeName
        {
            get;
        }

        public string ControlLabel
        {
            get;
        }

        public string DivId
        {
            get; set;
        }

        public string DivClass
        {
            get; set;
        }
    }
}
