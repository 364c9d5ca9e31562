// Stand-in for DotNetMatrix (the .NET port of the JAMA matrix library, not served by any registry) and the
// LeastSquareSolver placed in its namespace: only the members the project calls, handed on to MathNet.Numerics.
using System;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Factorization;

namespace DotNetMatrix
{
    public class GeneralMatrix
    {
        private readonly Matrix<double> matrix;

        public GeneralMatrix(int rows, int columns)
            : this(Matrix<double>.Build.Dense(rows, columns))
        {
        }

        private GeneralMatrix(Matrix<double> matrix)
        {
            this.matrix = matrix;
        }

        public void SetElement(int row, int column, double value)
        {
            matrix[row, column] = value;
        }

        public double GetElement(int row, int column)
        {
            return matrix[row, column];
        }

        /// <summary>
        /// The solution X of this * X = B: exact for a square matrix, least squares for more rows than
        /// columns. Like JAMA, throws when the matrix is singular or rank deficient.
        /// </summary>
        public GeneralMatrix Solve(GeneralMatrix b)
        {
            QR<double> qr = matrix.RowCount < matrix.ColumnCount ? null : matrix.QR();
            if (qr == null || !qr.IsFullRank)
            {
                throw new InvalidOperationException("Matrix is rank deficient.");
            }
            return new GeneralMatrix(qr.Solve(b.matrix));
        }
    }

    public static class LeastSquareSolver
    {
        /// <summary>
        /// The least-squares polynomial of the given degree through the points, coefficients lowest
        /// order first; null when the points cannot determine it.
        /// </summary>
        public static double[] Solve(double[] x, double[] y, int degree)
        {
            if (x.Length != y.Length || x.Length <= degree || degree < 0)
            {
                return null;
            }
            // The Vandermonde system in least squares, as MathNet's Fit.Polynomial solves it.
            QR<double> qr = Matrix<double>.Build.Dense(x.Length, degree + 1, (i, j) => Math.Pow(x[i], j)).QR();
            if (!qr.IsFullRank)
            {
                return null;
            }
            return qr.Solve(Vector<double>.Build.Dense(y)).ToArray();
        }

        public static double Evaluate(double[] coefficients, double x)
        {
            return Polynomial.Evaluate(x, coefficients);
        }
    }
}
