namespace NumericalData.Interpolation.Data.Methods
{
    /// <summary>
    /// Interpolation by Stirling's central-difference formula.
    /// </summary>
    public class StirlingMethod : InterpolationMethod
    {
        public override InterpolatedFunction ExecuteFunction(ExpressionContainer container)
        {
            return new StirlingFunction(container);
        }
    }
}
