/*
 * Gives the defects module its base setup for ModuleType.Defects, plus a filter helper typed to
 * DefectsList and a CRUD helper, both sharing one ApiClient.
 */
using RalreLia.Api.Modules.Shared;
using RalreLia.Api.Modules.Specific;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.Defects;
using RestSharp;

namespace RalreLia.Api.Modules
{
	public class Defects : ModuleBase
	{
		/// <summary>
		/// Passed to DefectCrud, whereas Filters is given the ModuleType instead.
		/// </summary>
		private const string ApiModuleName = "Defects";

		public Filters<DefectsList> Filters { get; set; }
		public DefectCrud Crud { get; set; }

		public Defects(ApiClient apiClient) : base(ModuleType.Defects, apiClient)
		{
			// ModuleType and ApiClient are already set here because the base constructor runs
			// first.
			Filters = new Filters<DefectsList>(ModuleType, ApiClient);
			Crud = new DefectCrud(ApiModuleName, ApiClient);
		}
	}
}
