/*
 * Extra detail-view data: history tooltips, extra info lists and tab counts keyed by string, plus
 * custom field configurations.
 */
using System.Collections.Generic;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project.CustomForms;

namespace RalreLia.Shared.Interfaces
{
	public interface IDetailHistory
	{
		Dictionary<string, string> HistoryToolTips { get; set; }
		Dictionary<string, List<DetailExtraInfo>> ExtraInfo { get; set; }
		Dictionary<string, int> TabHeaderCount { get; set; }
		List<CustomFieldClientConfig> DetailViewCustomFields { get; set; }
	}
}
