/*
 * Computes the Levenshtein edit distance, where each insertion, deletion or substitution costs 1,
 * using a single row of costs instead of a full matrix. The static Distance allocates a new row on
 * each call. An instance stores one string and reuses its costs buffer across DistanceFrom calls,
 * so concurrent calls on one instance would overwrite the same row.
 */
using RalreLia.Shared.Extensions;

namespace RalreLia.Api.Helpers
{
    class Levenshtein
    {
        private readonly string storedValue;
        private readonly int[] costs;
        
        /// <summary>
        /// Get the distance between value1 and value2
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <returns>int</returns>
        public static int Distance(string value1, string value2)
        {
            // An empty value2 returns value1's length; a null argument throws.
            if (value2.Length == 0)
            {
                return value1.Length;
            }
            // costs[j] holds the distance from the part of value1 handled so far to value2[0..j].
            // It starts at j+1, the cost of building that much of value2 from nothing.
            var costs = new int[value2.Length];
            for (int i = 0; i < costs.Length;)
            {
                costs[i] = ++i;
            }

            for (int i = 0; i < value1.Length; i++)
            {
                // cost carries the diagonal value from the previous row and previousCost the cell
                // just written; both start at i, the distance from the first i characters of
                // value1 to the empty string.
                int cost = i;
                int previousCost = i;
                char value1Char = value1[i];

                for (int j = 0; j < value2.Length; j++)
                {
                    int currentCost = cost;

                    cost = costs[j];
                    // On a mismatch the cell is one more than the smallest of the left, diagonal
                    // and upper cells; on a match it takes the diagonal unchanged. Example: "cat"
                    // and "cut" give 1.
                    if (value1Char != value2[j])
                    {
                        if (previousCost < currentCost)
                        {
                            currentCost = previousCost;
                        }
                        if (cost < currentCost)
                        {
                            currentCost = cost;
                        }
                        ++currentCost;
                    }
                    costs[j] = currentCost;
                    previousCost = currentCost;
                }
            }
            // The last cell is the distance between the two whole strings.
            return costs[costs.Length - 1];
        }
        
        /// <summary>
        /// The buffer is sized once to the stored string and rewritten on every DistanceFrom call.
        /// </summary>
        public Levenshtein(string value)
        {
            this.storedValue = value;
            this.costs = new int[this.storedValue.Length];
        }

        public int StoredLength => storedValue.Length;
        
        /// <summary>
        /// Get the distance from the internally stored string.
        /// </summary>
        /// <param name="value">string</param>
        /// <returns>int</returns>
        public int DistanceFrom(string value)
        {
            // Same algorithm as Distance, with the incoming value as the rows and the stored
            // string as the columns, so DistanceFrom(x) equals Distance(x, stored).
            if (this.costs.Length == 0)
                return value.Length;

            for (int i = 0; i < this.costs.Length;)
                this.costs[i] = ++i;

            for (int i = 0; i < value.Length; i++)
            {
                int cost = i;
                int previousCost = i;
                char value1Char = value[i];

                for (int j = 0; j < this.storedValue.Length;)
                {
                    int currentCost = cost;

                    cost = this.costs[j];
                    if (value1Char != this.storedValue[j])
                    {
                        if (previousCost < currentCost)
                            currentCost = previousCost;
                        if (cost < currentCost)
                            currentCost = cost;
                        ++currentCost;
                    }
                    this.costs[j++] = currentCost;
                    previousCost = currentCost;
                }
            }
            return this.costs[this.costs.Length - 1];
        }
    }
}
