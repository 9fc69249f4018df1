using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
namespace DALVEREX.Telnora {

  public class BitGrid2d {
    BitArray arr;
    int width;
    int height;

    /// <summary>
    /// This marks an unset cell as unreachable. It is also the sentinel for the parabola boundaries
    /// in dt1d.
    /// </summary>
    const float DTINF = 1E20f;
    /// <summary>
    /// Distance transform of 1d function
    /// Felzenszwalb-Huttenlocher algorithm.  
    /// assumes the samples of the function are at interger positions
    /// 0, 1, ..., n-1.  and the distnecefunction is 
    /// d(x) = min_q ( (x-q)^2 + func(q) )
    /// </summary>
    /// <param name="f"></param>
    /// <param name="n"></param>
    /// <returns></returns>
    static float[] dt1d(float[] f, int n) {
      // v holds the vertex positions of the lower-envelope parabolas. z holds the boundaries
      // between them, so it needs n+1 entries.
      float[] d = new float[n];
      int[] v = new int[n];
      float[] z = new float[n + 1];

      int k = 0;
      v[0] = 0;
      z[0] = -DTINF;
      z[1] = DTINF;
      for (int q = 1; q <= n - 1; q++) {
        // s is where the parabola rooted at q meets the one at v[k]. For f[0]=0, f[2]=0 and q=2,
        // s=(4-0)/4=1.
        float s = ((f[q] + q * q) - (f[v[k]] + v[k] * v[k])) / (2f * q - 2f * v[k]);
        // Parabolas hidden by the new one are popped until the crossing lies to the right of the
        // previous boundary.
        while (s <= z[k]) {
          k--;
          s = ((f[q] + q * q) - (f[v[k]] + v[k] * v[k])) / (2f * q - 2f * v[k]);
        }
        k++;
        v[k] = q;
        z[k] = s;
        z[k + 1] = DTINF;
      }

      k = 0;
      for (int q = 0; q <= n - 1; q++) {
        while (z[k + 1] < q)
          k++;
        // The results are squared distances. The caller takes the square root.
        d[q] = (q - v[k]) * (q - v[k]) + f[v[k]];
      }

      return d;
    }

    void dt2d(float[,] im) {
      // One scratch buffer of the larger size serves both the column and the row passes.
      float[] f = new float[System.Math.Max( width,height)];
      // transform along columns
      for (int j = 0; j < width; j++) {
        for (int i = 0; i < height; i++)
          f[i] = im[j, i];

        float[] d= dt1d(f,height);
        for (int i = 0; i < height; i++)
          im[j, i] = d[i];
      }
      // transform along rows
      for (int i = 0; i < height; i++) {
        for (int j = 0; j < width; j++)
          f[j] = im[j, i];
        float[] d= dt1d(f,width);
        for (int j = 0; j < width; j++)
          im[j, i] = d[j];
      }
    }

    /// <summary>
    /// Distance transform. ( Distance to nearest set pixel )
    /// Can be used for normalmaps.
    /// </summary>
    /// <param name="rescaleMaxVal">If positive, set maximum normal value of
    /// output layers. Zero value returns true DistanceTransform.
    /// Values other than zero are returned in range [0,rescaleMaxVal] where
    /// the minimum is equal to 0.
    /// </param>
    /// <returns>A floating point 2d array of distance transform.</returns>
    public float[,] DistanceTranform(float rescaleMaxVal = 0) {
      float[,] r = new float[width, height];
      float min, range;
      for (int i = 0; i < height; i++) {
        for (int j = 0; j < width; j++) {
          // Set bits are the sources at distance 0. Every other cell starts at DTINF.
          if (GetBit(j, i))
            r[j, i] = 0; 
          else
            r[j, i] = DTINF;
        }
      }
      dt2d(r);
      min = float.MaxValue;
      range = float.MinValue;
      for (int i = 0; i < width; i++) {
        for (int j = 0; j < height; j++) {
          float df = (float)System.Math.Sqrt(r[i,j]);
          min = System.Math.Min(df, min);
          range = System.Math.Max(df, range);
          r[i, j] = df;
        }
      }
      if (System.Math.Abs(rescaleMaxVal) > 1e-6) {
        float scale = rescaleMaxVal / (range - min);
        // If all distances are equal, range-min is 0, so the scale is not finite and the unscaled
        // distances are returned. For example, distances 0..10 with rescaleMaxVal 255 give a scale
        // of 25.5.
        if (Calc.IsFinite(scale))
        for (int i = 0; i < width; i++)
          for (int j = 0; j < height; j++) {
            float v = (r[i, j] - min) * scale;
            if (v < 0f)
              v = 0;
            if (v > rescaleMaxVal)
              v = rescaleMaxVal;
            r[i, j] = v;
          }
      }
      return r;
    }

    /// <summary>
    /// Builds a quick bit grid of size width*height.
    /// </summary>
    /// <param name="width">Width.</param>
    /// <param name="height">Height</param>
    public BitGrid2d( int width, int height) {
      this.width = width;
      this.height = height;
      // Bits are row-major: index y*width+x.
      arr = new BitArray(width * height);
    }

