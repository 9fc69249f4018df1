/*
 * Implements the PostScript matrix operators over six-element arrays [a b c d tx ty]. Most have
 * two forms, chosen by whether the top operand is a number. The number form changes or uses the
 * graphic state's ctm. The form ending in an array writes into or reads that array and leaves it
 * on the stack. ReadMatrix turns arrays into Matrix2d values, and ctm changes are composed as new
 * matrix times old, so they act in user space before the existing mapping. The static
 * TransformPoint helpers apply a GDI Matrix to single points.
 */
using System;
using DALVEREX.Telnora;

namespace PSN
{
	using System.Drawing;
    using System.Drawing.Drawing2D;

	/// <summary>
	/// Summary description for OpMatrix.
	/// </summary>
	class OpMatrix
	{
		// helper object
		internal static Matrix2d ReadMatrix(ExecutionContext ps, int pos)
		{
			// Accepts any array of six or more numbers and uses only the first six. Each is
			// narrowed to float before the Matrix2d is built, and non-numeric entries raise
			// typecheck.
			TArray arr = TArray.Cast(ps.PeekOp(pos));
			if(arr.Length < 6)
			{
				throw new Stop(PostScriptError.rangecheck, "ReadMatrix => to short array for matrix");
			}
			float[] k = new float[6];
			for(int i=0 ; i<6 ; i++)
			{
				TNumber val = arr.Get(i) as TNumber;
				if(val == null)
				{
					throw new Stop(PostScriptError.typecheck, "Can only create matrix form numerical values");
				}
				k[i] = (float) val.RealValue;
			}
			return new Matrix2d(k[0], k[1], k[2], k[3], k[4], k[5]);
		}

		/// <summary>
		/// Shared constant objects; the same TReal instance may end up in many matrix arrays.
		/// </summary>
		public static TReal one = new TReal(1.0);
		public static TReal zero = new TReal(0.0);

		// fill the matrix on the stack with the identity
		public static void identmatrix(ExecutionContext ps)
		{
			// Fills the array in place and leaves it on the stack; a longer array has only its
			// first six slots overwritten.
			TArray ma = TArray.Cast(ps.PeekOp(-1));
			if(ma.Length < 6)
			{
				throw new Stop(PostScriptError.rangecheck, "identmatrix => to short array for matrix");
			}
			ma.Put(0, one);
			ma.Put(1, zero);
			ma.Put(2, zero);
			ma.Put(3, one);
			ma.Put(4, zero);
			ma.Put(5, zero);
		}

		// creates a new ctm matrix on the stack (doesn't change the current ctm)
		public static void matrix(ExecutionContext ps)
		{
			// The array is new, so RawArray is written directly; the result is the identity [1 0 0
			// 1 0 0].
			TArray ma = new TArray(ps.CurrentMemory, 6, true);
			ma.RawArray[0] = one;
			ma.RawArray[1] = zero;
			ma.RawArray[2] = zero;
			ma.RawArray[3] = one;
			ma.RawArray[4] = zero;
			ma.RawArray[5] = zero;
			ps.PushOp(ma);
		}

		public static void initmatrix(ExecutionContext ps)
		{
			// The ctm is rebuilt through the Matrix2d constructor from the device's DefaultMatrix
			// rather than being assigned that same object.
			ps.GraphicState.ctm = new Matrix2d(ps.GraphicState.device.DefaultMatrix);
		}

		// rotate the current ctm
		public static void rotate(ExecutionContext ps)
		{
			if(ps.PeekOp(-1) is TNumber)
			{
				// rotate the current transformation matrix
				double ang = (ps.PeekOp(-1) as TNumber).RealValue;
				ang = OpMath.DegToRad(ang);
				// Degrees are converted to radians, and the rotation is premultiplied, so it acts
				// in user space before the existing ctm.
				ps.GraphicState.ctm = Matrix2d.CreateRotation(ang) * ps.GraphicState.ctm;
				ps.PopOp(1);
			}
			else
			{
				// create a new matrix containing the rotation
				double ang = TNumber.Cast(ps.PeekOp(-2)).RealValue;
				TArray ma = TArray.Cast(ps.PeekOp(-1));
				if(ma.Length != 6)
				{
					throw new Stop(PostScriptError.rangecheck, "rotate => matrix must be 6 elements long");
				}
				ang = OpMath.DegToRad(ang);
				// Example: 90 matrix rotate writes about 0, 1, -1, 0 with zero translation. The
				// whole array is overwritten, not composed with its old contents.
				ma.Put(0, new TReal(Math.Cos(ang)));
				ma.Put(1, new TReal(Math.Sin(ang)));
				ma.Put(2, new TReal(-Math.Sin(ang)));
				ma.Put(3, new TReal(Math.Cos(ang)));
				ma.Put(4, zero);
				ma.Put(5, zero);
				ps.PopOp(2);
				ps.PushOp(ma);
			}
		}

