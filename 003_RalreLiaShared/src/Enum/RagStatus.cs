namespace RalreLia.Shared.Enum
{
	/// <summary>
	/// Used by the dashboard to track health of various projects
	/// </summary>
	public enum RagStatus
	{
		Red = 0,
		Amber = 1,
		Green = 2,
		Blue = 3
	}
}