    public void SetBit(int x, int y, bool val = true) {
      // Writes outside the grid are ignored.
      if (x < 0 || y < 0 || x >= width || y >= height)
        return;
      arr[y * width + x] = val;
    }

    /// <summary>
    /// Sets a span of pixels in the given scanline.
    /// </summary>
    /// <param name="xmin">The start of the line.</param>
    /// <param name="xmax">The end of the line.</param>
    /// <param name="y">The scanline to perform.</param>
    /// <param name="val">The value to set the bits.</param>
    public void SetSpan(int xmin, int xmax, int y, bool val = true)
    {
      // Spans wholly outside the grid are ignored, and partial spans are clamped. Both ends are
      // inclusive.
      if (y < 0 || y >= height || xmax < 0 || xmin >= width)
        return;
      xmin = System.Math.Max(xmin, 0);
      xmax = System.Math.Min(xmax, width - 1);
      int yoffset = y*width;
      for (int i = xmin; i <= xmax; ++i)
        arr[yoffset+i] = val;
    }

    /// <summary>
    /// Fills a rectangle defined by two coordinates inclusively with a value.
    /// </summary>
    /// <param name="x0">X coordinate.</param>
    /// <param name="y0">Y coordinate.</param>
    /// <param name="x1">X coordinate.</param>
    /// <param name="y1">Y coordinate.</param>
    /// <param name="value">The value to fill the range with.</param>
    public void FillRectangle(int x0, int y0, int x1, int y1, bool value) {
      // The corners may be given in any order.
      if (x0 > x1)
        Calc.Swap(ref x0, ref x1);
      if (y0 > y1)
        Calc.Swap(ref y0, ref y1);
      for (int y = y0; y <= y1; ++y)
        SetSpan(x0, x1, y, value);
    }

    /// <summary>
    /// A handy clear method.
    /// Same as fillRectangle( 0,0, width-1,height-1,value).
    /// </summary>
    public void Clear(bool value = false) {
      FillRectangle(0, 0, width - 1, height - 1,value);
    }
    /// <summary>
    /// Returns a bitmap version of the bitgrid.
    /// </summary>
    public Bitmap ToBitmap() {
      Bitmap b = new Bitmap(width, height);
      BitmapData lockdata = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
      System.IntPtr scan0 = lockdata.Scan0;
      unsafe {
        int* buf = (int*)scan0.ToPointer();
        // Stride is in bytes. Dividing by 4 makes it a count of 32-bit pixels, and row padding is
        // kept.
        int stride = lockdata.Stride / 4;     // now every product in buffer is 4 bytes.
        // Grid row k is written to bitmap row height-1-k, so grid y runs upward. Set bits become
        // black and clear bits white.
        for (int i = height-1, k=0; i >= 0; i--,k++) {
            int yoffset = i * stride;
          for (int j = 0; j < width; j++) {
            if (GetBit(j, k))
                buf[j + yoffset] = 0;
            else
                buf[j+yoffset] = 0xFFFFFF;
          }
        }
      }
      b.UnlockBits(lockdata);
      return b;
    }

    /// <summary>
    /// Returns a bitgrid, from input bitmap.
    /// The higher the luma threshold, the more pixels are set.
    /// </summary>
    /// <param name="bitmap">The input bitmap to convert.</param>
    /// <param name="lumaThreshold">A value between 0 and 1, used to evaluate
    /// if a pixel is set or not.</param>
    public static BitGrid2d FromBitmap(Bitmap bitmap, double lumaThreshold = 0.5) {
      int width = bitmap.Width;
      int height = bitmap.Height;

      BitGrid2d bmp = new BitGrid2d(width, height);
      BitmapData lockdata = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
      System.IntPtr scan0 = lockdata.Scan0;

      unsafe {
        int* buf = (int*)scan0.ToPointer();
        int stride = lockdata.Stride / 4;  
        for (int i = 0; i < height; i++) {
            int yoffset = i * stride;
            // The bottom bitmap row becomes grid row 0, matching ToBitmap.
            int ybitmap = height - i - 1;
          for (int j = 0; j < width; j++) {
            int t = buf[j + yoffset];
            // Weighted luma in 0..1 from the R, G and B bytes (0.299, 0.587, 0.114), with alpha
            // ignored. Pixels at or below the threshold, that is dark ones, are set.
            double luma = ((t >> 16) & 255) / 255.0 * 0.299
                        + ((t >> 8) & 255) / 255.0 * 0.587
                        + ((t) & 255) / 255.0 * 0.114;
            if (luma <= lumaThreshold)
              bmp.SetBit(j, ybitmap);
          }
        }
      }
      bitmap.UnlockBits(lockdata);
      return bmp;

    }

    /// <summary>
    /// Returns a given bit.
    /// </summary>
    /// <param name="x">Horizontal pixel coordinate.</param>
    /// <param name="y">Vertical pixel coordinate.</param>
    public bool GetBit(int x, int y) {
      if (x < 0 || y < 0 || x >= width || y >= height)
        return true;
      return arr[y * width + x];
    }

    /// <summary>
    /// Gets the width property.
    /// </summary>
    public int Width {
      get {
        return width;
      }
    }

    /// <summary>
    /// Gets the height property.
    /// </summary>
    public int Height {
      get {
        return height;
      }
    }
  }
}
