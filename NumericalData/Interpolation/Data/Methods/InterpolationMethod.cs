namespace NumericalData.Interpolation.Data.Methods
{
    /// <summary>
    /// A way of interpolating the grid of a valid <see cref="ExpressionContainer"/>.
    /// </summary>
    public abstract class InterpolationMethod
    {
        public abstract InterpolatedFunction ExecuteFunction(ExpressionContainer container);
    }
}
