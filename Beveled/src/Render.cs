/*
 * Draws the viewer's scene with immediate-mode OpenGL: a gradient backdrop, a reference plate with
 * a wire box, and a beveled part's top and bottom surfaces, edge outlines and connection lines. A
 * 2D point (x, y) is placed in 3D as (x, height, -y), where height is the plane's y value and is
 * ±Thickness/2 for the part's faces. One static DepthHandler holds the depth read and write
 * switches that the drawing methods turn off and back on. DrawSurfaces fills the surfaces with
 * depth writes off and polygon offset on, then draws the edges over them.
 */
using System.Drawing.Imaging;

using OpenTK;
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;

using Orbit;
using DALVEREX;
using DALVEREX.Telnora;

namespace Beveled
{
    public static class Render
    {
        /// <summary>
        /// Draws the outline as a closed loop in the y = 0 plane, using the same 2D-to-3D mapping
        /// as the surfaces.
        /// </summary>
        public static void DrawPolygon(Poly2d poly2d)
        {
            using (var a = GLDraw.Begin(BeginMode.LineLoop))
                foreach (var v in poly2d.Points)
                    GL.Vertex3(v.x, 0, -v.y);
        }

        public static void Backdrop(Orbit.Camera cam)
        {
            // Only depth is cleared, because the skyline quad covers the whole viewport and
            // overwrites the colour.
            GL.Clear(ClearBufferMask.DepthBufferBit);
            Skyline(cam);
        }

        static void Ground(Orbit.Camera cam)
        {
            GL.PushMatrix();
            NoDepth();
            // Both matrices are saved before being replaced, so the unit ortho projection maps
            // 0..1 onto the viewport edges and the caller's camera is restored afterwards.
            GL.MatrixMode(MatrixMode.Projection);
            GL.PushMatrix();
            GL.LoadIdentity();
            GL.Ortho(0f, 1f, 0f, 1f, -1f, 1f);

            GL.MatrixMode(MatrixMode.Modelview);
            GL.LoadIdentity();

            // The quad runs from y = 1 down to y = -2, a 3-unit span of which only 0..1 is
            // visible, so the screen shows the near-horizon colour at the top shading only a third
            // of the way toward RGBGround at the bottom.
            var nearHorizon = 1.0;
            var groundLevel = nearHorizon - 3;

            GL.Disable(EnableCap.DepthTest);

            using (GLDraw.Begin(BeginMode.Quads))
            {
                SetColor(VisualConfig.RGBGroundNearHorizon);
                GL.Vertex2(1, nearHorizon);
                GL.Vertex2(0, nearHorizon);
                SetColor(VisualConfig.RGBGround);
                GL.Vertex2(0.0, groundLevel);
                GL.Vertex2(1, groundLevel);
            }

            // Projection is popped first; switching back to modelview before the last PopMatrix
            // makes that pop undo the modelview push made on entry.
            GL.MatrixMode(MatrixMode.Projection);
            GL.PopMatrix();
            GL.MatrixMode(MatrixMode.Modelview);
            Depth();
            GL.PopMatrix();
        }

        static void Skyline(Orbit.Camera cam)
        {
            GL.PushMatrix();
            NoDepth();
            GL.MatrixMode(MatrixMode.Projection);
            GL.PushMatrix();
            GL.LoadIdentity();
            GL.Ortho(0f, 1f, 0f, 1f, -1f, 1f);

            GL.MatrixMode(MatrixMode.Modelview);
            GL.LoadIdentity();

            // Unlike Ground, the gradient spans exactly the viewport: RGBViewportBottom at y = 0
            // to RGBViewportTop at y = 1.
            var nearHorizon = 0.0;
            var groundLevel = 1.0;

            GL.Disable(EnableCap.DepthTest);

            using (GLDraw.Begin(BeginMode.Quads))
            {
                SetColor(VisualConfig.RGBViewportBottom);
                GL.Vertex2(0, nearHorizon);
                GL.Vertex2(1, nearHorizon);
                SetColor(VisualConfig.RGBViewportTop);
                GL.Vertex2(1, groundLevel);
                GL.Vertex2(0.0, groundLevel);                
            }

            GL.MatrixMode(MatrixMode.Projection);
            GL.PopMatrix();
            GL.MatrixMode(MatrixMode.Modelview);
            Depth();
            GL.PopMatrix();
        }

