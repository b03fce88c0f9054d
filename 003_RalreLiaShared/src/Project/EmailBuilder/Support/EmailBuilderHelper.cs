/*
 * Checks whether every given value equals the first one, and treats an empty argument list as all
 * equal.
 */
using System.Diagnostics.CodeAnalysis;

namespace RalreLia.Shared.Project.EmailBuilder.Support
{
    public class EmailBuilderHelper
    {
        public static bool AreEqual<T>(params T[] values)
        {
            if (!values.Any()) return true;

            var firstValue = values.First();

            return values.All(v => v.Equals(firstValue));
        }
    }
}
