using System;
using System.Collections.Generic;
using System.Linq;

using NumericalData.Base;
using NumericalData.SolvationMethods.Async;
using NumericalData.Systems;

namespace NumericalData.Reflection
{
    /// <summary>
    /// Finds the solvation methods of this library by reflection.
    /// </summary>
    public static class SolvationMethodsReflection
    {
        /// <summary>
        /// One instance of every concrete TraceableIterationMethod, keyed by its readable name
        /// and ordered by it.
        /// </summary>
        public static Dictionary<string, IAsyncSolvable<DiagnosticsAnswer>> GetAsyncableTraceableIterationMethodsDictionary()
        {
            return typeof(TraceableIterationMethod).Assembly.GetTypes()
                .Where(type => type.IsSubclassOf(typeof(TraceableIterationMethod)) && !type.IsAbstract)
                .Select(type => (TraceableIterationMethod)Activator.CreateInstance(type))
                .OrderBy(method => method.Name)
                .ToDictionary(method => method.Name, method => (IAsyncSolvable<DiagnosticsAnswer>)method);
        }
    }
}
