#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using DALVEREX.Telnora;

#endregion

namespace PSN
{
    /// <summary>
    /// Implements the operands that work with the Op Stack
    /// </summary>
    public class OpStack
    {
        /// <summary>
        /// Operand "pop" : removes the top element from the op stack
        /// </summary>
        /// <param name="ps"></param>
        public static void pop(
            ExecutionContext ps)
        {
            ps.PopOp(1);
        }

        /// <summary>
        /// Operand "dup" duplicates the top element
        /// </summary>
        public static void dup(
            ExecutionContext ps)
        {
            TAny v = ps.PeekOp(-1);
            ps.PushOpClone(v);
        }

        /// <summary>
        /// Operand "exch" exchanges the top two tokens
        /// </summary>
        public static void exch(
            ExecutionContext ps)
        {
            // Both references are taken before popping, so neither is lost when they are pushed
            // back in reverse.
            TAny v = ps.PeekOp(-1);
            TAny w = ps.PeekOp(-2);
            ps.PopOp(2);
            ps.PushOp(v);
            ps.PushOp(w);
        }

        public static void clear(
            ExecutionContext ps)
        {
            ps.OpStack.Clear();
        }

        /// <summary>
        /// Operand "mark" pushes a mark onto the stack
        /// </summary>
        public static void mark(
            ExecutionContext ps)
        {
            ps.PushOp(new TMark());
        }

        /// <summary>
        /// Counts the items until an unpaired mark from the top is found
        /// </summary>
        /// <param name="ps">in.</param>
        /// <returns></returns>
        internal static int InternalCountToMark(
            ExecutionContext ps)
        {
            // Counts objects above the nearest mark. A mark on top gives 0, and an empty stack or
            // one with no mark gives unmatchedmark.
            int c = 0;
            for (int i = ps.OpStack.Count - 1; i >= 0; i--) {
                if (ps.OpStack[i] is TMark)
                    return c;
                c++;
            }

            throw new Stop(PostScriptError.unmatchedmark, "no matching mark was found");
        }


        /// <summary>
        /// Operand "counttomark" counts the elements from the top element
        /// until a mark is found
        /// </summary>
        public static void counttomark(
            ExecutionContext ps)
        {
            ps.PushOp(new TInt(InternalCountToMark(ps)));
        }

        /// <summary>
        /// Operand "cleartomark" removes all elements from the top element
        /// onwards, until a mark is found (it removes the mark as well).
        /// </summary>
        public static void cleartomark(
            ExecutionContext ps)
        {
            int c = InternalCountToMark(ps);
            // One more than the count is popped so the mark itself goes too.
            ps.PopOp(c + 1);
        }

        /// <summary>
        /// Operand "count" leaves a value equal to the number of objects
        /// currently on the operand stack.
        /// </summary>
        public static void count(
            ExecutionContext ps)
        {
            ps.PushOp(new TInt(ps.OpStack.Count));
        }

        /// <summary>
        /// Operand "index" removes an integer form the Op Stack, and duplicates 
        /// the object that lies n positions down in the Op Stack.. 0 index copies the top element
        /// </summary>
        public static void index(
            ExecutionContext ps)
        {
            int n = ps.ReadInt(-1);
            // The count includes the integer operand, hence the -2: with a b 1, n may be 0 or 1.
            if (n < 0 || n > ps.OpStack.Count - 2)
                throw new Stop(PostScriptError.rangecheck, "index => index out of range");
            // -2 skips the integer, so 0 copies the object right under it.
            TAny o = ps.PeekOp(-2 - n);
            ps.PopOp(1);
            ps.PushOpClone(o);
        }

