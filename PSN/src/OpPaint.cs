/*
 * Paints onto the graphic state's device. stroke, fill and eofill flatten the current path, draw
 * it in the current color, then start a new path. image and imagemask turn sample data from a
 * PostScript procedure into a 32-bit bitmap: ReadSampleData gathers the bytes, ExtractSample turns
 * them into 0 to 255 values row by row, and ImageCorners maps the image's origin and edges for
 * DrawImage. Register binds the six operator names.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using DALVEREX.Telnora;

namespace PSN
{
    internal static class OpPaint
    {
        /// <summary>
        /// Color components from GetRealColor are scaled to 0..255 by truncation, so 0.5 becomes
        /// 127. The path is drawn with the current line width and CTM, then cleared by newpath, so
        /// a stroke always consumes the path.
        /// </summary>
        public static void stroke(ExecutionContext ps)
        {
            OpPath.flattenpath(ps);
            double r, g, b;
            ps.GraphicState.GetRealColor(ps, out r, out g, out b);
            Color outlineColor = Color.FromArgb((int)(r * 255), (int)(g * 255), (int)(b * 255));
            ps.GraphicState.device.DrawPath(ps.GraphicState.path, outlineColor, ps.GraphicState.linewidth, ps.GraphicState.ctm);
            OpPath.newpath(ps);
        }

        /// <summary>
        /// Open subpaths are closed first so each one encloses an area. FillMode.Winding gives the
        /// nonzero winding rule, and unlike stroke, no CTM is passed to FillPath.
        /// </summary>
        public static void fill(ExecutionContext ps)
        {
            ps.GraphicState.path.CloseAll();
            OpPath.flattenpath(ps);
            double r, g, b;
            ps.GraphicState.GetRealColor(ps, out r,out g, out b);
            Color fillColor = Color.FromArgb((int)(r * 255), (int)(g * 255), (int)(b * 255));
            ps.GraphicState.device.FillPath(ps.GraphicState.path, fillColor, FillMode.Winding);
            OpPath.newpath(ps);
        }

        /// <summary>
        /// Identical to fill except for FillMode.Alternate, the even-odd rule, so overlapping
        /// regions of a self-intersecting path alternate between filled and empty.
        /// </summary>
        public static void eofill(ExecutionContext ps)
        {
            ps.GraphicState.path.CloseAll();
            OpPath.flattenpath(ps);
            double r, g, b;
            ps.GraphicState.GetRealColor(ps, out r, out g, out b);
            Color fillColor = Color.FromArgb((int)(r * 255), (int)(g * 255), (int)(b * 255));
            ps.GraphicState.device.FillPath(ps.GraphicState.path, fillColor, FillMode.Alternate);
            OpPath.newpath(ps);
        }

        /// <summary>
        /// Clears the device only; the path and the rest of the graphic state are untouched.
        /// </summary>
        public static void erasepage(ExecutionContext ps)
        {
            ps.GraphicState.device.Clear(); 
        }

        /// <summary>
        /// Returns one sample and advances the bit cursor. At 1 bit, bits are read from the high
        /// end of each byte and become 0 or 255, so a byte 10100000 read from bitpos 0 yields 255,
        /// 0, 255. At 8 bits the byte value is returned as is.
        /// </summary>
        private static int ExtractSample(int bps, Char[] data, ref int bytepos, ref int bitpos)
        {
            int retval;
            switch (bps)
            {
                case 1:
                    retval = ((data[bytepos] >> (7 - bitpos)) & 1) * 255;
                    break;
                case 8:
                    retval = data[bytepos];
                    break;
                default:
                    throw new Stop(PostScriptError.rangecheck, "image => invalid / unsupported bit depth");
            }
            // Rows are padded to a byte boundary by the caller, which moves to the next byte at
            // the end of each row. For width 3 at 1 bit, row two starts at bit 0 of byte 1.
            bitpos = bitpos + bps;
            while (bitpos >= 8)
            {
                bitpos = bitpos - 8;
                bytepos = bytepos + 1;
            }
            return retval;
        }

        /// <summary>
        /// Calls the procedure again and again until enough bytes are gathered. Bytes beyond the
        /// count are dropped; an empty string ends the data early and the rest stays zero.
        /// </summary>
        private static Char[] ReadSampleData(ExecutionContext ps, TArray proc, long bytestoread)
        {
            // The buffer is sized up front, so any bytes the procedure does not deliver stay zero.
            Char[] output = new Char[bytestoread];
            long opsidx = 0;
            while (opsidx < bytestoread)
            {
                int preopcount = ps.OpStack.Count;
                proc.Exec(ps);
                // The stack height is recorded before each call, so a procedure that leaves
                // nothing, two results or a non-string raises rangecheck.
                if ((ps.OpStack.Count != preopcount + 1) || !(ps.PeekOp(-1) is TString))
                    throw new Stop(PostScriptError.rangecheck, "image procedure should put one and only one string on the operand stack");
                TString rstr = (TString)ps.PeekOp(-1);
                ps.PopOp(1);
                if (rstr.Length == 0)
                    break;
                for(int i = 0; i < rstr.Length && opsidx < bytestoread; i++)
                    output[opsidx++] = rstr.Get(i);
            }
            return output;
        }

        /// <summary>
        /// Transforms the image origin and its two edge ends, (width,0) and (0,height), by the
        /// inverse image matrix combined with the CTM, giving the points DrawImage needs. With
        /// width 10, height 3, image matrix 10 0 0 3 0 0 and an identity CTM, the three points
        /// become 0,0, 1,0 and 0,1.
        /// </summary>
        private static void ImageCorners(ExecutionContext ps, int width, int height, Matrix2d imagematrix, out Point2d pos, out Point2d xaxis, out Point2d yaxis)
        {
            pos = new Point2d(0.0, 0.0);
            xaxis = new Point2d((double)width, 0.0);
            yaxis = new Point2d(0.0, (double)height);
            Matrix2d xform = imagematrix.Inverse * ps.GraphicState.ctm;
            pos.Transform(xform);
            xaxis.Transform(xform);
            yaxis.Transform(xform);
        }
        
    	/// <summary>
    	/// Operands are width height bitspersample matrix procedure. Only the procedure form with 1
    	/// or 8 bits per gray sample is handled. All five operands are popped only after the image
    	/// is drawn, so an error leaves them in place.
    	/// </summary>
    	unsafe
        public static void image(ExecutionContext ps)
        {
            TAny ds = ps.PeekOp(-1);
            if (ds is TDict)
                throw new Stop(PostScriptError.typecheck, "image => dictionary images are a Level 2 feature not yet supported");
            else if (ds is TArray)
            {
                TArray proc = (TArray)ds;
                if (proc.Literal)
                    throw new Stop(PostScriptError.invalidaccess, "image => procedure is not an executable array");
                int width = TNumber.Cast(ps.PeekOp(-5)).IntValue;
                int height = TNumber.Cast(ps.PeekOp(-4)).IntValue;
                int bitspersample = TNumber.Cast(ps.PeekOp(-3)).IntValue;
                if (width <= 0 || height <= 0)
                    throw new Stop(PostScriptError.rangecheck, "image => invalid image dimensions");
                if (bitspersample != 1 && bitspersample != 8)
                    throw new Stop(PostScriptError.rangecheck, "image => invalid / unsupported bit depth");
                Matrix2d imagematrix = OpMatrix.ReadMatrix(ps, -2);
                // Example: 10 by 3 pixels at 1 bit gives 10/8 = 1.25, rounded up to 2 bytes per row, 6 bytes.
                double bytecount = Math.Ceiling((double)width * bitspersample / 8.0) * height;
                // The byte count is computed in double so that width times height cannot overflow
                // int before it is checked.
                if (bytecount > int.MaxValue)
                    throw new Stop(PostScriptError.rangecheck, "image => image too large");
                long bytestoread = (long)bytecount;
                Char[] data = ReadSampleData(ps, proc, bytestoread);
                Point2d imgpos;
                Point2d imgxaxis;
                Point2d imgyaxis;
                ImageCorners(ps, width, height, imagematrix, out imgpos, out imgxaxis, out imgyaxis);
                int bytepos = 0;
                int bitpos = 0;
                Bitmap bmp = new Bitmap(width, height);
                BitmapData bmpdata = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                uint* pixeldata = (uint*)bmpdata.Scan0;
                // Stride is given in bytes and may include padding, so it is divided by 4 to index
                // uint pixels.
                int stride = bmpdata.Stride / 4;
                for (int y = 0; y < height; ++y)
                {
                    for (int x = 0; x < width; ++x)
                    {
                        int s = ExtractSample(bitspersample, data, ref bytepos, ref bitpos);
                        // Writes an opaque gray ARGB pixel: s 255 gives white 0xFFFFFFFF, and s 0
                        // gives black 0xFF000000.
                        pixeldata[x + (y * stride)] = (uint)(0xFF000000 | (s << 16) | (s << 8) | s);
                    }
                    // A partly used byte at the end of a row is skipped, so the next row starts on
                    // a byte boundary as the byte count assumes.
                    if (bitpos != 0)
                    {
                        bitpos = 0;
                        bytepos = bytepos + 1;
                    }
                }
                bmp.UnlockBits(bmpdata);
                ps.GraphicState.device.DrawImage(bmp, imgpos, imgxaxis, imgyaxis);
                // The bitmap is disposed right after DrawImage returns.
                bmp.Dispose();
                ps.PopOp(5);
            }
            else
                throw new Stop(PostScriptError.typecheck, "image => invalid operand type");
        }
    	
    	/// <summary>
    	/// Operands are width height invert matrix procedure. Samples are always 1 bit and rows are
    	/// padded to whole bytes; the selected pixels are painted in the current color.
    	/// </summary>
    	unsafe
        public static void imagemask(ExecutionContext ps)
        {
            TAny ds = ps.PeekOp(-1);
            if (ds is TDict)
                throw new Stop(PostScriptError.typecheck, "imagemask => dictionary images are a Level 2 feature not yet supported");
            else if (ds is TArray)
            {
                TArray proc = (TArray)ds;
                if (proc.Literal)
                    throw new Stop(PostScriptError.invalidaccess, "imagemask => procedure is not an executable array");
                int width = TNumber.Cast(ps.PeekOp(-5)).IntValue;
                int height = TNumber.Cast(ps.PeekOp(-4)).IntValue;
                bool invert = TBool.Cast(ps.PeekOp(-3)).Value;
                if (width <= 0 || height <= 0)
                    throw new Stop(PostScriptError.rangecheck, "imagemask => invalid image dimensions");
                Matrix2d imagematrix = OpMatrix.ReadMatrix(ps, -2);
                double bytecount = Math.Ceiling((double)width / 8.0) * height;
                if (bytecount > int.MaxValue)
                    throw new Stop(PostScriptError.rangecheck, "imagemask => image too large");
                long bytestoread = (long)bytecount;
                Char[] data = ReadSampleData(ps, proc, bytestoread);
                Point2d imgpos;
                Point2d imgxaxis;
                Point2d imgyaxis;
                ImageCorners(ps, width, height, imagematrix, out imgpos, out imgxaxis, out imgyaxis);
                double colr, colg, colb;
                ps.GraphicState.GetRealColor(ps, out colr, out colg, out colb);
                int r = (int)(colr * 255);
                int g = (int)(colg * 255);
                int b = (int)(colb * 255);
                int bytepos = 0;
                int bitpos = 0;
                Bitmap bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                 // normal has a zero alpha byte and transparent has 0xFF. Pixels assigned
                 // transparent are therefore the opaque, painted ones, and normal pixels stay
                 // see-through.
                 uint normal = (uint)((r << 16) | (g << 8) | b);
                 uint transparent = (uint)(0xFF000000 | (r << 16) | (g << 8) | b);
                BitmapData bmpdata = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                uint* pixeldata = (uint*)bmpdata.Scan0;
                int stride = bmpdata.Stride / 4;
                for (int y = 0; y < height; ++y)
                {
                    for (int x = 0; x < width; ++x)
                    {
                        int s = ExtractSample(1, data, ref bytepos, ref bitpos);
                        uint pixel;
                        // With invert true, 1 samples are painted; with invert false, 0 samples
                        // are; every other pixel is left clear.
                        if ((s != 0) && invert)
                            pixel = transparent;
                        else if ((s == 0) && (!invert))
                            pixel = transparent;
                        else
                            pixel = normal;
                        pixeldata[x + (y * stride)] = pixel;
                    }
                    if (bitpos != 0)
                    {
                        bitpos = 0;
                        bytepos = bytepos + 1;
                    }
                }
                bmp.UnlockBits(bmpdata);
                ps.GraphicState.device.DrawImage(bmp, imgpos, imgxaxis, imgyaxis);
                bmp.Dispose();
                ps.PopOp(5);
            }
            else
                throw new Stop(PostScriptError.typecheck, "imagemask => invalid operand type");
        }

        #region op registration

        /// <summary>
        /// Binds the six paint operators to their PostScript names.
        /// </summary>
        public static void Register(Interpreter i)
        {
            i.RegisterSystemOp("stroke", stroke);
            i.RegisterSystemOp("fill", fill);
            i.RegisterSystemOp("eofill", eofill);
            i.RegisterSystemOp("erasepage", erasepage);
            i.RegisterSystemOp("image", image);
            i.RegisterSystemOp("imagemask", imagemask);
        }

        #endregion
    }
}