		//	basically works just like rotate above
		public static void translate(ExecutionContext ps)
		{
			if(ps.PeekOp(-1) is TNumber)
			{
				// ty is on top and tx beneath it; the translation is premultiplied like rotate.
				double ty = (ps.PeekOp(-1) as TNumber).RealValue;
				double tx = (ps.PeekOp(-2) as TNumber).RealValue;

				ps.GraphicState.ctm = Matrix2d.CreateTranslation(tx, ty) * ps.GraphicState.ctm;
				ps.PopOp(2);
			}
			else
			{
				double tx = TNumber.Cast(ps.PeekOp(-3)).RealValue;
				double ty = TNumber.Cast(ps.PeekOp(-2)).RealValue;
				TArray ma = TArray.Cast(ps.PeekOp(-1));
				if(ma.Length != 6)
				{
					throw new Stop(PostScriptError.rangecheck, "translate => matrix must be 6 elements long");
				}
				ma.Put(0, one);
				ma.Put(1, zero);
				ma.Put(2, zero);
				ma.Put(3, one);
				// Example: 10 20 matrix translate yields [1 0 0 1 10 20].
				ma.Put(4, new TReal(tx));
				ma.Put(5, new TReal(ty));
				ps.PopOp(3);
				ps.PushOp(ma);
			}			
		}

		// basically works just like rotate above
		public static void scale(ExecutionContext ps)
		{
			if(ps.PeekOp(-1) is TNumber)
			{
				double sx = (ps.PeekOp(-2) as TNumber).RealValue;
				double sy = (ps.PeekOp(-1) as TNumber).RealValue;
				ps.GraphicState.ctm = Matrix2d.CreateScaling(sx, sy) * ps.GraphicState.ctm;
				ps.PopOp(2);
			}
			else
			{
				double sx = TNumber.Cast(ps.PeekOp(-3)).RealValue;
				double sy = TNumber.Cast(ps.PeekOp(-2)).RealValue;
				TArray ma = TArray.Cast(ps.PeekOp(-1));
				if(ma.Length != 6)
				{
					throw new Stop(PostScriptError.rangecheck, "scale => matrix must be 6 elements long");
				}
				// Example: 2 3 matrix scale yields [2 0 0 3 0 0].
				ma.Put(0, new TReal(sx));
				ma.Put(1, zero);
				ma.Put(2, zero);
				ma.Put(3, new TReal(sy));
				ma.Put(4, zero);
				ma.Put(5, zero);
				ps.PopOp(3);
				ps.PushOp(ma);
			}
		}

		// concat the ctm with theadded matriix on the tos
		public static void concat(ExecutionContext ps)
		{
			Matrix2d ma = ReadMatrix(ps, -1);
			// The operand matrix goes on the left, so it applies before the existing ctm.
			ps.GraphicState.ctm = ma * ps.GraphicState.ctm;
			ps.PopOp(1);
		}

		// concatenates one matrix onto the other (doesn't change current ctm)
		public static void concatmatrix(ExecutionContext ps)
		{
			// The first matrix is the left factor. The result overwrites the third array, which
			// must be exactly six long, while the inputs need six or more.
			Matrix2d ma = ReadMatrix(ps, -3);
			Matrix2d mb = ReadMatrix(ps, -2);
			TArray mc = TArray.Cast(ps.PeekOp(-1));
			if(mc.Length != 6)
			{
				throw new Stop(PostScriptError.rangecheck, "concatmatrix => matrix must be 6 elements long");
			}
			ma = ma * mb;
			for(int i=0 ; i<6 ; i++)
			{
				mc.Put(i, new TReal(ma[i]));
			}
			ps.PopOp(3);
			ps.PushOp(mc);
		}

		// set the currnet ctm (attention this will NOT concat it with the current ctm)
		public static void setmatrix(ExecutionContext ps)
		{
			Matrix2d ma = ReadMatrix(ps, -1);
			// Replaces the ctm outright, unlike concat, which composes.
			ps.GraphicState.ctm = ma;
			ps.PopOp(1);
		}

		// return the current ctm as a 6 element array
		public static void currentmatrix(ExecutionContext ps)
		{
			// Writes in place and leaves the array on the stack without a pop and push.
			TArray ma = TArray.Cast(ps.PeekOp(-1));
			if(ma.Length < 6)
			{
				throw new Stop(PostScriptError.rangecheck, "currentmatrix => array is to short for matrix");
			}
			for(int i=0 ; i<6 ; i++)
			{
				ma.Put(i, new TReal(ps.GraphicState.ctm[i]));
			}
		}

