/*
 * Lists and maps the values of an enum type T, and tests whether a value is among a set of
 * options.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace renvaZa.Infrastructure
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Each name is parsed back to its value; T is not constrained, so a type that is not an
        /// enum makes Enum.GetNames throw ArgumentException.
        /// </summary>
        public static IList<T> ToList<T>() => Enum.GetNames(typeof(T))
          .Select(s => (T)Enum.Parse(typeof(T), s))
          .ToList();
        /// <summary>
        /// If two names share one value, the list holds that value twice and building the
        /// dictionary throws on the duplicate key.
        /// </summary>
        public static IDictionary<T, string> ToDictionary<T>() => ToList<T>()
          .ToDictionary(k => k, e => Enum.GetName(typeof(T), e));

        public static bool IsEither<T>(T currentValue, params T[] options)
        {
            // An empty options array skips the loop and returns false.
            var count = options.Count();

            for (int i = 0; i < count; i++)
            {
                if (options[i].Equals(currentValue))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
