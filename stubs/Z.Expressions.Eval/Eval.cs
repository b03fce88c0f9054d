// Stand-in for Z.Expressions.Eval's Eval (namespace Z.Expressions), written from the calls of
// 001_RalreLiaWpf. DynamicExpresso parses the C# expression and evaluates it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using DynamicExpresso;

namespace Z.Expressions
{
    public static class Eval
    {
        private static readonly Interpreter Interpreter = new Interpreter();
        private static readonly ConcurrentDictionary<string, HashSet<string>> Names = new ConcurrentDictionary<string, HashSet<string>>();
        private static readonly ConcurrentDictionary<string, Lambda> Parsed = new ConcurrentDictionary<string, Lambda>();

        /// <summary>
        /// Evaluates the C# expression with the dictionary entries it names as variables of the
        /// value's own type; DBNull and null values are null variables of type object. Parsed
        /// expressions are kept for the next call with the same variable types.
        /// </summary>
        public static T Execute<T>(string code, IDictionary<string, object> parameters)
        {
            HashSet<string> names = Names.GetOrAdd(code, c => new HashSet<string>(Interpreter.DetectIdentifiers(c).UnknownIdentifiers));
            Parameter[] variables = parameters
                .Where(p => names.Contains(p.Key))
                .Select(p => p.Value is null or DBNull ? new Parameter(p.Key, typeof(object), null) : new Parameter(p.Key, p.Value))
                .ToArray();

            string key = typeof(T).FullName + "|" + string.Join("|", variables.Select(v => v.Name + ":" + v.Type.FullName)) + "|" + code;
            Lambda lambda = Parsed.GetOrAdd(key, _ => Interpreter.Parse(code, typeof(T), variables));

            return (T)lambda.Invoke(variables);
        }
    }
}
