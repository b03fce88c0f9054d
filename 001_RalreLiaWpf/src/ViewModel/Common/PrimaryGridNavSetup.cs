/*
 * Message payload carrying a module type and a MyItemsOnly flag that defaults to false;
 * ContactGridViewModel receives it through WeakReferenceMessenger.
 */
using RalreLia.Shared.Enum;

namespace RalreLia.Wpf.ViewModel.Common
{
	public class PrimaryGridNavSetup
	{
		public ModuleType ModuleType { get; set; }
		public bool MyItemsOnly { get; set; }

		public PrimaryGridNavSetup(ModuleType moduleType, bool myItemsOnly = false)
		{
			ModuleType = moduleType;
			MyItemsOnly = myItemsOnly;
		}
	}
}
