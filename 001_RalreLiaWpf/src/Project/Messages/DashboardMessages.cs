using System;

namespace RalreLia.Wpf.Project.Messages
{
    /// <summary>
    /// Messages between the dashboard designer's view, panels and view model.
    /// </summary>
    public class DashboardMessages
    {
        /// <summary>
        /// A widget was picked on a designer panel (its LocalGuid), or the pick was cleared (null).
        /// </summary>
        public class SelectWidget
        {
            public Guid? WidgetId { get; }

            public SelectWidget(Guid? widgetId)
            {
                WidgetId = widgetId;
            }
        }
    }
}
