/*
 * Holds the interpreter's drawing parameters: line style, the current transformation matrix, the
 * path being built, the current point, and the colour, dash, transfer and screen settings. Path
 * operators map user-space coordinates through ctm before storing them, so the path and the
 * current point are kept in device space. CopyTo produces a copy for save/restore, and the colour
 * methods run the transfer procedure on the interpreter's stacks before building GDI pens and
 * brushes.
 */
using System;
using DALVEREX.Telnora;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PSN
{
	/// <summary>
	/// The datastructure representing the grafic state of ghostscript.
	/// </summary>
	public class GraphicState
	{
		public int			savelevel;
		public int			linecap;
		public int			linejoin;
		public double		linewidth;
		public double		miterlimit;
		public double		flat;
		public Matrix2d		ctm;
		public Path			path;
		/// <summary>
		/// Current point in device space. Null means there is none, and then CurrentPoint and the
		/// relative operators throw nocurrentpoint.
		/// </summary>
		Point2d				currentdevicepoint;
		public Device		device;
		public TArray		dashpattern;
		public double		dashoffset;
		public ColorSpace	currentcolorspace;
		public double		currentgray;
		public double		currentred;
		public double		currentgreen;
		public double		currentblue;
		public TArray		currenttransfer;
		public TArray		spotfunction;
		public double		screenfrequency;
		public double		screenangle;
		FontDecoder			fontdecoder;
		
		internal FontDecoder FontDecoder
		{
			get
			{
				return fontdecoder;
			}
			set
			{
				fontdecoder = value;
			}
		}

		/// <summary>
		/// Starts with cap and join codes 0, width 1, miter limit 10, flatness 1, a new ctm and an
		/// empty path. There is no current point, the colour is black in DeviceGray, and the dash,
		/// transfer and spot arrays are empty.
		/// </summary>
		public GraphicState(ExecutionContext ps, Device userdevice, int savelevel)
		{
			this.savelevel = savelevel;
			linecap = 0;
			linejoin = 0;
			linewidth = 1.0;
			miterlimit = 10.0;
			flat = 1.0;
			ctm = new Matrix2d();
			path = new Path();
			device = userdevice;
			dashpattern = new TArray(ps.CurrentMemory, 0, true);
			dashoffset = 0.0;
			currentcolorspace = ColorSpace.DeviceGray;
			currentgray = 0.0;
			currentred = 0.0;
			currentgreen = 0.0;
			currentblue = 0.0;
			currenttransfer = new TArray(ps.CurrentMemory, 0, false);
			spotfunction = new TArray(ps.CurrentMemory, 0, false);
			screenfrequency = 60.0;
			screenangle = 0.0;
		}

		/// <summary>
		/// Copies every field except savelevel, which the target keeps. Matrix, path, current
		/// point, dash array and spot array are duplicated, so later edits to either state stay
		/// apart. Device, font decoder and the transfer array are assigned directly rather than
		/// cloned. Returns the target.
		/// </summary>
		public object CopyTo(GraphicState gs)
		{
			gs.linecap = linecap;
			gs.linejoin = linejoin;
			gs.linewidth = linewidth;
			gs.miterlimit = miterlimit;
			gs.flat = flat;
			gs.ctm = new Matrix2d(ctm);
			gs.path = new Path(path);
			gs.currentdevicepoint = currentdevicepoint == null ? null : new Point2d(currentdevicepoint);
			gs.fontdecoder = fontdecoder;
			gs.device = device;
			gs.currentcolorspace = currentcolorspace;
			gs.currentgray = currentgray;
			gs.currentred = currentred;
			gs.currentgreen = currentgreen;
			gs.currentblue = currentblue;
			gs.dashpattern = (TArray) dashpattern.Clone();
			gs.dashoffset = dashoffset;
			gs.currenttransfer = currenttransfer;
			gs.spotfunction = (TArray) spotfunction.Clone();
			gs.screenfrequency = screenfrequency;
			gs.screenangle = screenangle;
			return gs;
		}

		/// <summary>
		/// Transfer a 0-1 color value according to gs.currenttransfer.
		/// Throws a typecheck if the transfer function misbehaves.
		/// </summary>
		public double TransferColor(ExecutionContext ps, double inval)
		{
			// The transfer procedure must consume the pushed input and leave one number, which is
			// read and then popped. If the top is not a number, the typecheck is thrown with that
			// value still on the stack.
			ps.PushOp(new TReal(inval));
			currenttransfer.Exec(ps);
			TNumber result = ps.PeekOp(-1) as TNumber;
			if(result == null)
			{
				throw new Stop(PostScriptError.typecheck, "Colortransfer => missbehaving currenttransfer procedure");
			}
			double d = result.RealValue;
			ps.PopOp(1);
			return d;
		}


		/// <summary>
		/// Fills r, g, and b with 0-1 color values from the graphic state,
		/// taking setrgbcolor and setgray, and applying any color transfer function.
		/// </summary>
		public void GetRealColor(ExecutionContext ps, out double r, out double g, out double b)
		{
			// CMYK reads the same red, green and blue fields as RGB, and the transfer is applied
			// only when its array is non-empty. Gray always goes through TransferColor and is
			// copied to all three channels. Other colour spaces raise a plain Exception rather
			// than a Stop.
			if(currentcolorspace == ColorSpace.DeviceRGB || currentcolorspace == ColorSpace.DeviceCMYK)
			{
				r = currentred;
				g = currentgreen;
				b = currentblue;
				if(currenttransfer.Length > 0)
				{
					r = TransferColor(ps, r);
					g = TransferColor(ps, g);
					b = TransferColor(ps, b);
				}
			}
			else if(currentcolorspace == ColorSpace.DeviceGray)
			{
				double c = TransferColor(ps, currentgray);
				r = c;
				g = c;
				b = c;
			}
			else
			{
				throw new Exception("Unsupported colorspace");
			}
		}


		/// <summary>
		/// Create a GDI pen begased on the current graphic state
		/// </summary>
		public Pen CreatePen(ExecutionContext ps)
		{
			double r;
			double g;
			double b;
			// The colour comes from ps.GraphicState, while width, caps and joins come from this
			// instance.
			ps.GraphicState.GetRealColor(ps, out r, out g, out b);
			// Each 0-1 component is scaled and truncated, so 0.5 gives (int)127.5 = 127 and 1.0
			// gives 255. A component outside 0-1 makes FromArgb throw ArgumentException.
			Color c = Color.FromArgb((int) (r*255), (int) (g*255), (int) (b*255));
			Pen  p = new Pen(c, (float) linewidth);
			// Cap code 0 maps to Flat, 1 to Round and any other value to Square. Joins follow the
			// same pattern, and only miter joins carry the miter limit.
			switch(linecap)
			{
				case 0:
					p.StartCap = p.EndCap = LineCap.Flat;
					break;
				case 1:
					p.StartCap = p.EndCap = LineCap.Round;
					break;
				default:
					p.StartCap = p.EndCap = LineCap.Square;
					break;
			}

			switch(linejoin)
			{
				case 0:
					p.LineJoin = LineJoin.Miter;
					p.MiterLimit = (float) miterlimit;
					break;
				case 1:
					p.LineJoin = LineJoin.Round;
					break;
				default:
					p.LineJoin = LineJoin.Bevel;
					break;
			}
			return p;
		}

		/// <summary>
		/// Create a GDI brush from the current color
		/// </summary>
		public Brush CreateBrush(ExecutionContext ps)
		{
			double r;
			double g;
			double b;
			ps.GraphicState.GetRealColor(ps, out r, out g, out b);
			System.Drawing.Color c = System.Drawing.Color.FromArgb((int) (r*255), (int) (g*255), (int) (b*255));
			System.Drawing.SolidBrush br = new SolidBrush(c);
			return br;
		}

		public int SaveLevel
		{
			get
			{
				return savelevel;
			}
			set
			{
				savelevel = value;
			}
		}

		public Point2d CurrentPoint
		{
			get
			{
				if(currentdevicepoint == null)
				{
					throw new Stop(PostScriptError.nocurrentpoint, "No current point exists");
				}
				// The inverse of the current ctm maps the stored device point back, so after a ctm
				// change the same device point reads as different user coordinates.
				Point2d p = new Point2d(currentdevicepoint);
				p.Transform(ctm.Inverse);
				return p;
			}
		}

		// helper => transforms user space to device space
		Point2d UserSpaceToDeviceSpace(double x, double y, bool checkbbox)
		{
			Point2d p = new Point2d(x, y);
			p.Transform(ctm);
			return p;
		}

		// the operators
		internal void MoveTo(double userspacex, double userspacey)
		{
			currentdevicepoint = UserSpaceToDeviceSpace(userspacex, userspacey, true);
			path.MoveTo(currentdevicepoint);
		}

		internal void LineTo(double userspacex, double userspacey)
		{
			currentdevicepoint = UserSpaceToDeviceSpace(userspacex, userspacey, true);
			path.LineTo(currentdevicepoint);
		}

		internal void RLineTo(double userspacex, double userspacey)
		{
			// The offset is added in user space to the current point, and the sum is then mapped
			// to device space. With no current point this throws before anything changes.
			Point2d p = CurrentPoint;
			currentdevicepoint = UserSpaceToDeviceSpace(p.x + userspacex, p.y + userspacey, true);
			path.LineTo(currentdevicepoint);
		}

		internal void RMoveTo(double userspacex, double userspacey)
		{
			Point2d p = CurrentPoint;
			currentdevicepoint = UserSpaceToDeviceSpace(p.x + userspacex, p.y + userspacey, true);
			path.MoveTo(currentdevicepoint);
		}

		internal void CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			// The end point is mapped first and becomes the current point only after the segment
			// is added.
			Point2d q = UserSpaceToDeviceSpace(x3, y3, true);
			path.CurveTo(UserSpaceToDeviceSpace(x1, y1, true), UserSpaceToDeviceSpace(x2, y2, true), q);
			currentdevicepoint = q;
		}

		internal void RCurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			// All three offsets are measured from the starting current point, not from each other.
			Point2d p = CurrentPoint;
			CurveTo(p.x+x1, p.y+y1, p.x+x2, p.y+y2, p.x+x3, p.y+y3);
		}

		internal void NewPath()
		{
			// Clearing the point as well means relative operators fail until the next MoveTo.
			path.Clear();
			currentdevicepoint = null;
		}

		internal void ClosePath(bool movepoint)
		{
			Point2d p = path.ClosePath();
			// Only when movepoint is set and ClosePath returns a point does a new subpath start
			// there, with the current point following it.
			if(movepoint && p != null)
			{
				path.MoveTo(p);
				currentdevicepoint = p;
			}
		}

		// currentpoint
		internal bool HasCurrentPoint()
		{
			return !(currentdevicepoint == null);
		}
	}
}
