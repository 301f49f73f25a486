using System.ComponentModel;
using NumericalData.DifferentialEquations.Data;

namespace NumericalData.DifferentialEquations.Methods
{
    /// <summary>
    /// A method that solves a Cauchy problem with a step adapted to the local error, meant to run
    /// on a BackgroundWorker.
    /// </summary>
    public interface IAdaptiveAsyncSolvable
    {
        /// <summary>
        /// Solves starting with a step of h and keeping the estimated error of each step within
        /// epsilon, reporting progress to the worker; returns null when the worker asks to cancel.
        /// </summary>
        ODEAnswer AsyncAdaptiveSolve(double h, BackgroundWorker worker, double epsilon);
    }
}
