using System;
using System.Collections.Generic;

using GraphEntities;

namespace NumericalData.Statistics
{
    /// <summary>
    /// Statistics of one method: for each diagnostic parameter a tuple of its name, its averages
    /// per dimention and its standard deviations per dimention (points with X = dimention).
    /// </summary>
    public class StatisticsContainer
    {
        private readonly List<Tuple<string, Points, Points>> _parameters;

        internal StatisticsContainer(string methodName, List<Tuple<string, Points, Points>> parameters)
        {
            MethodName = methodName;
            _parameters = parameters;
        }

        /// <summary>
        /// Readable name of the method.
        /// </summary>
        public string MethodName { get; private set; }

        public int NumberOfParameters
        {
            get { return _parameters.Count; }
        }

        public Tuple<string, Points, Points> this[int index]
        {
            get { return _parameters[index]; }
        }

        public static string GetPropNameFromStatTuple(Tuple<string, Points, Points> statTuple)
        {
            return statTuple.Item1;
        }

        public static Points GetAvgValuesFromStatTuple(Tuple<string, Points, Points> statTuple)
        {
            return statTuple.Item2;
        }

        /// <summary>
        /// Standard deviations per dimention.
        /// </summary>
        public static Points GetDispValuesFromStatTuple(Tuple<string, Points, Points> statTuple)
        {
            return statTuple.Item3;
        }
    }
}
