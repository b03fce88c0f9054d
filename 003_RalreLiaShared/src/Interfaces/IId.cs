/*
 * Contract for an object with a settable integer Id.
 */
namespace RalreLia.Shared.Interfaces;

public interface IId
{
	int Id { get; set; }
}
