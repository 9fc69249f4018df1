using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace DALVEREX.Telnora
{
    /// <summary>
    /// LUT grid class, for spatial partitioning of objects into grid cells
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class LUTGrid<T>
    {
        /// <summary>
        /// Cells stay null until the first item lands in them; a null cell reads as empty.
        /// </summary>
        private List<T>[,] grid;
        private double xmin;
        private double ymin;
        private double xmax;
        private double ymax;
        private int w;
        private int h;
        private double xscale;
        private double yscale;

        /// <summary>
        /// Lookup table grid
        /// </summary>
        /// <param name="xmin">Minimum X coordinate for the grid</param>
        /// <param name="ymin">Minimum Y coordinate</param>
        /// <param name="xmax">Maximum X coordinate</param>
        /// <param name="ymax">Maximum Y coordinate</param>
        /// <param name="width">Number of cells in the X direction</param>
        /// <param name="height">Number of cells in the Y direction</param>
        public LUTGrid(double xmin, double ymin, double xmax, double ymax, int width, int height)
        {
            grid = new List<T>[width, height];
            this.xmin = xmin;
            this.ymin = ymin;
            this.xmax = xmax;
            this.ymax = ymax;
            w = width;
            h = height;
            // Scale is cells per world unit. With xmin 0, xmax 100 and 10 cells, xscale is 0.1, so
            // world x 25 maps to grid 2.5, which is cell 2. This needs xmax > xmin and ymax >
            // ymin; otherwise the scale is infinite or negative.
            xscale = width / (xmax - xmin); yscale = height / (ymax - ymin); 
        }

        /// <summary>
        /// Add an item to a certain grid cell
        /// </summary>
        /// <param name="x">Grid X location</param>
        /// <param name="y">Grid Y location</param>
        /// <param name="data">Data to be stored at the location</param>
        private void InsertGridPoint(int x, int y, T data)
        {
            // Out-of-range cells are dropped without error, so a line that leaves the grid is
            // clipped, not rejected.
            if (x < 0 || x >= w || y < 0 || y >= h) return;
            if (grid[x, y] == null) grid[x, y] = new List<T>();
            grid[x, y].Add(data);
        }

        /// <summary>
        /// Get data from a grid cell
        /// </summary>
        /// <param name="x">Grid X location</param>
        /// <param name="y">Grid Y location</param>
        /// <returns>Data at the grid location</returns>
        private void GetGridPoint(int x, int y, Set<T> data)
        {
            if (x < 0 || x >= w || y < 0 || y >= h || grid[x, y] == null) return;
            data.AddRange(grid[x, y]);
        }

        /// <summary>
        /// Transform a point from world coordinate to grid coordinate
        /// </summary>
        /// <param name="x">World X location</param>
        /// <param name="y">World Y location</param>
        /// <returns>Grid location</returns>
        private void TransformToGrid(ref double x, ref double y)
        {
            // The result stays fractional and is not clamped. Its integer part is the cell index,
            // and the cell accessors discard indices outside the grid.
            x = (x - xmin) * xscale;
            y = (y - ymin) * yscale;
        }

        /// <summary>
        /// Insert a line into the grid
        /// </summary>
        /// <param name="x1">Start X location of the line</param>
        /// <param name="y1">Start Y location of the line</param>
        /// <param name="x2">End X location</param>
        /// <param name="y2">End Y location</param>
        /// <param name="data">Data to be stored in the grid for any grid cell the line passes though</param>
        public void InsertLine(double x1, double y1, double x2, double y2, T data)
        {
            TransformToGrid(ref x1, ref y1);
            TransformToGrid(ref x2, ref y2);
            TraverseCells(x1, y1, x2, y2, data, (x, y) => InsertGridPoint(x, y, data));
        }

        /// <summary>
        /// Get a list of grid objects a line passes through
        /// </summary>
        /// <param name="x1">Start X of the line</param>
        /// <param name="y1">Start Y</param>
        /// <param name="x2">End X</param>
        /// <param name="y2">End Y</param>
        /// <returns>List of all data held by the grid cells the line passes through. NOTE: Duplicate entries are possible</returns>
        public void GetLine(double x1, double y1, double x2, double y2, Set<T> res)
        {
            TransformToGrid(ref x1, ref y1);
            TransformToGrid(ref x2, ref y2);
            // Each visited cell adds its items as they come, so an item stored in several cells is
            // added once per cell.
            TraverseCells(x1, y1, x2, y2, res, (x, y) => GetGridPoint(x, y, res));
        }

        /// <summary>
        /// Called once per visited cell, in line order, with cell indices that may fall outside the
        /// grid.
        /// </summary>
        private delegate void LUTGridTraveral(int x, int y);

        /// <summary>
        /// Traverse over grid cells along a line. The grid cells are transversed in the order that they line passes though,
        /// starting at (x1, y1). Note that any grid cell touched by the line is traversed, meaning that it will pass though
        /// a diagonal collection of grid points when passing through a grid point diagonally.
        /// </summary>
        /// <param name="x1">Start X of the line</param>
        /// <param name="y1">Start Y</param>
        /// <param name="x2">End X</param>
        /// <param name="y2">End Y</param>
        /// <param name="data">Data to be passed to the traversal callback function</param>
        /// <param name="callback">Callback function for line traversal</param>
        private void TraverseCells(double x1, double y1, double x2, double y2, object data, LUTGridTraveral callback)
        {
            // tx and ty are the line parameters, from 0 at the start to 1 at the end, at which the
            // next vertical or horizontal cell boundary is crossed. dtx and dty are the parameter
            // steps for one whole cell.
            int sx = Math.Sign(x2 - x1);
            int sy = Math.Sign(y2 - y1);
            double dy = y2 - y1;
            double dx = x2 - x1;
            // When dx is zero, dtx is infinite.
            double dtx = Math.Abs(1.0 / dx);
            double dty = Math.Abs(1.0 / dy);
            double tx;
            double ty;
            // Example: x1 = 2.3 and x2 = 4.8 give dx = 2.5, tx = 0.7 / 2.5 = 0.28 and dtx = 0.4.
            if (dx > 0) tx = Math.Abs((Math.Ceiling(x1) - x1) / dx); else if (dx < 0) tx = Math.Abs((x1 - Math.Floor(x1)) / dx); else tx = dtx;
            if (dy > 0) ty = Math.Abs((Math.Ceiling(y1) - y1) / dy); else if (dy < 0) ty = Math.Abs((y1 - Math.Floor(y1)) / dy); else ty = dty;

            // A start lying exactly on a boundary would give t = 0. Moving on to the following
            // boundary keeps the loop from spending a step on a zero-length crossing.
            if (tx < 1e-9) tx += dtx;
            if (ty < 1e-9) ty += dty;
            
            // The start cell is taken halfway to the first crossing, so a start on a boundary
            // picks the cell the line moves into. Example: x1 = 3.0 with dx = -2 gives tx = 0.5
            // and x = Floor(2.5) = 2.
            int x = (int)Math.Floor(dx == 0 ? x1 : x1 + (dx * ((tx) * 0.5)));
            int y = (int)Math.Floor(dy == 0 ? y1 : y1 + (dy * ((ty) * 0.5)));

            // Iterate over the cells
            while (true)
            {
                callback(x, y);

                // Both parameters past 1 means no boundary is left before the end point, so the
                // current cell holds the end.
                if (tx >= 1 && ty >= 1) break; // Traversal complete
                
                // Step the axis whose boundary comes first. On an exact tie (through a corner) Y
                // steps first, so one diagonal neighbour cell is also visited.
                if (tx < ty)
                {
                    // Step X
                    tx += dtx;
                    x += sx;
                } else
                {
                    // Step Y
                    ty += dty;
                    y += sy;
                }
            }
            
        }


    }
}
