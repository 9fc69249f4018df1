/*
 * Wraps a rectangular double[,] with construction, element access, text output, transposition and
 * solving of square linear systems. Solve runs LUDecompose on a copy, then calls LUSubstitute on
 * the decomposed matrix, because substitution reads L and U from that matrix's own array. Both
 * steps return null when a diagonal entry falls below 1e-6, since rows are never swapped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DALVEREX.Telnora
{
    public class RealMatrix
    {
        private double[,] matrix;

        public RealMatrix(int rows, int columns)
        {
            matrix = new double[rows,columns];
        }

        /// <summary>
        /// With copy false the caller's array is shared, so writes from either side show in the
        /// other until Transpose puts a new array in its place.
        /// </summary>
        public RealMatrix(double[,] matrix, bool copy = true)
        {
            if (copy)
            {
                int rows = matrix.GetLength(0);
                int columns = matrix.GetLength(1);
                this.matrix = new double[rows, columns];
                for (int r = 0; r < rows; r++)
                    for (int c = 0; c < columns; c++)
                        this.matrix[r, c] = matrix[r, c];
            }
            else this.matrix = matrix;
        }

        public RealMatrix(int numRows, params double[] elements)
        {
            // Elements are read row by row. For example, 2 rows and 6 elements give 3 columns,
            // while 7 elements also give 3 columns but fail the check because 3*2 is not 7.
            int cols = elements.Length / numRows;
            if (cols * numRows != elements.Length)
                throw new Exception("Invalid number of elements in RealMatrix constructor");
            matrix = new double[numRows, cols];
            int offset = 0;
            for (int r = 0; r < numRows; r++)
                for (int c = 0; c < cols; c++)
                    matrix[r, c] = elements[offset++];
        }

        public RealMatrix(RealMatrix tocopy)
        {
            int rows = tocopy.RowCount;
            int columns = tocopy.ColumnCount;
            matrix = new double[rows,columns];
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < columns; c++)
                    matrix[r, c] = tocopy.matrix[r, c];
        }

        public static RealMatrix CreateIdentity(int dim)
        {
            RealMatrix m = new RealMatrix(dim, dim);
            for (int d = 0; d < dim; d++)
                m[d, d] = 1;
            return m;
        }

        public int RowCount { get { return matrix.GetLength(0); } }
        public int ColumnCount { get { return matrix.GetLength(1); } }

        public double this[int i, int j]
        {
            get { return matrix[i, j]; }
            set { matrix[i, j] = value; }
        }

        public override string ToString()
        {
            int rows = RowCount;
            int cols = ColumnCount;

            List<string> rowList = new List<string>();
            for (int r = 0; r < rows; r++)
            {
                List<string> cellList = new List<string>();
                for (int c = 0; c < cols; c++)
                    cellList.Add(matrix[r, c].ToString(CultureInfo.InvariantCulture));
                rowList.Add(String.Join(",", cellList));
            }
            // For [[1,2],[3,4]] this gives "[1,2],[3,4]". The invariant culture keeps '.' as the
            // decimal separator.
            return "[" + String.Join("],[", rowList) + "]";
        }

        public bool Square { get { return RowCount == ColumnCount; } }

        public void Transpose()
        {
            int rows = RowCount;
            int columns = ColumnCount;
            double[,] mnew = new double[columns, rows];
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < columns; j++)
                    mnew[j, i] = matrix[i, j];
            matrix = mnew;
        }

        public RealMatrix GetTransposed()
        {
            RealMatrix trans = new RealMatrix(this);
            trans.Transpose();
            return trans;
        }

        /// <summary>
        /// Crout-style decomposition, assuming a square matrix. Entries on or below the diagonal
        /// hold L, and entries above it hold U with an implied unit diagonal. Filling row by row
        /// works because each entry needs only earlier rows and earlier columns of its own row. For
        /// [[2,1],[4,3]] the result is [[2,0.5],[4,1]].
        /// </summary>
        private RealMatrix LUDecompose()
        {
            RealMatrix result = new RealMatrix(this);
            int rank = RowCount;
            for (int r = 0; r < rank; r++)
                for (int c = 0; c < rank; c++)
                {
                    double sum = result[r, c];
                    for (int i = 0; i < Math.Min(r, c); i++)
                        sum -= result[r, i] * result[i, c];
                    if (c > r)
                    {
                        double a = result[r, r];
                        // Without row exchanges, a pivot this small cannot be divided by, so the
                        // whole decomposition returns null.
                        if (Math.Abs(a) < 0.000001) 
                            return null;
                        sum /= a;
                    }
                    result[r, c] = sum;
                }
            return result;
        }

        /// <summary>
        /// Expects the layout produced by LUDecompose. Forward substitution solves L y = v,
        /// dividing by L's diagonal, whose product is the determinant. Back substitution then
        /// solves U x = y, and U's unit diagonal means no division is needed. Continuing
        /// [[2,1],[4,3]] with v = [3,7] gives y = [1.5,1], x = [1,1] and det = 2.
        /// </summary>
        private double[] LUSubstitute(double[] vq, out double det)
        {
            // Substitution works on a copy, so the caller's vector is left as it was.
            double[] temp = vq.Clone() as double[];
            int rank = temp.Length;
            det = 1;

            //SubstituteForward
            for (int r = 0; r < rank; r++)
            {
                double sum = temp[r];
                for (int c = 0; c < r; c++)
                    sum -= matrix[r, c] * temp[c];
                double a = matrix[r, r];
                if (Math.Abs(a) < 0.000001)
                    return null;
                sum /= a;

                temp[r] = sum;
                det *= matrix[r,r];
            }
            //SubstituteBackwards
            for (int r = rank - 1; r >= 0; r--)
            {
                double sum = temp[r];
                for (int c = r + 1; c < rank; c++)
                    sum -= matrix[r, c] * temp[c];
                temp[r] = sum;
            }
            return temp;
        }

        private double[] LUSubstitute(double[] v)
        {
            double det;
            return LUSubstitute(v, out det);
        }

        /// <summary>
        /// v needs RowCount entries. The result is null if a near-zero pivot is found in either
        /// step.
        /// </summary>
        public double[] Solve(double[] v)
        {
            RealMatrix lu = LUDecompose();
            return lu == null ? null : lu.LUSubstitute(v);
        }
    }
}
