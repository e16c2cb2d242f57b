/*
 * Turns a height grid into slope data, edge cells and obstacle squares for the slope movement
 * model. CalcMaxSlope fills dtm.Slope with per-cell slope angles and the MinSlope/MaxSlope range,
 * and GetObstacles and CalcEdges read that slope grid. CalcEdgePolygons groups the edge cells into
 * connected sets. The CalcSlopesNew overloads place four wheel contact points around each cell for
 * a heading, read interpolated heights through approximateHeigthofPoint, and store longitudinal
 * and cross slopes in percent. CalcSlopes instead rasterizes short lines with RasterizeLine and
 * GetParallelLine and measures angles in degrees with CalcSlope.
 */
using DotSpatial.Topology;
using Gasse20.Model;
using Gasse20.Model.Terrain;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gasse20.Calc
{
	public class Terrain
	{
		/// <summary>
		/// Holds a centre height tile and its eight surrounding tiles; only Center is set by the
		/// constructor, and chooseNeededMapForPoint picks among these fields.
		/// </summary>
		public class HeightMapWithNeighbors
		{
			public float[,] Center;
			public float[,] TopLeft;
			public float[,] Top;
			public float[,] TopRight;
			public float[,] Right;
			public float[,] BottomRight;
			public float[,] Bottom;
			public float[,] BottomLeft;
			public float[,] Left;

			public HeightMapWithNeighbors(float[,] heightMapCenter)
			{
				this.Center = heightMapCenter;
			}

			public HeightMapWithNeighbors()
			{
			}
		}

		/// <summary>
		/// Emits one axis-aligned square, two units wide, for each interior cell whose slope is
		/// strictly above the threshold, centred on world coordinate (dtm.X + x, dtm.Y - y), so
		/// grid y grows as world y falls.
		/// </summary>
		public static IEnumerable<LinearRing> GetObstacles(DigitalTerrainModel dtm, float slopeThreshold)
		{
			var obstacles = new List<LinearRing>();

			var slope = dtm.Slope;

			// A missing or empty slope grid, or a zero threshold, yields an empty list instead of
			// marking every sloped cell.
			if (dtm.Slope == null || dtm.Slope.Length == 0 || slopeThreshold == 0)
			{
				return obstacles;
			}

			var width = slope.GetUpperBound(0) + 1;
			var height = slope.GetUpperBound(1) + 1;

			// The outer ring of cells is skipped, so border cells never produce an obstacle.
			for (int x = 1; x < width - 1; x++)
			{
				for (int y = 1; y < height - 1; y++)
				{					
					if (slope[x, y] > slopeThreshold)
					{
						LinearRing obstacle = new LinearRing(new[]
						{
							new Coordinate(dtm.X + x - 1, dtm.Y - y - 1),
							new Coordinate(dtm.X + x + 1, dtm.Y - y - 1),
							new Coordinate(dtm.X + x + 1, dtm.Y - y + 1),
							new Coordinate(dtm.X + x - 1, dtm.Y - y + 1),							
						});
						obstacles.Add(obstacle);
					}
				}
			}

			return obstacles;
		}

		public static bool[,] CalcEdges(DigitalTerrainModel dtm, float maxSlope)
		{
			var slope = dtm.Slope;
			if (slope == null)
			{
				return new bool[0, 0];
			}
			var width = slope.GetUpperBound(0) + 1;
			var height = slope.GetUpperBound(1) + 1;
			var edges = new bool[width, height];

			if (dtm.Slope == null || dtm.Slope.Length == 0 || maxSlope == 0)
			{
				return edges;
			}

			for (int x = 1; x < width - 1; x++)
			{
				for (int y = 1; y < height - 1; y++)
				{
					// A cell is an edge only if its own slope exceeds maxSlope and at least one of
					// its eight neighbours is at or below it; border cells and cells in the middle
					// of a steep area stay false.
					if (slope[x, y] <= maxSlope)
					{
						edges[x, y] = false;
					}
					else if (new List<float> { slope[x - 1, y + 1], slope[x, y + 1], slope[x + 1, y + 1], slope[x - 1, y], slope[x + 1, y], slope[x - 1, y - 1], slope[x, y - 1], slope[x + 1, y - 1] }
					.Exists(n => n <= maxSlope))
					{
						edges[x, y] = true;
					}
				}
			}

			return edges;
		}

		/// <summary>
		/// Returns groups of connected edge cells, each in breadth-first order from its first cell
		/// in scan order, not as an ordered outline.
		/// </summary>
		public static IEnumerable<IEnumerable<Model.Point>> CalcEdgePolygons(bool[,] edges)
		{
			var allPolygons = new List<List<Model.Point>>();
			var width = edges.GetUpperBound(0) + 1;
			var height = edges.GetUpperBound(1) + 1;
			// The flood fill clears the cells it visits, so it works on a copy and the caller's
			// array keeps its values.
			var edgesCopy = (bool[,])edges.Clone();

			for (int x = 1; x < width - 1; x++)
			{
				for (int y = 1; y < height - 1; y++)
				{
					var polygon = GetPolygonIterative(edgesCopy, x, y);
					// A flood fill started on a cleared cell returns null, and groups with fewer
					// than three cells are dropped.
					if (polygon != null && polygon.Count >= 3)
					{
						allPolygons.Add(polygon);
					}
				}
			}

			return allPolygons;
		}

		/// <summary>
		/// Depth-first variant of the flood fill: it clears each visited cell before recursing into
		/// the eight neighbours, so no cell is added twice.
		/// </summary>
		private static List<Model.Point> GetPolygonRecursive(bool[,] edges, int x, int y, List<Model.Point> polygon = null)
		{
			if (edges[x, y])
			{
				if (polygon == null)
				{
					polygon = new List<Model.Point>();
				}

				edges[x, y] = false;
				polygon.Add(new Model.Point { X = x, Y = y });

				GetPolygonRecursive(edges, x + 1, y, polygon);
				GetPolygonRecursive(edges, x + 1, y + 1, polygon);
				GetPolygonRecursive(edges, x, y + 1, polygon);
				GetPolygonRecursive(edges, x - 1, y + 1, polygon);
				GetPolygonRecursive(edges, x - 1, y, polygon);
				GetPolygonRecursive(edges, x - 1, y - 1, polygon);
				GetPolygonRecursive(edges, x, y - 1, polygon);
				GetPolygonRecursive(edges, x + 1, y - 1, polygon);
			}

			return polygon;
		}

		/// <summary>
		/// Breadth-first flood fill over the eight neighbours that clears each cell it accepts, so
		/// every true cell joins at most one group.
		/// </summary>
		private static List<Model.Point> GetPolygonIterative(bool[,] edges, int x, int y)
		{
			List<Model.Point> polygon = null;

			var width = edges.GetUpperBound(0);
			var height = edges.GetUpperBound(1);

			if (edges[x, y])
			{
				polygon = new List<Model.Point>();
				var queue = new Queue<int[]>();
				queue.Enqueue(new[] { x, y });

				while (queue.Any())
				{
					var position = queue.Dequeue();
					x = position[0]; y = position[1];

					// A cell can be enqueued by several neighbours; this check skips copies
					// already cleared.
					if (edges[x, y])
					{
						// width and height hold the upper bounds here, so cells on the outer ring
						// are cleared and expanded but not added to the group.
						if (x > 0 && y > 0 && x < width && y < height)
						{
							polygon.Add(new Model.Point { X = x, Y = y });
						}
						
						queue.Enqueue(new[] { x + 1, y });
						queue.Enqueue(new[] { x + 1, y + 1 });
						queue.Enqueue(new[] { x, y + 1 });
						queue.Enqueue(new[] { x - 1, y + 1 });
						queue.Enqueue(new[] { x - 1, y });
						queue.Enqueue(new[] { x - 1, y - 1 });
						queue.Enqueue(new[] { x, y - 1 });
						queue.Enqueue(new[] { x + 1, y - 1 });

						edges[x, y] = false;
					}
				}
			}

			return polygon;
		}

		public static IEnumerable<Model.Point> RasterizeLine(int x1, int y1, int x2, int y2)
		{
			var line = new List<Model.Point>();

            // Bresenham algorithm
            int dx = x2 - x1;
			int dy = y2 - y1;
			int incx = 0;
			int incy = 0;
			int pdx = 0;
			int pdy = 0;
			int es = 0;
			int el = 0;
			int x = 0;

			if (dx < 0) { incx = -1; } else if (dx > 0) { incx = 1; }
			if (dy < 0) { incy = -1; } else if (dy > 0) { incy = 1; }
			if (dx < 0) { pdx = -1; } else if (dx > 0) { pdx = 1; }

			el = Math.Abs(dx);
			es = Math.Abs(dy);
			// The axis with the larger change drives the loop. Example from (0,0) to (3,1): el=3,
			// es=1, pdx=1, pdy=0, giving (0,0), (1,0), (2,1), (3,1).
			if (el <= es)
			{
				el = Math.Abs(dy);
				es = Math.Abs(dx);
				if (dy < 0) { pdy = -1; } else if (dy > 0) { pdy = 1; }
				pdx = 0;
			}

			// Starting the error at half the long step centres the diagonal steps along the line.
			int err = el >> 1;

			for (x = 0; x <= el; x++)
			{
				line.Add(new Model.Point(x1, y1));
				err += es;
				// When the accumulated error passes el, the point steps diagonally; otherwise it
				// steps along the driving axis only. The loop always yields el + 1 points.
				if (err >= el)
				{
					err -= el;
					x1 += incx;
					y1 += incy;
				}
				else
				{
					x1 += pdx;
					y1 += pdy;
				}
			}

			return line;
		}

		/// <summary>
		/// Uses a fixed 6 by 4 wheel layout. The four contact points are the heading unit vector
		/// scaled by half the wheelbase, plus or minus the side vector scaled by half the track.
		/// </summary>
		public static float[,,] CalcSlopesNew(float[,] terrainHeight, double direction)
		{
			var rad = (direction * Math.PI) / 180.0;
			var wheelDistanceLongitudinal = 6.0f;
			var wheelDistanceCross = 4.0f;
			var x = wheelDistanceLongitudinal / 2.0f;
			var y = wheelDistanceCross / 2.0f;
			// For half distances 3 and 2 the margin is ceil(3 + 1) = 4; cells that close to the
			// border keep slope 0.
			var initSlopeMapRadius = (int)Math.Ceiling(Math.Max(x, y) + 1.0f);

			//Calc ellipse coordinates.
			var width = terrainHeight.GetUpperBound(0) + 1;
			var height = terrainHeight.GetUpperBound(1) + 1;
			// Sine is negated because grid y grows in the opposite direction to the heading's y.
			// At direction 0 the corners are (3,-2), (3,2), (-3,-2) and (-3,2).
			var ovalCenter = new Model.Point(Math.Cos(rad), -Math.Sin(rad));
			var ovalMain = new Model.Point(ovalCenter.X * x, ovalCenter.Y * x);
			var ovalSide = new Model.Point(-ovalCenter.Y * y, ovalCenter.X * y);
			var ovalEdge1 = new Model.Point(ovalMain.X - ovalSide.X, ovalMain.Y - ovalSide.Y);
			var ovalEdge2 = new Model.Point(ovalMain.X + ovalSide.X, ovalMain.Y + ovalSide.Y);
			var ovalEdge3 = new Model.Point(-ovalMain.X - ovalSide.X, -ovalMain.Y - ovalSide.Y);
			var ovalEdge4 = new Model.Point(-ovalMain.X + ovalSide.X, -ovalMain.Y + ovalSide.Y);

			var slopeMap = new float[width, height, 2];

			for (int i = initSlopeMapRadius; i < width - initSlopeMapRadius; i++)
			{
				for (int j = initSlopeMapRadius; j < height - initSlopeMapRadius; j++)
				{
					//A B
					//D C
					var heightA = approximateHeigthofPoint(terrainHeight, new Model.Point((i + ovalEdge1.X), (j + ovalEdge1.Y)));
					var heightB = approximateHeigthofPoint(terrainHeight, new Model.Point((i + ovalEdge2.X), (j + ovalEdge2.Y)));
					var heightC = approximateHeigthofPoint(terrainHeight, new Model.Point((i + ovalEdge3.X), (j + ovalEdge3.Y)));
					var heightD = approximateHeigthofPoint(terrainHeight, new Model.Point((i + ovalEdge4.X), (j + ovalEdge4.Y)));

					//Determine the slopes.
					var heightDiffLongitudinal = Math.Abs((heightB + heightA - heightC - heightD) / 2.0f);
					// Front pair minus rear pair, halved, then expressed as percent of the
					// wheelbase. Example: front heights 1.2 and rear heights 0 give 1.2 / 6 * 100
					// = 20.
					var longSlope = (100.0f * heightDiffLongitudinal) / wheelDistanceLongitudinal;
					// Cross slope takes the steeper of the two side-to-side differences, as
					// percent of the track width.
					var heightDiffCrossSlope = Math.Max(Math.Abs(heightB - heightA), Math.Abs(heightD - heightC));
					var crossSlope = (100.0f * heightDiffCrossSlope) / wheelDistanceCross;

					slopeMap[i, j, 0] = longSlope;
					slopeMap[i, j, 1] = crossSlope;
				}
			}
			
			return slopeMap;
		}

		/// <summary>
		/// Same wheel footprint with caller-given distances. The output is cropped by frame cells
		/// on every side, so index (0,0) maps to terrain cell (frame, frame).
		/// </summary>
		public static float[,,] CalcSlopesNew(float[,] terrainHeight, double direction, float distanceBetweenWheelsFrontToBack, float distanceBetweenWheelsSideToSide, int frame)
		{
			var rad = (direction * Math.PI) / 180.0;
			var x = distanceBetweenWheelsFrontToBack / 2.0f;
			var y = distanceBetweenWheelsSideToSide / 2.0f;

			//Calc ellipse coordinates.
			var width = terrainHeight.GetUpperBound(0) + 1;
			var height = terrainHeight.GetUpperBound(1) + 1;
			var newWidth = width - 2 * frame;
			var newHeight = height - 2 * frame;
			var ovalCenter = new Gasse20.Model.Point(Math.Cos(rad), -Math.Sin(rad));
			var ovalMain = new Gasse20.Model.Point(ovalCenter.X * x, ovalCenter.Y * x);
			var ovalSide = new Gasse20.Model.Point(-ovalCenter.Y * y, ovalCenter.X * y);
			var ovalEdge1 = new Gasse20.Model.Point(ovalMain.X - ovalSide.X, ovalMain.Y - ovalSide.Y);
			var ovalEdge2 = new Gasse20.Model.Point(ovalMain.X + ovalSide.X, ovalMain.Y + ovalSide.Y);
			var ovalEdge3 = new Gasse20.Model.Point(-ovalMain.X - ovalSide.X, -ovalMain.Y - ovalSide.Y);
			var ovalEdge4 = new Gasse20.Model.Point(-ovalMain.X + ovalSide.X, -ovalMain.Y + ovalSide.Y);

			// frame must keep every corner offset, plus one cell for interpolation, inside the
			// terrain array, or the height lookup indexes out of range.
			var slopeMap = new float[newWidth, newHeight, 2];

			for (int i = frame; i < width - frame; i++)
			{
				for (int j = frame; j < height - frame; j++)
				{
					//A B
					//D C
					var heightA = approximateHeigthofPoint(terrainHeight, new Gasse20.Model.Point((i + ovalEdge1.X), (j + ovalEdge1.Y)));
					var heightB = approximateHeigthofPoint(terrainHeight, new Gasse20.Model.Point((i + ovalEdge2.X), (j + ovalEdge2.Y)));
					var heightC = approximateHeigthofPoint(terrainHeight, new Gasse20.Model.Point((i + ovalEdge3.X), (j + ovalEdge3.Y)));
					var heightD = approximateHeigthofPoint(terrainHeight, new Gasse20.Model.Point((i + ovalEdge4.X), (j + ovalEdge4.Y)));
										
					//Determine the slopes.
					var heightDiffLongitudinal = Math.Abs((heightB + heightA - heightC - heightD) / 2.0f);
					var longSlope = (100.0f * heightDiffLongitudinal) / distanceBetweenWheelsFrontToBack;
					var heightDiffCrossSlope = Math.Max(Math.Abs(heightB - heightA), Math.Abs(heightD - heightC));
					var crossSlope = (100.0f * heightDiffCrossSlope) / distanceBetweenWheelsSideToSide;

					slopeMap[i-frame, j-frame, 0] = longSlope;
					slopeMap[i-frame, j-frame, 1] = crossSlope;
				}
			}

			return slopeMap;
		}

		/// <summary>
		/// Interpolates a height at a fractional grid position: a direct read when both coordinates
		/// are integer, linear along one axis when only one is, and bilinear otherwise.
		/// </summary>
		public static float approximateHeigthofPoint(float[,] terrainHeight, Model.Point position)
		{
			float height = -1.0f;

			if(position.X % 1 == 0) //ganzzahliger X-Wert
			{
				if (position.Y % 1 == 0)
				{
					height = terrainHeight[(int)position.X, (int)position.Y];
					return height;
				}

				int X = (int)position.X;
				int Y1 = (int)Math.Ceiling(position.Y);
				int Y0 = (int)Math.Floor(position.Y);

				// Example: position (4, 2.25) reads columns Y0=2 and Y1=3 and adds a quarter of
				// their difference to the value at Y0.
				height = ((terrainHeight[X, Y1] - terrainHeight[X, Y0]) / (Y1 - Y0) * ((float)position.Y - Y0) + terrainHeight[X, Y0]);
			}
			else
			{
				if (position.Y % 1 == 0) //ganzzahliger Y-Wert
				{
					int Y = (int)position.Y;
					int X1 = (int)Math.Ceiling(position.X);
					int X0 = (int)Math.Floor(position.X);

					// Example: position (2.5, 3) gives h[2,3] + (h[3,3] - h[2,3]) * 0.5.
					height = ((terrainHeight[X1, Y] - terrainHeight[X0, Y]) / (X1 - X0) * ((float)position.X - X0) + terrainHeight[X0, Y]);
				}
				else
				{
					int X00 = (int)Math.Floor(position.X);
					int Y01 = (int)Math.Ceiling(position.Y);
					int X11 = (int)Math.Ceiling(position.X);
					int Y11 = (int)Math.Ceiling(position.Y);
					int X10 = (int)Math.Floor(position.X);
					int Y10 = (int)Math.Floor(position.Y);
					int X01 = (int)Math.Ceiling(position.X);
					int Y00 = (int)Math.Floor(position.Y);

					// With both coordinates fractional, ceil minus floor is 1, so no division is
					// needed. This interpolates along Y in column floor(X).
					var topHeigth = (terrainHeight[X00, Y01] - terrainHeight[X10, Y10]) * ((float)position.Y - Y10) + terrainHeight[X10, Y10];
					height = (terrainHeight[X11, Y11] - terrainHeight[X01, Y00]) * ((float)position.Y - Y00) + terrainHeight[X01, Y00];
					// Blends the column floor(X) result with the column ceil(X) result by the
					// fractional part of X.
					height = (height - topHeigth) * ((float)position.X - X10) + topHeigth;
				}
			}			
			return height;
		}

		/// <summary>
		/// Selects which of the nine tiles contains a position: X below 0 means left and X at or
		/// past width means right. Y below 0 maps to the Bottom row and Y at or past height maps to
		/// Top.
		/// </summary>
		private static float[,] chooseNeededMapForPoint(Model.Point position, HeightMapWithNeighbors neighbors, int width, int height)
		{
			if (position.X < 0)
			{
				if (position.Y < 0)
				{
					return neighbors.BottomLeft;
				}
				else
				{
					if (position.Y >= height)
					{
						return neighbors.TopLeft;
					}
					else
					{
						return neighbors.Left;
					}
				}
			}
			else
			{
				if (position.X >= width)
				{
					if (position.Y < 0)
					{
						return neighbors.BottomRight;
					}
					else
					{
						if (position.Y >= height)
						{
							return neighbors.TopRight;
						}
						else
						{
							return neighbors.Right;
						}
					}
				}
				else
				{
					if (position.Y < 0)
					{
						return neighbors.Bottom;
					}
					else
					{
						if (position.Y >= height)
						{
							return neighbors.Top;
						}
						else
						{
							return neighbors.Center;
						}
					}
				}
			}
		}

		/// <summary>
		/// Angle-based slope map in degrees. For each cell, it measures from the cell to a point
		/// two units away in the heading and keeps only the first step's slopes.
		/// </summary>
		public static float[,,] CalcSlopes(float[,] terrainHeight, double direction)
		{
			var width = terrainHeight.GetUpperBound(0) + 1;
			var height = terrainHeight.GetUpperBound(1) + 1;
			direction = direction * Math.PI / 180;
			var slopeMap = new float[width, height, 2]; //0 = moveSlope, 1 = sideSlope            

			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{                    
					var currentPoint = new Model.Point();
					currentPoint.X = x;
					currentPoint.Y = y;
					// Rotates the offset (0, 2) by the heading: direction 0 gives (x, y + 2) and
					// 90 degrees gives (x - 2, y).
					var nextPoint = new Model.Point { X = x + (0.0 * Math.Cos(direction) - 2.0 * Math.Sin(direction)), Y = y + (0.0 * Math.Sin(direction) + 2.0 * Math.Cos(direction)) };                    
					var slopes = CalcSlopes(currentPoint, nextPoint, terrainHeight);

					// If both points truncate to the same cell, the rasterized line has one point
					// and no slope, so the map entry stays 0.
					if (slopes.Length != 0)
					{
						slopeMap[x, y, 0] = (float)slopes[0].LongitudinalSlope;
						slopeMap[x, y, 1] = (float)slopes[0].CrossSlope;
					}
				}
			}

			return slopeMap;
		}

		/// <summary>
		/// Shifts the segment sideways by translate units along its normalized perpendicular and
		/// returns the shifted segment's grid cells.
		/// </summary>
		public static Model.Point[] GetParallelLine(Model.Point startPoint, Model.Point endPoint, double translate)
		{
			Model.Point dir = new Model.Point() { X = endPoint.X - startPoint.X, Y = endPoint.Y - startPoint.Y };
			// The perpendicular is (-dy, dx). Example: (0,0) to (0,2) with translate -2 scales
			// (-2,0) by -2/2 to (2,0), giving the line from (2,0) to (2,2).
			var slopeDir = new Model.Point() { X = -dir.Y, Y = dir.X };
			var dirLength = Math.Sqrt(Math.Pow(slopeDir.X, 2) + Math.Pow(slopeDir.Y, 2));
			slopeDir.X *= translate / dirLength;
			slopeDir.Y *= translate / dirLength;

			Model.Point start = new Model.Point() { X = startPoint.X + slopeDir.X, Y = startPoint.Y + slopeDir.Y };
			Model.Point end = new Model.Point() { X = endPoint.X + slopeDir.X, Y = endPoint.Y + slopeDir.Y };

			return RasterizeLine((int)start.X, (int)start.Y, (int)end.X, (int)end.Y).ToArray();
		}

		public static Model.Slope[] CalcSlopes(Model.Point startPoint, Model.Point endPoint, float[,] terrainHeight)
		{
			var slopes = new List<Model.Slope>();

			var points = RasterizeLine((int)startPoint.X, (int)startPoint.Y, (int)endPoint.X, (int)endPoint.Y).ToArray();
			// The two parallel lines lie two units to each side, so the cross slope is measured
			// across a span of four units.
			var slopePoints = GetParallelLine(startPoint, endPoint, -2);
			var slopePoints2 = GetParallelLine(startPoint, endPoint, +2);

			for (var i = 0; i < points.Length - 1; i++)
			{
				Model.Slope slope = new Model.Slope();

				slope.Position = points[i];

				var start = points[i];
				var end = points[i+1];

				// The longitudinal slope is set only when both consecutive cells lie inside the
				// grid; otherwise the Slope keeps its default values.
				if (start.X >= 0 && start.X < terrainHeight.GetUpperBound(0) + 1 && end.X >= 0 && end.X < terrainHeight.GetUpperBound(0) + 1
					&& start.Y >= 0 && start.Y < terrainHeight.GetUpperBound(1) + 1 && end.Y >= 0 && end.Y < terrainHeight.GetUpperBound(1) + 1)
				{
					float height1 = terrainHeight[(int)start.X, (int)start.Y];
					float height2 = terrainHeight[(int)end.X, (int)end.Y];
					slope.LongitudinalSlope = CalcSlope(new double[] { start.X, start.Y, height1 }, new double[] { end.X, end.Y, height2 });
				}
				// Pairs the i-th cells of the left and right parallel lines; each may have a
				// different cell count, so indices past either length leave the cross slope unset.
				if (i < slopePoints.Length && i < slopePoints2.Length)
				{
					var startSlope = slopePoints[i];
					var endSlope = slopePoints2[i];
					if (startSlope.X >= 0 && startSlope.X < terrainHeight.GetUpperBound(0) + 1 && endSlope.X >= 0 && endSlope.X < terrainHeight.GetUpperBound(0) + 1
						&& startSlope.Y >= 0 && startSlope.Y < terrainHeight.GetUpperBound(1) + 1 && endSlope.Y >= 0 && endSlope.Y < terrainHeight.GetUpperBound(1) + 1)
					{
						float height1 = terrainHeight[(int)startSlope.X, (int)startSlope.Y];
						float height2 = terrainHeight[(int)endSlope.X, (int)endSlope.Y];
						slope.CrossSlope = CalcSlope(new double[] { startSlope.X, startSlope.Y, height1 }, new double[] { endSlope.X, endSlope.Y, height2 });
					}
				}
				slopes.Add(slope);
			}

			return slopes.ToArray();
		}


		/// <summary>
		/// Returns the angle between the segment p1-p2 and the horizontal plane in degrees,
		/// positive when p2 is higher. Arrays that are not three long give 0.
		/// </summary>
		public static float CalcSlope(double[] p1, double[] p2)
		{
			if (p1 == null || p2 == null || p1.Length != 3 || p2.Length != 3)
			{
				return 0.0f;
			}

			var p1p2dir = new double[] { p2[0] - p1[0], p2[1] - p1[1], p2[2] - p1[2] };
			var dirNull = new float[] { 0.0f, 0.0f, 1.0f };

			// Despite its name, this is the dot product with the vertical unit vector, which is
			// just the height difference. asin of it over the length gives the elevation angle.
			double cosA = p1p2dir[0] * dirNull[0] + p1p2dir[1] * dirNull[1] + p1p2dir[2] * dirNull[2];
			double lengthP1P2 = Math.Sqrt(Math.Pow(p1p2dir[0], 2) + Math.Pow(p1p2dir[1], 2) + Math.Pow(p1p2dir[2], 2));
			int lengthDirNull = 1;

			// Example: (0,0,0) to (1,0,1) gives asin(1 / sqrt 2) = 45 degrees.
			return (float)(Math.Asin(cosA / (lengthP1P2 * lengthDirNull)) * 180 / Math.PI);
		}

		/// <summary>
		/// Writes Slope, MinSlope and MaxSlope on the model. Slope has the same size as
		/// TerrainHeight, and border cells keep slope 0.
		/// </summary>
		public static void CalcMaxSlope(ref DigitalTerrainModel dtm)
		{
			var heights = dtm.TerrainHeight;
			var width = heights.GetUpperBound(0) + 1;
			var height = heights.GetUpperBound(1) + 1;
			var slopes = new float[width, height];

			// Min and max only cover interior cells; a grid narrower than three cells in either
			// direction leaves them at float.MaxValue and float.MinValue.
			dtm.MinSlope = float.MaxValue;
			dtm.MaxSlope = float.MinValue;

			for (int i = 1; i < width - 1; i++)
			{
				for (int j = 1; j < height - 1; j++)
				{
					float a = heights[i - 1, j + 1];
					float b = heights[i, j + 1];
					float c = heights[i + 1, j + 1];
					float d = heights[i - 1, j];
					float e = heights[i, j];
					float f = heights[i + 1, j];
					float g = heights[i - 1, j - 1];
					float h = heights[i, j - 1];
					float k = heights[i + 1, j - 1];

					// Sobel 3x3 gradients. Gy subtracts the j+1 row from the j-1 row, and dividing
					// each by 8 gives the height change per cell.
					float Gx = (c - a) + 2 * (f - d) + (k - g);
					float Gy = (k - c) + 2 * (h - b) + (g - a);

					// Example: a plane rising 1 per cell in x gives Gx = 2 + 4 + 2 = 8, so atan(1)
					// = 45 degrees.
					double result = Math.Atan(Math.Sqrt(Math.Pow(Gx / 8, 2) + Math.Pow(Gy / 8, 2)));
					slopes[i, j] = (float)(result * (180.0 / Math.PI));

					dtm.MinSlope = Math.Min(slopes[i, j], dtm.MinSlope);
					dtm.MaxSlope = Math.Max(slopes[i, j], dtm.MaxSlope);
				}
			}

			dtm.Slope = slopes;
		}
	}
}