        public static void DrawChecker()
        {
            NoDepth();
            SetColor(VisualConfig.RGBFoundation);

            // Half-width, so the plate spans -2..2 on x and z, lifted to y = 0.01.
            var width = 2.0;
            using (GLDraw.Begin(BeginMode.Quads))
            {
                // The colours alternate around the corners, so diagonally opposite corners match
                // and the fill blends between the two colours across the plate.
                SetColor(VisualConfig.RGBFoundation);
                GL.Vertex3(-width, 0.01, -width);
                SetColor(VisualConfig.RGBGround);
                GL.Vertex3(-width, 0.01, width);

                SetColor(VisualConfig.RGBFoundation);
                GL.Vertex3(width, 0.01, width);
                SetColor(VisualConfig.RGBGround);
                GL.Vertex3(width, 0.01, -width);
            }

            Depth();

            DrawBox();
        }

        /// <summary>
        /// Draws the four side faces of a 2×2×2 cube as line loops; the -1 shift in y centres it on
        /// the origin, from y = -1 to y = 1. The top and bottom edges come from the sides' loops.
        /// </summary>
        static void DrawBox()
        {
            SetColor(VisualConfig.RGBGround);
            GL.PushMatrix();
            GL.Translate(0.000f,-1.000f,0.000f);

            using (GLDraw.Begin(BeginMode.LineLoop))
            {
                GL.Vertex3(-1, 0, -1);
                GL.Vertex3(-1, 2, -1);
                GL.Vertex3(1, 2, -1);
                GL.Vertex3(1, 0, -1);
            }
            using (GLDraw.Begin(BeginMode.LineLoop))
            {
                GL.Vertex3(1, 0, -1);
                GL.Vertex3(1, 2, -1);
                GL.Vertex3(1, 2, 1);
                GL.Vertex3(1, 0, 1);
            }

            using (GLDraw.Begin(BeginMode.LineLoop))
            {
                GL.Vertex3(-1, 0, 1);
                GL.Vertex3(-1, 2, 1);
                GL.Vertex3(1, 2, 1);
                GL.Vertex3(1, 0, 1);
            }

            using (GLDraw.Begin(BeginMode.LineLoop))
            {
                GL.Vertex3(-1, 0, -1);
                GL.Vertex3(-1, 2, -1);
                GL.Vertex3(-1, 2, 1);
                GL.Vertex3(-1, 0, 1);
            }

            GL.PopMatrix();
        }

        /// <summary>
        /// Shared by every method here, so each method that turns depth off must turn it back on
        /// before returning.
        /// </summary>
        static DepthHandler depthHandler = new DepthHandler();
        static void Depth()
        {
            depthHandler.Write = depthHandler.Read = true;
        }
        static void NoDepth()
        {
            depthHandler.Read = depthHandler.Write = false;
        }

        /// <summary>
        /// Bytes give 0..255 channels; a length of 3 sets RGB, 4 sets RGBA, and any other length
        /// leaves the current colour unchanged.
        /// </summary>
        public static void SetColor(byte[] rgb)
        {
            if (rgb.Length == 3)
                GL.Color3(rgb);
            if (rgb.Length == 4)
                GL.Color4(rgb);
        }

        public static void DrawSurfaces(BevelPart bpart)
        {
            if (bpart == null)
                return;
            DrawTriangles(bpart);
            DrawEdges(bpart);
        }

