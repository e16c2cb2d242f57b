// Stand-in for the Clipper 6 library (namespace ClipperLib), which no registry serves.
// It holds only the members that Gasse20 calls and hands the geometry to the served
// package Clipper2 (Clipper2Lib), open paths included; this file only translates.
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;

namespace ClipperLib
{
    public struct IntPoint
    {
        public long X;
        public long Y;

        public IntPoint(long x, long y)
        {
            X = x;
            Y = y;
        }

        public IntPoint(double x, double y)
        {
            X = (long)x;
            Y = (long)y;
        }
    }

    public enum PolyType { ptSubject, ptClip }
    public enum ClipType { ctIntersection, ctUnion, ctDifference }
    public enum PolyFillType { pftEvenOdd, pftNonZero }
    public enum JoinType { jtSquare, jtMiter }
    public enum EndType { etClosedPolygon, etOpenButt, etOpenRound }

    /// <summary>The result of a clipping with open paths: the closed outer polygons and the open paths are its children.</summary>
    public class PolyTree
    {
        public int ChildCount { get; internal set; }
    }

    public class Clipper
    {
        private readonly Clipper64 clipper = new Clipper64();

        /// <summary>
        /// initOptions is ignored in this stub, unlike Clipper 6, where its flags set
        /// ReverseSolution, StrictlySimple and PreserveCollinear.
        /// </summary>
        public Clipper(int initOptions = 0)
        {
        }

        public bool PreserveCollinear
        {
            get { return clipper.PreserveCollinear; }
            set { clipper.PreserveCollinear = value; }
        }

        public void AddPath(List<IntPoint> path, PolyType polyType, bool closed)
        {
            // An open clip path is added as a closed clip here, unlike Clipper 6, which throws for
            // open clip paths.
            if (polyType == PolyType.ptClip)
                clipper.AddClip(ToPath64(path));
            else if (closed)
                clipper.AddSubject(ToPath64(path));
            else
                clipper.AddOpenSubject(ToPath64(path));
        }

        public void AddPaths(List<List<IntPoint>> paths, PolyType polyType, bool closed)
        {
            foreach (List<IntPoint> path in paths)
                AddPath(path, polyType, closed);
        }

        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            // Open subject paths give no output here, unlike Clipper 6, which throws when open
            // paths are executed into a path list.
            Paths64 closed = new Paths64();
            // clipFillType is ignored, and subjFillType fills both subject and clip here, unlike
            // Clipper 6, which fills each with its own rule.
            bool succeeded = clipper.Execute(ToClipType(clipType), ToFillRule(subjFillType), closed);
            solution.Clear();
            solution.AddRange(closed.Select(FromPath64));
            return succeeded;
        }

        public bool Execute(ClipType clipType, PolyTree polytree, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            PolyTree64 tree = new PolyTree64();
            Paths64 open = new Paths64();
            bool succeeded = clipper.Execute(ToClipType(clipType), ToFillRule(subjFillType), tree, open);
            polytree.ChildCount = tree.Count + open.Count;
            return succeeded;
        }

        public void Clear()
        {
            clipper.Clear();
        }

        public static bool Orientation(List<IntPoint> poly)
        {
            return Clipper2Lib.Clipper.IsPositive(ToPath64(poly));
        }

        public static double Area(List<IntPoint> poly)
        {
            return Clipper2Lib.Clipper.Area(ToPath64(poly));
        }

        /// <summary>0 outside, 1 inside, -1 on the polygon's edge.</summary>
        public static int PointInPolygon(IntPoint pt, List<IntPoint> path)
        {
            switch (Clipper2Lib.Clipper.PointInPolygon(new Point64(pt.X, pt.Y), ToPath64(path)))
            {
                case PointInPolygonResult.IsInside: return 1;
                case PointInPolygonResult.IsOn: return -1;
                default: return 0;
            }
        }

        public static List<IntPoint> CleanPolygon(List<IntPoint> path, double distance = 1.415)
        {
            return FromPath64(Clipper2Lib.Clipper.SimplifyPath(ToPath64(path), distance, true));
        }

        internal static Path64 ToPath64(List<IntPoint> path)
        {
            return new Path64(path.Select(p => new Point64(p.X, p.Y)));
        }

        internal static List<IntPoint> FromPath64(Path64 path)
        {
            return path.Select(p => new IntPoint(p.X, p.Y)).ToList();
        }

        internal static Clipper2Lib.ClipType ToClipType(ClipType clipType)
        {
            switch (clipType)
            {
                case ClipType.ctIntersection: return Clipper2Lib.ClipType.Intersection;
                case ClipType.ctUnion: return Clipper2Lib.ClipType.Union;
                default: return Clipper2Lib.ClipType.Difference;
            }
        }

        internal static FillRule ToFillRule(PolyFillType fillType)
        {
            return fillType == PolyFillType.pftEvenOdd ? FillRule.EvenOdd : FillRule.NonZero;
        }
    }

    public class ClipperOffset
    {
        private readonly Clipper2Lib.ClipperOffset offset;

        public ClipperOffset(double miterLimit = 2.0, double arcTolerance = 0.25)
        {
            offset = new Clipper2Lib.ClipperOffset(miterLimit, arcTolerance);
        }

        public void AddPath(List<IntPoint> path, JoinType joinType, EndType endType)
        {
            offset.AddPath(Clipper.ToPath64(path),
                joinType == JoinType.jtMiter ? Clipper2Lib.JoinType.Miter : Clipper2Lib.JoinType.Square,
                endType == EndType.etClosedPolygon ? Clipper2Lib.EndType.Polygon : endType == EndType.etOpenButt ? Clipper2Lib.EndType.Butt : Clipper2Lib.EndType.Round);
        }

        public void AddPaths(List<List<IntPoint>> paths, JoinType joinType, EndType endType)
        {
            foreach (List<IntPoint> path in paths)
                AddPath(path, joinType, endType);
        }

        public void Execute(ref List<List<IntPoint>> solution, double delta)
        {
            Paths64 result = new Paths64();
            offset.Execute(delta, result);
            // as in Clipper 6, outer polygons come out with positive orientation whatever the input's orientation
            solution = Clipper2Lib.Clipper.Union(result, FillRule.NonZero).Select(Clipper.FromPath64).ToList();
        }

        public void Clear()
        {
            offset.Clear();
        }
    }
}
