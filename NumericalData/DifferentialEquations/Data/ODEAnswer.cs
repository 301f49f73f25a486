using System.Collections.Generic;

namespace NumericalData.DifferentialEquations.Data
{
    /// <summary>
    /// The solution of a Cauchy problem.
    /// </summary>
    public class ODEAnswer
    {
        internal ODEAnswer(List<ODEPoint> odeValues)
        {
            OdeValues = odeValues;
        }

        /// <summary>
        /// The solution points in order of time, from the start point to the end of the interval.
        /// </summary>
        public List<ODEPoint> OdeValues { get; private set; }
    }
}