        /// <summary>
        /// Implements the copy operator. When passed an int, it copies the elements
        /// from the op stack, when called with array, it copies the values within
        /// The array passed
        /// </summary>
        public static void copy(
            ExecutionContext ps)
        {
            TAny trg = ps.PeekOp(-1);
            TInt i = trg as TInt;
            if (i != null) {

                // Copy N top elements of the op stack
                int cnt = i.IntValue;
                // The integer itself is excluded from the available depth.
                if (cnt < 0 || cnt > ps.OpStack.Count - 1)
                    throw new Stop(PostScriptError.rangecheck, "copy => count out of range");
                ps.PopOp(1);

                // Every push moves the window up one slot, so PeekOp(-cnt) walks the originals.
                // With a b and cnt 2 the stack becomes a b a b.
                for (int j = 0; j < cnt; j++) {
                    TAny o = (TAny)ps.PeekOp(-cnt).Clone();
                    ps.PushOp(o);
                }
                return;
            }

            // copy one array to another
            if (trg is TArray) {
                TArray to =
                    ps.PeekOp(-2) as TArray;
                TArray src =
                    ps.PeekOp(-1) as TArray;
                if (to == null || src == null)
                    throw new Stop(PostScriptError.typecheck,
                        "copy => Array expected");

                // The result is the top array's first to.Length elements. They are overwritten
                // with copies of the lower array's elements.
                TArray newlyasign = src.SubArray(0, to.Length);
                // deep copy!
                // Composite elements get CompositeClone, everything else gets Clone.
                for (int ix = 0; ix < to.Length; ix++) {
                    TAny o = to.Get(ix);
                    if (o is TComposite)    
                        newlyasign.Put(ix, (TAny)((TComposite)o).CompositeClone());
                    else
                        newlyasign.Put(ix, (TAny)((TAny)o).Clone());
                }
                ps.PopOp(2);
                ps.PushOp(newlyasign);
                return;
            }

            // copy one dictionary into another
            if (trg is TDict) {
                TDict to =
                    ps.PeekOp(-2) as TDict;
                TDict src =
                    ps.PeekOp(-1) as TDict;

                if (to == null || src == null)
                    throw new Stop(PostScriptError.typecheck,
                        "copy => dict expected as op.");

                // Entries of the lower dictionary are copied into the upper one, which replaces
                // both operands.
                Hashtable ht = to.Hashtable;
                foreach (DictionaryEntry de in ht) {
                    if (de.Value is TComposite)
                        src.Put(de.Key as TAny, (de.Value as TComposite).CompositeClone());
                    else
                        src.Put(de.Key as TAny, (de.Value as TAny).Clone() as TAny);
                }
                ps.PopOp(2);
                ps.PushOp(src);
                return;
            }

            // copy one string into another
            if (trg is TString) {
                TString v =
                    ps.PeekOp(-2) as TString;
                TString d =
                    ps.PeekOp(-1) as TString;
                if (v == null || d == null)
                    throw new Stop(PostScriptError.typecheck,
                        "copy => string expected as op.");

                // The top string's first v.Length characters receive the lower string's
                // characters, and that substring is the result.
                TString r = d.SubString(0, v.Length);

                for (int ix = 0; ix < v.Length; ix++) {
                    r.Put(ix, v.Get(ix));
                }
                ps.PopOp(2);
                ps.PushOp(r);
                return;
            }

            throw new Stop(PostScriptError.typecheck, "copy => unexpected operand");
        }

        /// <summary>
        /// Operand "roll" rolls the elements in the op stack.
        /// </summary>
        public static void roll(
            ExecutionContext ps)
        {
            int j = ps.ReadInt(-1);
            int n = ps.ReadInt(-2);
            if (n < 0)
                throw new Stop(PostScriptError.rangecheck, "roll => n cannot be negative");
            if (n > ps.OpStack.Count - 2)
                throw new Stop(PostScriptError.rangecheck, "roll => n exceeds stack depth");
            // Zero elements leaves nothing to roll, so only the two operands are removed.
            if (n == 0) {
                ps.PopOp(2);
                return;
            }
            // ta holds the n rolled elements from the deepest one up.
            TAny[] ta = new TAny[n];
            for (int i = 0; i < n; i++)
                ta[i] = ps.PeekOp(- 2 - n + i);

            // Start index for a roll by j, reduced modulo n. With a b c, j = 1 gives k = 2,
            // pushing c a b; j = 4 does the same.
            int k = -(j % ta.Length);

            // C# % keeps the sign of j, so j = -1 gives k = 1 and pushes b c a.
            if (k < 0) k += ta.Length;

            // Pops the n elements and both operands before pushing them back rotated.
            ps.PopOp(n + 2);
            for (int i = 0; i < ta.Length; i++) {
                ps.PushOp(ta[k]);
                k = (k + 1) % ta.Length;
            }
        }

