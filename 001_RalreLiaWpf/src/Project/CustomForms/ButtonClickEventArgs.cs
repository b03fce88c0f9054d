/*
 * Event data carrying the custom field configuration whose button was clicked, exposed read-only
 * to handlers.
 */
using System;

namespace RalreLia.Wpf.Project.CustomForms
{
	public class ButtonClickEventArgs : EventArgs
	{
		public ButtonClickEventArgs(RalreLia.Shared.Project.CustomForms.CustomFieldClientConfig fieldButtonClicked)
		{
			FieldButtonClicked = fieldButtonClicked;
		}

		public RalreLia.Shared.Project.CustomForms.CustomFieldClientConfig FieldButtonClicked { get; }
	}
}