		// set defaultmatrix
		public static void defaultmatrix(ExecutionContext ps)
		{
			// This writes the device's DefaultMatrix, the same matrix that initmatrix uses.
			TArray ma = TArray.Cast(ps.PeekOp(-1));
			if(ma.Length < 6)
			{
				throw new Stop(PostScriptError.rangecheck, "defaultmatrix => array is to short for matrix");
			}
			Matrix2d dm = ps.GraphicState.device.DefaultMatrix;
			for(int i=0 ; i<6 ; i++)
			{
				ma.Put(i, new TReal(dm[i]));
			}
		}

		static public void TransformPoint(ref double x, ref double y, Matrix m, bool deltatransform)
		{
			// Coordinates are narrowed to float for the GDI Matrix and written back through the
			// ref parameters. TransformVectors, used for deltatransform, ignores the matrix
			// translation.
			PointF p = new PointF((float) x, (float) y);
			PointF[] pa = new PointF[1];
			pa[0] = p;
			if(deltatransform)
            {
				m.TransformVectors(pa);
            }
			else
            {
				m.TransformPoints(pa);
            }
            x = pa[0].X;
			y = pa[0].Y;
		}

		static public PointF TransformPoint(PointF p, Matrix m)
		{
			PointF[] pa = new PointF[1];
			pa[0] = p;
			m.TransformPoints(pa);
			return pa[0];
		}

		// transforms the coordinates using the ctm
		public static void transform(ExecutionContext ps)
		{
			// A number on top means x and y use the ctm; otherwise the top must be a matrix array
			// with x and y beneath it. Results are pushed as reals, x then y.
			if(ps.PeekOp(-1) is TNumber)
			{
				double x = TNumber.Cast(ps.PeekOp(-2)).RealValue;
				double y = TNumber.Cast(ps.PeekOp(-1)).RealValue;
				Point2d p = new Point2d(x, y);
				p.Transform(ps.GraphicState.ctm);
				ps.PopOp(2);
				ps.PushOp(new TReal(p.x));
				ps.PushOp(new TReal(p.y));
			}
			else
			{
				double x = TNumber.Cast(ps.PeekOp(-3)).RealValue;
				double y = TNumber.Cast(ps.PeekOp(-2)).RealValue;
				Matrix2d ma = ReadMatrix(ps, -1);
				Point2d p = new Point2d(x, y);
				p.Transform(ma);
				ps.PopOp(3);
				ps.PushOp(new TReal(p.x));
				ps.PushOp(new TReal(p.y));
			}
		}

		// delta transforms the coordinates
		public static void dtransform(ExecutionContext ps)
		{
			if(ps.PeekOp(-1) is TNumber)
			{
				double x = TNumber.Cast(ps.PeekOp(-2)).RealValue;
				double y = TNumber.Cast(ps.PeekOp(-1)).RealValue;
				// Same shape as transform but transforms a Vector2d instead of a Point2d.
				Vector2d p = new Vector2d(x, y);
				p.Transform(ps.GraphicState.ctm);
				ps.PopOp(2);
				ps.PushOp(new TReal(p.x));
				ps.PushOp(new TReal(p.y));
			}
			else
			{
				double x = TNumber.Cast(ps.PeekOp(-3)).RealValue;
				double y = TNumber.Cast(ps.PeekOp(-2)).RealValue;
				Matrix2d ma = ReadMatrix(ps, -1);
				Vector2d p = new Vector2d(x, y);
				p.Transform(ma);
				ps.PopOp(3);
				ps.PushOp(new TReal(p.x));
				ps.PushOp(new TReal(p.y));
			}
		}

		// inverse transforms the coordinates
		public static void itransform(ExecutionContext ps)
		{
			if(ps.PeekOp(-1) is TNumber)
			{
				double x = TNumber.Cast(ps.PeekOp(-2)).RealValue;
				double y = TNumber.Cast(ps.PeekOp(-1)).RealValue;
				// Invertibility is checked before Inverse is taken, so a singular matrix raises
				// undefinedresult.
				if(!ps.GraphicState.ctm.IsInvertible)
				{
					throw new Stop(PostScriptError.undefinedresult, "itransform => non invertible matrix");
				}
				Matrix2d inv = ps.GraphicState.ctm.Inverse;
				Point2d p = new Point2d(x, y);
				p.Transform(inv);
				ps.PopOp(2);
				ps.PushOp(new TReal(p.x));
				ps.PushOp(new TReal(p.y));
			}
			else
			{
				double x = TNumber.Cast(ps.PeekOp(-3)).RealValue;
				double y = TNumber.Cast(ps.PeekOp(-2)).RealValue;
				Matrix2d ma = ReadMatrix(ps, -1);
				if(!ma.IsInvertible)
				{
					throw new Stop(PostScriptError.undefinedresult, "itransform => non invertible matrix");
				}
				ma = ma.Inverse;
				Point2d p = new Point2d(x, y);
				p.Transform(ma);
				ps.PopOp(3);
				ps.PushOp(new TReal(p.x));
				ps.PushOp(new TReal(p.y));
			}			
		}