        /// <summary>
        /// Chains the segments into line loops: a new loop starts whenever a segment's start is
        /// more than 0.001 from the previous end. For example, A→B, B→C, D→E with D far from C
        /// gives the loops A,B,C and D,E, and each loop closes back to its first point.
        /// </summary>
        static void DrawEdges(BevelPart bpart)
        {
            GL.Enable(EnableCap.Blend);
            GL.LineWidth(1.5f);
            SetColor(VisualConfig.RGBEdges);
            Point3d last = null;
            // This Begin lets the first iteration's End have a match; because last is null there,
            // that first iteration always ends this empty loop and opens a real one.
            GL.Begin(BeginMode.LineLoop);
            foreach (var line in bpart.ComputeVectorizedGeometry())
            {
                if (last == null || last.Distance(line.Start) > 0.001)
                {
                    GL.End();
                    GL.Begin(BeginMode.LineLoop);
                    GL.Vertex3((float)line.Start.x, (float)line.Start.y, (float)line.Start.z);
                }
                GL.Vertex3((float)line.End.x, (float)line.End.y, (float)line.End.z);
                last = line.End;
            }
            // Closes the final loop.
            GL.End();
            GL.Enable(EnableCap.Blend);
        }
        public static void TurnOnPolygonOffset()
        {
            // Negative factor and units move the filled polygons' depth values toward the viewer.
            GL.PolygonOffset(-1, -1);
            GL.Enable(EnableCap.PolygonOffsetFill);
        }
        public static void TurnOffPolygonOffset()
        {
            GL.Disable(EnableCap.PolygonOffsetFill);
            GL.PolygonOffset(0, 0);
        }
        static void DrawTriangles(BevelPart bpart)
        {
                        // Depth writes stay off while both faces are filled.
                        depthHandler.Write = false;

            TurnOnPolygonOffset();
            // draw top surface            
            var region_top = bpart.TriangulateTopSurface();
            SetColor(VisualConfig.RGBTopTriangles);
            // Top and bottom faces sit at ±Thickness/2; a thickness of 0.2 puts them at y = 0.1
            // and y = -0.1.
            DrawSurfaceRegion(region_top, bpart.Thickness / 2);

            // draw bottom surface            
            var region_bottom = bpart.TriangulateBottomSurface();
            SetColor(VisualConfig.RGBBottomTriangles);
            DrawSurfaceRegion(region_bottom, -bpart.Thickness / 2);
            depthHandler.Write = true;

            TurnOffPolygonOffset();
        }

        static void DrawSurfaceRegion(Region2d region, double y)
        {
            // Every point of every polygon is sent in order, and GL forms a triangle from each run
            // of three vertices, so the region's polygons need three points each.
            using (var a = GLDraw.Begin(BeginMode.Triangles))
                foreach (var poly in region)
                    foreach (var v in poly.Points)
                    {
                        var p3d = new Point3d(v.x, y, -v.y);
                        GL.Vertex3(p3d.x, p3d.y, p3d.z);
                    }
        }

        /// <summary>
        /// Draws one segment per connection, from the top surface at +thickness/2 to the bottom at
        /// -thickness/2, shaded from the top colour to the bottom colour.
        /// </summary>
        public static void DrawConnections(Ribbon ribbon, double thickness)
        {
            GL.LineWidth(1.5f);

            using (var a = GLDraw.Begin(BeginMode.Lines))
                foreach (var conn in ribbon.Connections)
                {
                    // find point on the surface
                    var a1 = ribbon.TopEval(conn.TopParam, thickness / 2);
                    var a2 = ribbon.BottomEval(conn.BottomParam, -thickness / 2);

                    SetColor(VisualConfig.RGBConnection);
                    GL.Vertex3(a1.x, a1.y, a1.z);
                    SetColor(VisualConfig.RGBConnectionBottom);
                    GL.Vertex3(a2.x, a2.y, a2.z);
                }
        }

        static double MinY(double thickness)
        {
            // Height of the bottom face, the lower of the two planes used by DrawTriangles.
            return -thickness / 2;
        }

        public static void ConnectionLines(BevelPart bpart)
        {
            if (bpart == null)
                return;
            foreach (var ribbon in bpart.Ribbons)
                DrawConnections(ribbon, bpart.Thickness);
        }

        /// <summary>
        /// Unit-length x, y and z axes from the origin; each axis has its own dominant channel, 0.4
        /// against 0.1 for the other two, so x is reddish, y greenish and z bluish.
        /// </summary>
        public static void CoordinateSystemVectors()
        {
            double red = 0.1;
            double green = 0.4;
            double length = 1.0;
            using (var a = GLDraw.Begin(BeginMode.Lines))
            {
                GL.Color3(green, red, red);
                GL.Vertex2(0, 0);
                GL.Vertex2(length, 0);
                GL.Color3(red, green, red);
                GL.Vertex2(0, 0);
                GL.Vertex2(0, length);
                GL.Color3(red, red, green);
                GL.Vertex3(0, 0, 0);
                GL.Vertex3(0, 0, length);                
            }
        }
    }
}
