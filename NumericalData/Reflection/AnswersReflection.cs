using System;
using System.Collections.Generic;
using System.Linq;

using NumericalData.Systems;

namespace NumericalData.Reflection
{
    /// <summary>
    /// Reads the diagnostics of answers by reflection.
    /// </summary>
    public static class AnswersReflection
    {
        /// <summary>
        /// Name and value text of every public property of the answer except its vector, in
        /// declaration order.
        /// </summary>
        public static Dictionary<string, string> GetNameValuesDictionary(DiagnosticsAnswer answer)
        {
            return answer.GetType().GetProperties()
                .Where(property => property.PropertyType != typeof(Vector))
                .ToDictionary(property => property.Name, property => Convert.ToString(property.GetValue(answer)));
        }
    }
}
