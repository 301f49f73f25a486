using System.ComponentModel;
using NumericalData.DifferentialEquations.Data;

namespace NumericalData.DifferentialEquations.Methods
{
    /// <summary>
    /// A method that solves a Cauchy problem with a fixed step, meant to run on a BackgroundWorker.
    /// </summary>
    public interface IAsyncSolvable
    {
        /// <summary>
        /// Solves with steps of h, reporting progress to the worker; returns null when the worker
        /// asks to cancel.
        /// </summary>
        ODEAnswer AsyncSolve(double h, BackgroundWorker worker);
    }
}