        internal static void Register(Interpreter i)
        {
            i.RegisterSystemOp("pop",   new OperandDelegate(pop));
            i.RegisterSystemOp("exch",  new OperandDelegate(exch));
            i.RegisterSystemOp("dup",   new OperandDelegate(dup));
            i.RegisterSystemOp("copy",  new OperandDelegate(copy));
            i.RegisterSystemOp("index", new OperandDelegate(index));
            i.RegisterSystemOp("roll",  new OperandDelegate(roll));
            i.RegisterSystemOp("clear", clear);
            i.RegisterSystemOp("count", new OperandDelegate(count));
            i.RegisterSystemOp("mark",  new OperandDelegate(mark));
            // "[" and "<<" push the same mark as "mark", so counttomark and cleartomark work
            // across array and dictionary literals.
            i.RegisterSystemOp("[",     new OperandDelegate(mark));
            i.RegisterSystemOp("cleartomark", new OperandDelegate(cleartomark));
            i.RegisterSystemOp("counttomark", new OperandDelegate(counttomark));
            i.RegisterSystemOp("<<",    new OperandDelegate(mark));
        }
    }





    // This clas represents a point in a path, with a type
    // for line/curve storage
    public class PathPoint : Point2d {
        PathPointType type;
        public PathPoint() { }
        public PathPoint(PathPoint pt) : base(pt) {
            type = pt.type;
        }
        /// <summary>
        /// x and y are set directly because this constructor does not chain to a base constructor
        /// that takes coordinates.
        /// </summary>
        public PathPoint(double x, double y, PathPointType type) {
            this.x = x;
            this.y = y;
            this.type = type;
        }
        public PathPointType Type {
            get { return type; }
            set { type = value; }
        }
    }

    // This class is a list of points which makes a subpath
    public class SubPath {
        public List<PathPoint> Points = new List<PathPoint>();
        public bool Closed;

        public SubPath() {
        }

        /// <summary>
        /// Points are copied one by one, so the new subpath shares no PathPoint objects with sp.
        /// </summary>
        public SubPath(SubPath sp) {
            foreach (PathPoint p in sp.Points) {
                Points.Add(new PathPoint(p));
            }
            Closed = sp.Closed;
        }
        public PathPoint CurrentPoint {
            get {
                // An empty subpath has no current point and raises nocurrentpoint.
                if (Points.Count == 0)
                    throw new Stop(PostScriptError.nocurrentpoint,
                    "no current point defined");
                return Points[Points.Count - 1];
            }
        }
        public void Clear() {
            Points.Clear();
        }

        internal void AppendToGraphicsPath(System.Drawing.Drawing2D.GraphicsPath res) {
            // A single point draws nothing, so such subpaths add no figure.
            if (Points.Count < 2)
                return;
            // Each subpath becomes its own figure, so closing one never joins it to another.
            res.StartFigure();

            // A point's type describes the segment that starts at it. The loop runs while a
            // segment can begin before the last point.
            int i = Points.Count - 1;
            int c = 0;
            while (c < i) {
                PathPointType cur = Points[c].Type;
                // A line joins this point to the next.
                if (cur == PathPointType.LineTo) {
                    res.AddLine((float)Points[c].x, (float)Points[c].y,
                        (float)Points[c + 1].x, (float)Points[c + 1].y);
                    c++;
                } else
                    if (cur == PathPointType.CurveTo) {
                        // A curve takes this point, two control points and the end point. The
                        // types of the control points are never read.
                        res.AddBezier(
                            (float)Points[c].x, (float)Points[c].y,
                            (float)Points[c + 1].x, (float)Points[c + 1].y,
                            (float)Points[c + 2].x, (float)Points[c + 2].y,
                            (float)Points[c + 3].x, (float)Points[c + 3].y);

                        // Stepping by 3 lands on the curve's end point, which starts the next
                        // segment. P0(LineTo) P1(CurveTo) P2 P3 P4 gives a line P0-P1, then a
                        // curve P1-P4.
                        c += 3;
                    } else {
                    throw new Exception("Invalid point type in AppendToGraphicsPath()");
                }
            }

            // Closing draws the segment from the last point back to the figure's start.
            if (Closed)
                res.CloseFigure();

        }
    }

}
