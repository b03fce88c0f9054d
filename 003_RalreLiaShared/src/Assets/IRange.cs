/*
 * Generic range with two bounds, testing whether a value or a whole range falls inside.
 */
namespace RalreLia.Shared.Assets;

public interface IRange<T>
{
	T Start { get; }
	T End { get; }
	bool Includes(T value);
	bool Includes(IRange<T> range);
}
