/*
 * Converts a PostScript file to a DXF drawing from the command line. Main parses the arguments and
 * runs the interpreter against a DXFOutDevice. That device receives each stroked or filled path,
 * flattens it into polylines in a Region2d, and queues it in DXFOutData with a palette color
 * index. After interpretation, WriteToFile emits the queued regions as POLYLINE entities in a
 * single ENTITIES section. The -l option turns fills into thin outlines instead of solids.
 */
using System;
using System.Collections.Generic;

using DALVEREX.Telnora;
using PSN;

using System.Drawing;
using System.Drawing.Drawing2D;
using PathPointType = System.Drawing.Drawing2D.PathPointType;

using System.IO;

namespace PS2DXF
{
	class Program
	{
		static int Main(string[] args)
		{
			Console.WriteLine("PS to DXF Converter (C) Contoso Tools 2007");
			if (args.Length < 2)
			{
				Console.WriteLine("Usage: PS2DXF [options] infile.ps outfile.dxf");
				Console.WriteLine("Available options:");
				Console.WriteLine("-l Output lines only (no filled areas)");

				return -1;
			}
			string infile = null;
			string outfile = null;
			bool lines_only = false;
			// Arguments starting with '-' are options, and only "-l" is recognized. The first
			// other argument is the input and the second the output; any further one only prints a
			// warning and parsing continues.
			foreach (string param in args)
			{
				if (param.Length > 0 && param[0] == '-')
				{
					if (param == "-l")
					{
						lines_only = true;
					}
				}
				else if (infile == null)
				{
					infile = param;
				}
				else if (outfile == null)
				{
					outfile = param;
				}
				else
				{
					Console.WriteLine("Invalid parameter list");
				}
			}

			if (!File.Exists(infile))
			{
				Console.WriteLine("Error: cant open infile '" + infile + "'");
				return -1;
			}

			DXFOutDevice dxfout = new DXFOutDevice();
			dxfout.LinesOnly = lines_only;

			Interpreter interp = new Interpreter(dxfout);
			ExecutionContext ctxt = new ExecutionContext(interp);
			try
			{
				Console.WriteLine("Interpreting postscript file...");
				ctxt.DoFile(infile);
				Console.WriteLine("Writing " + dxfout.dxfdata.outdata.Count.ToString() + " objects to dxf output...");
				dxfout.dxfdata.WriteToFile(outfile);
				Console.WriteLine("Done.");
			}
			catch (Exception exc)
			{
				Console.WriteLine(exc);
				return -1;
			}
			return 0;
		}
	}

	/// <summary>
	/// Device that turns the interpreter's drawing calls into DXF entries collected in dxfdata;
	/// images are ignored.
	/// </summary>
	public class DXFOutDevice : Device
	{
		public DXFOutData dxfdata = new DXFOutData();

		private System.Drawing.Drawing2D.Matrix idmat =
			new System.Drawing.Drawing2D.Matrix();

		public bool LinesOnly;

		public override void Clear()
		{
			// Ends the run by throwing Quit instead of clearing any drawing state.
			throw new Quit("Terminated by clear");
		}

		public override void DefaultClip(out double x1, out double y1, out double x2, out double y2)
		{
			// Page of 210 by 297 units, which is A4 in millimetres and matches the DefaultMatrix
			// scale.
			x1 = 0.0;
			y1 = 0.0;
			x2 = 210.0;
			y2 = 297.0;
		}

		public override Matrix2d DefaultMatrix
		{
			get
			{
				// 0.352777... is 25.4/72, converting PostScript points to millimetres, so 72 pt
				// maps to 25.4 mm.
				Matrix2d tmp = Matrix2d.CreateScaling(0.352777777, 0.352777777);
				return tmp;
			}
		}

		public override void DrawImage(System.Drawing.Image img, Point2d pos, Point2d xaxis, Point2d yaxis)
		{
			//dummy >:D
		}

