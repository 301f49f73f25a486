using System;

namespace NumericalData.Systems
{
    /// <summary>
    /// Solution of a system with the diagnostics of the run that obtained it. Every public
    /// property but the vector is listed in the answer panel.
    /// </summary>
    public class DiagnosticsAnswer
    {
        internal DiagnosticsAnswer(Vector answerVector, string methodName, int iterations, double error, TimeSpan time)
        {
            AnswerVector = answerVector;
            MethodName = methodName;
            Iterations = iterations;
            Error = error;
            Time = time;
        }

        public Vector AnswerVector { get; private set; }

        /// <summary>
        /// Readable name of the method that obtained the answer.
        /// </summary>
        public string MethodName { get; private set; }

        /// <summary>
        /// Number of iterations made.
        /// </summary>
        public int Iterations { get; private set; }

        /// <summary>
        /// Largest magnitude of the residual A * x - b of the answer.
        /// </summary>
        public double Error { get; private set; }

        /// <summary>
        /// Time taken by the solving.
        /// </summary>
        public TimeSpan Time { get; private set; }
    }
}