		// inverse delta transforms the coordinates
		public static void idtransform(ExecutionContext ps)
		{
			if(ps.PeekOp(-1) is TNumber)
			{
				double x = TNumber.Cast(ps.PeekOp(-2)).RealValue;
				double y = TNumber.Cast(ps.PeekOp(-1)).RealValue;
				if(!ps.GraphicState.ctm.IsInvertible)
				{
					throw new Stop(PostScriptError.undefinedresult, "idtransform => non invertible matrix");
				}
				Matrix2d inv = ps.GraphicState.ctm.Inverse;
				Vector2d p = new Vector2d(x, y);
				p.Transform(inv);
				ps.PopOp(2);
				ps.PushOp(new TReal(p.x));
				ps.PushOp(new TReal(p.y));
			}
			else
			{
				double x = TNumber.Cast(ps.PeekOp(-3)).RealValue;
				double y = TNumber.Cast(ps.PeekOp(-2)).RealValue;
				Matrix2d ma = ReadMatrix(ps, -1);
				if(!ma.IsInvertible)
				{
					throw new Stop(PostScriptError.undefinedresult, "idtransform => non invertible matrix");
				}
				ma = ma.Inverse;
				Vector2d p = new Vector2d(x, y);
				p.Transform(ma);
				ps.PopOp(3);
				ps.PushOp(new TReal(p.x));
				ps.PushOp(new TReal(p.y));
			}
		}

		// inverts a matrix
		public static void invertmatrix(ExecutionContext ps)
		{
			// The input needs six or more elements and the output exactly six. The inverse
			// overwrites the output array, which replaces both operands on the stack.
			Matrix2d ma = ReadMatrix(ps, -2);
			TArray mo = TArray.Cast(ps.PeekOp(-1));
			if(mo.Length != 6)
			{
				throw new Stop(PostScriptError.rangecheck, "invertmatrix => array must be of length 6");
			}
			if(!ma.IsInvertible)
			{
				throw new Stop(PostScriptError.undefinedresult, "invertmatrix => non invertible matrix");
			}
			ma = ma.Inverse;
			for(int i=0 ; i<6 ; i++)
			{
				mo.Put(i, new TReal(ma[i]));
			}
			ps.PopOp(2);
			ps.PushOp(mo);
		}

		/// <summary>
		/// Binds each operator name to its static method.
		/// </summary>
		public static void Register(Interpreter i)
		{
			i.RegisterSystemOp("matrix",		new OperandDelegate(OpMatrix.matrix));
			i.RegisterSystemOp("identmatrix",	new OperandDelegate(OpMatrix.identmatrix));
			i.RegisterSystemOp("initmatrix",	new OperandDelegate(OpMatrix.initmatrix));
			i.RegisterSystemOp("rotate",		new OperandDelegate(OpMatrix.rotate));
			i.RegisterSystemOp("translate",		new OperandDelegate(OpMatrix.translate));
			i.RegisterSystemOp("scale",			new OperandDelegate(OpMatrix.scale));
			i.RegisterSystemOp("concat",		new OperandDelegate(OpMatrix.concat));
			i.RegisterSystemOp("concatmatrix",	new OperandDelegate(OpMatrix.concatmatrix));
			i.RegisterSystemOp("setmatrix",		new OperandDelegate(OpMatrix.setmatrix));
			i.RegisterSystemOp("currentmatrix",	new OperandDelegate(OpMatrix.currentmatrix));
			i.RegisterSystemOp("defaultmatrix",	new OperandDelegate(OpMatrix.defaultmatrix));
			i.RegisterSystemOp("transform",		new OperandDelegate(OpMatrix.transform));
			i.RegisterSystemOp("dtransform",	new OperandDelegate(OpMatrix.dtransform));
			i.RegisterSystemOp("itransform",	new OperandDelegate(OpMatrix.itransform));
			i.RegisterSystemOp("idtransform",	new OperandDelegate(OpMatrix.idtransform));
			i.RegisterSystemOp("invertmatrix",	new OperandDelegate(OpMatrix.invertmatrix));
		}
	}
}