		/// <summary>
		/// Flattens curves with a 0.01 tolerance and splits the result into one Poly2d per figure,
		/// skipping figures with fewer than two points. Example: types Start, Line, Line,
		/// Line|CloseSubpath give closed=[true] and one closed four-node poly, added at the close
		/// point.
		/// </summary>
		private Region2d GraphicsPathToRegion(GraphicsPath gpath)
		{
			// libgdiplus's Flatten drops the close flag of curved figures, so the flags are read first.
			List<bool> closed = new List<bool>();
			foreach (byte t in gpath.PathData.Types)
				if (t == (byte)PathPointType.Start) closed.Add(false);
				else if ((t & (byte)PathPointType.CloseSubpath) != 0) closed[closed.Count - 1] = true;
			// Index into closed; it is advanced at each Start so closed[figure] belongs to the
			// figure being built.
			int figure = -1;
			gpath.Flatten(idmat, 0.01f);
			PathData pd = gpath.PathData;

			Region2d reg = new Region2d();

			Poly2d tempp = new Poly2d();

			for (int i = 0; i < pd.Points.Length; ++i)
			{
				int type = pd.Types[i];
				if (type == (int)PathPointType.Start)
				{
					// A new Start flushes the previous unclosed figure, taking its closed flag
					// from the list read before flattening.
					if (tempp.NodeCount >= 2)
					{
						tempp.Closed = closed[figure];
						reg.Add(tempp);
					}
					figure++;
					tempp.Clear();
					tempp.Add((double)pd.Points[i].X, (double)pd.Points[i].Y);
				}
				else if (type == (int)PathPointType.Line)
				{
					tempp.Add((double)pd.Points[i].X, (double)pd.Points[i].Y);
				}
				else if (type == (int)(PathPointType.Line | PathPointType.CloseSubpath))
				{
					// A close marker ends the figure at once and empties tempp, so neither the
					// next Start nor the final check adds it again.
					tempp.Add((double)pd.Points[i].X, (double)pd.Points[i].Y);
					tempp.Closed = true;
					if (tempp.NodeCount >= 2)
					{
						reg.Add(tempp);
					}
					tempp.Clear();
				}
			}
			// Flushes the last figure when the path ends without a close marker.
			if (tempp.NodeCount >= 2)
			{
				tempp.Closed = closed[figure];
				reg.Add(tempp);
			}

			return reg;
		}

		public int ColorToRGB(System.Drawing.Color c)
		{
			// Packs the color into 0xRRGGBB and drops alpha; (255,128,0) gives 0xFF8000, which is
			// 16744448.
			int rgb = (c.R << 16) | (c.G << 8) | c.B;
			return rgb;
		}

		public override void DrawPath(PSN.Path path, System.Drawing.Color color, double lwt, Matrix2d transform)
		{
			GraphicsPath gpath = path.ToGraphicsPath();
			Region2d reg = GraphicsPathToRegion(gpath);
			int rgb = ColorToRGB(color);
			dxfdata.AddPolyLine(reg, rgb, lwt);
		}

		public override void FillPath(PSN.Path path, System.Drawing.Color color, System.Drawing.Drawing2D.FillMode fillmode)
		{
			// In lines-only mode a fill becomes an outline of weight 0.25 drawn through DrawPath
			// instead of a solid.
			if (LinesOnly)
			{
				this.DrawPath(path, color, 0.25, new Matrix2d());
				return;
			}

			GraphicsPath gpath = path.ToGraphicsPath();
			Region2d reg = GraphicsPathToRegion(gpath);
			int rgb = ColorToRGB(color);
			dxfdata.AddSolid(reg, rgb);
		}

		public override void Message(string txt)
		{
			Console.WriteLine(txt);
		}

		public override void PageDone()
		{
			// Like Clear, this ends the run by throwing Quit.
			throw new Quit("Terminated by 'PageDone'");
		}
	}
	/// <summary>
	/// Queue of output entries in call order, with colors reduced to DXF palette indices through
	/// one shared cache.
	/// </summary>
	public class DXFOutData
	{
		public void AddPolyLine(Region2d region, int rgb, double lineweight)
		{
			DXFOutNode node = new DXFOutNode(region, false, this.colorcache.RGBToIndex(rgb), lineweight);
			outdata.Add(node);

		}
		public void AddSolid(Region2d region, int rgb)
		{
			// Solids get a fixed line weight of 1.0.
			DXFOutNode node = new DXFOutNode(region, true, this.colorcache.RGBToIndex(rgb), 1.0);
			outdata.Add(node);

		}

