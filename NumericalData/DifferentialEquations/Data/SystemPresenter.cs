using System.Collections.Generic;

namespace NumericalData.DifferentialEquations.Data
{
    /// <summary>
    /// The text of a system, for listing it.
    /// </summary>
    public class SystemPresenter
    {
        public SystemPresenter(CauchyProblemContainer container)
        {
            Equations = new List<string>(container.Dimensionality);
            for (int i = 0; i < container.Dimensionality; i++)
            {
                string name = CauchyProblemContainer.VariableName(i);
                Equations.Add(string.Format("{0}' = {1},   {0}({2}) = {3}",
                    name, container.Expressions[i], container.TimeIntervalStart, container.StartValues[i]));
            }
        }

        /// <summary>
        /// One line per equation, with its start value: "y1' = -y1,   y1(0) = 1".
        /// </summary>
        public List<string> Equations { get; private set; }
    }
}