		public List<DXFOutNode> outdata = new List<DXFOutNode>();

		private DXFColorCache colorcache = new DXFColorCache();

		public void WriteToFile(string filename)
		{
			StreamWriter stream = File.CreateText(filename);

			// DXF is written as pairs of lines, a group code followed by its value.
			stream.WriteLine(@" 0");
			stream.WriteLine(@"SECTION");
			stream.WriteLine(@" 2");
			stream.WriteLine(@"ENTITIES");

			foreach (DXFOutNode node in this.outdata)
			{
				// Each Poly2d of a region becomes its own POLYLINE entity, with the node's color
				// index.
				foreach (Poly2d p in node.Region.Polys)
				{
					WriteThickPoly(stream, p, node.LineWeight, node.ColorIndex);
				}
			}

			stream.WriteLine(@"0");
			stream.WriteLine(@"ENDSEC");
			stream.WriteLine(@"0");
			stream.WriteLine(@"EOF");

			stream.Close();
		}

		private void WriteThickPoly(StreamWriter stream, Poly2d poly, double lwt, int colorindex)
		{
			// Writes one POLYLINE. Code 8 puts it on layer 0, 62 sets the color index, 66 with
			// value 1 says VERTEX entities follow, and 70 with value 1 marks it closed.
			stream.WriteLine(@"0");
			stream.WriteLine(@"POLYLINE");
			stream.WriteLine(@"8");
			stream.WriteLine(@"0");
			stream.WriteLine(@"62");
			stream.WriteLine(colorindex.ToString());
			stream.WriteLine(@"66");
			stream.WriteLine(@"1");
			stream.WriteLine(@"10");
			stream.WriteLine(@"0.0");
			stream.WriteLine(@"20");
			stream.WriteLine(@"0.0");
			stream.WriteLine(@"30");
			stream.WriteLine(@"0.0");

			if (poly.Closed)
			{
				stream.WriteLine(@"70");
				stream.WriteLine(@"1");
			}

			for (int i = 0; i < poly.NodeCount; ++i)
			{
				stream.WriteLine(@" 0");
				stream.WriteLine(@"VERTEX");
				stream.WriteLine(@" 8");
				stream.WriteLine(@"0");

				stream.WriteLine(@" 10");
				stream.WriteLine(RTOS(((Point2d)poly[i]).x));
				stream.WriteLine(@" 20");
				stream.WriteLine(RTOS(((Point2d)poly[i]).y));
				stream.WriteLine(@" 30");
				stream.WriteLine(@"0.0");

				// Bulge code 42 is written only when the bulge differs from zero by more than
				// 1e-6, so straight segments stay plain.
				double bulge = poly[i].Bulge;
				if (Math.Abs(bulge) > 0.000001)
				{
					stream.WriteLine(@" 42");
					stream.WriteLine(RTOS(bulge));
				}
			}

			// SEQEND ends the vertex list of this POLYLINE.
			stream.WriteLine(@" 0");
			stream.WriteLine(@"SEQEND");
		}
		/// <summary>
		/// Formats a real number as an invariant-culture string
		/// </summary>
		private static string RTOS(double lwt)
		{
			// Invariant culture keeps '.' as the decimal separator whatever the system locale.
			return lwt.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

	}
	/// <summary>
	/// One entry per DrawPath or FillPath call. Region may hold several polylines, all written with
	/// the same color index.
	/// </summary>
	public class DXFOutNode
	{
		public Region2d Region;
		public bool Solid;
		public int ColorIndex;
		public double LineWeight;
		public DXFOutNode(Region2d region, bool solid, int colorindex, double lwt)
		{
			this.Region = region;
			this.ColorIndex = colorindex;
			this.Solid = solid;
			this.LineWeight = lwt;
		}
	}
}
