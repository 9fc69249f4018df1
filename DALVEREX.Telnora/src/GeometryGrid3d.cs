/*
 * Indexes 3D items in a uniform grid of cells spanning a fixed box, so that spatial queries only
 * look at nearby items. Add stores each item in every cell its extents cover, paired with those
 * extents, and also appends it to a flat list. Collect gathers items whose stored extents overlap
 * a query box, and Traverse walks the cells along a ray, handing each item to a callback. Call a
 * sized constructor or Reset before adding anything, because the default constructor leaves the
 * cell array unallocated. Reset discards all stored items.
 */
using System;
using System.Collections.Generic;

namespace DALVEREX.Telnora {
	public class GeometryGrid3d<T> where T : IExtents3d {
		private List<T> all = new List<T>();
		private List<Pair<Extents3d, T>>[,,] grid = null;
		private Extents3d box;
		private Extents3d ext = new Extents3d();
		public Extents3d Extents { get { return new Extents3d( ext ); } }
		public int xcnt, ycnt, zcnt;

		public GeometryGrid3d() { }

		/// <summary>
		/// Builds new cell lists and new extents copies, but the items themselves are added as they
		/// are, not cloned.
		/// </summary>
		public GeometryGrid3d( GeometryGrid3d<T> g ) {
			this.all.AddRange( g.all );
			this.ext = new Extents3d( g.ext );
			this.box = new Extents3d( g.box );
			this.xcnt = g.xcnt;
			this.ycnt = g.ycnt;
			this.zcnt = g.zcnt;
			this.grid = new List<Pair<Extents3d, T>>[xcnt, ycnt, zcnt];
			for( int x = 0; x < xcnt; x++ )
				for( int y = 0; y < ycnt; y++ )
					for( int z = 0; z < zcnt; z++ )
						if( g.grid[x, y, z] != null ) {
							this.grid[x, y, z] = new List<Pair<Extents3d, T>>();
							foreach( Pair<Extents3d, T> a in g.grid[x, y, z] )
								this.grid[x, y, z].Add( new Pair<Extents3d, T>( new Extents3d( a.First ), a.Second ) );
						}
		}

		/// <summary>
		/// The cell size is the longest box side divided by cnt, and each axis gets as many whole
		/// cells as fit, with at least one. For a 10×5×1 box and cnt 4, the size is 2.5, which
		/// gives 4, 2 and 0, raised to 1. Cells need not be cubic: BoxDZ becomes 1 here.
		/// </summary>
		public GeometryGrid3d( Extents3d box, int cnt ) {
			double CellSize = Math.Max( box.DX, Math.Max( box.DY, box.DZ ) ) / cnt;
			this.xcnt = ( int )( box.DX / CellSize );
			this.ycnt = ( int )( box.DY / CellSize );
			this.zcnt = ( int )( box.DZ / CellSize );
			if( xcnt <= 0 ) xcnt = 1;
			if( ycnt <= 0 ) ycnt = 1;
			if( zcnt <= 0 ) zcnt = 1;
			Reset( box, xcnt, ycnt, zcnt );
			this.grid = new List<Pair<Extents3d, T>>[this.xcnt, this.ycnt, this.zcnt];
		}

		public GeometryGrid3d( Extents3d box, int xcnt, int ycnt, int zcnt ) {
			Reset( box, xcnt, ycnt, zcnt );
			this.grid = new List<Pair<Extents3d, T>>[this.xcnt, this.ycnt, this.zcnt];
		}

		public int Count { get { return this.all.Count; } }

		/// <summary>
		/// Same sizing rule as the constructor taking cnt, applied to an existing grid; previously
		/// added items are dropped.
		/// </summary>
		public void Reset( Extents3d box, int cnt ) {
			this.box = box;
			double CellSize = Math.Max( box.DX, Math.Max( box.DY, box.DZ ) ) / cnt;
			this.xcnt = ( int )( box.DX / CellSize );
			this.ycnt = ( int )( box.DY / CellSize );
			this.zcnt = ( int )( box.DZ / CellSize );
			if( xcnt <= 0 ) xcnt = 1;
			if( ycnt <= 0 ) ycnt = 1;
			if( zcnt <= 0 ) zcnt = 1;
			Reset( box, xcnt, ycnt, zcnt );
			this.grid = new List<Pair<Extents3d, T>>[this.xcnt, this.ycnt, this.zcnt];
		}

		public void Reset( Extents3d box, int xcnt, int ycnt, int zcnt ) {
			this.box = box;
			this.xcnt = xcnt;
			this.ycnt = ycnt;
			this.zcnt = zcnt;
			this.all = new List<T>();
			this.grid = new List<Pair<Extents3d, T>>[xcnt, ycnt, zcnt];
		}

		public void Add( List<T> lst ) {
			foreach( T t in lst ) Add( t );
		}

		/// <summary>
		/// Each axis maps to a cell index by scaling the offset from the box minimum to the cell
		/// count and truncating. With min 0, DX 10 and xcnt 4, an item spanning x 3..7 gives 1.2
		/// and 2.8, so cells 1 to 2.
		/// </summary>
		public void Add( T pl ) {
			this.all.Add( pl );

			int x0 = ( int )( ( pl.Extents.MinPoint.X - box.MinPoint.X ) / box.DX * this.xcnt );
			int x1 = ( int )( ( pl.Extents.MaxPoint.X - box.MinPoint.X ) / box.DX * this.xcnt );
			int y0 = ( int )( ( pl.Extents.MinPoint.Y - box.MinPoint.Y ) / box.DY * this.ycnt );
			int y1 = ( int )( ( pl.Extents.MaxPoint.Y - box.MinPoint.Y ) / box.DY * this.ycnt );
			int z0 = ( int )( ( pl.Extents.MinPoint.Z - box.MinPoint.Z ) / box.DZ * this.zcnt );
			int z1 = ( int )( ( pl.Extents.MaxPoint.Z - box.MinPoint.Z ) / box.DZ * this.zcnt );
			Extents3d ext = pl.Extents;
			// Grows the overall extents reported by Extents, which returns a copy of it.
			this.ext.Append( ext );

			// Clamping puts items lying partly or wholly outside the box into the border cells
			// instead of indexing past the array.
			x0 = Calc.Clamp( x0, 0, this.xcnt - 1 );
			x1 = Calc.Clamp( x1, 0, this.xcnt - 1 );
			y0 = Calc.Clamp( y0, 0, this.ycnt - 1 );
			y1 = Calc.Clamp( y1, 0, this.ycnt - 1 );
			z0 = Calc.Clamp( z0, 0, this.zcnt - 1 );
			z1 = Calc.Clamp( z1, 0, this.zcnt - 1 );

			// Triangles are only filed in the cells they actually intersect, whereas any other
			// item fills its whole bounding range of cells.
			if( pl is Triangle3d ) {
				Triangle3d t = pl as Triangle3d;
				for( int x = x0; x <= x1; x++ )
					for( int y = y0; y <= y1; y++ )
						for( int z = z0; z <= z1; z++ )
							if( t.Intersects( GetBox( x, y, z ) ) ) {
								if( this.grid[x, y, z] == null )
									this.grid[x, y, z] = new List<Pair<Extents3d, T>>();
								this.grid[x, y, z].Add( new Pair<Extents3d, T>( ext, pl ) );
							}
			} else {
				for( int x = x0; x <= x1; x++ )
					for( int y = y0; y <= y1; y++ )
						for( int z = z0; z <= z1; z++ ) {
							if( this.grid[x, y, z] == null )
								this.grid[x, y, z] = new List<Pair<Extents3d, T>>();
							this.grid[x, y, z].Add( new Pair<Extents3d, T>( ext, pl ) );
						}
			}
		}

		/// <summary>
		/// Queries an axis-aligned cube of half-width dist centred on the point.
		/// </summary>
		public List<T> Collect( double x, double y, double z, double dist ) {
			Extents3d box = new Extents3d( x - dist, y - dist, z - dist, x + dist, y + dist, z + dist );
			return Collect( box );
		}

		public double BoxDX { get { return box.DX / xcnt; } }
		public double BoxDY { get { return box.DY / ycnt; } }
		public double BoxDZ { get { return box.DZ / zcnt; } }

		public Extents3d GetBox( int x, int y, int z ) {
			return new Extents3d(
				box.MinPoint.X + ( x ) * BoxDX,
				box.MinPoint.Y + ( y ) * BoxDY,
				box.MinPoint.Z + ( z ) * BoxDZ,
				box.MinPoint.X + ( x ) * BoxDX + BoxDX,
				box.MinPoint.Y + ( y ) * BoxDY + BoxDY,
				box.MinPoint.Z + ( z ) * BoxDZ + BoxDZ );
		}

		public bool IsEmpty( int x, int y, int z ) {
			return grid[x, y, z] == null || !( grid[x, y, z].Count > 0 );
		}

		/// <summary>
		/// Returns the cell's internal list itself, or null for a cell that never received an item,
		/// so changes to it alter the grid.
		/// </summary>
		public List<Pair<Extents3d, T>> GetTriangles( int x, int y, int z ) {
			return grid[x, y, z];
		}

		/// <summary>
		/// The ray starts at start, and dir sets its direction and the scale of the step parameter
		/// t. The walk stops only when it leaves the grid or the callback returns true, which also
		/// makes the method return true.
		/// </summary>
		public bool Traverse( Point3d start, Vector3d dir, Func<T, int, int, int, bool> callback ) {
			Point3d end = start + dir;
			double x0 = ( start.x - box.MinPoint.X ) / BoxDX;
			double y0 = ( start.y - box.MinPoint.Y ) / BoxDY;
			double z0 = ( start.z - box.MinPoint.Z ) / BoxDZ;
			double x1 = ( end.x - box.MinPoint.X ) / BoxDX;
			double y1 = ( end.y - box.MinPoint.Y ) / BoxDY;
			double z1 = ( end.z - box.MinPoint.Z ) / BoxDZ;

			// At which value of t does the ray step onto the next cell?
			double dx = Math.Abs( x1 - x0 );
			double dy = Math.Abs( y1 - y0 );
			double dz = Math.Abs( z1 - z0 );
			int x = ( int )Math.Floor( x0 );
			int y = ( int )Math.Floor( y0 );
			int z = ( int )Math.Floor( z0 );
			// vx is how much t grows per cell crossed along x. On an axis with no movement it is
			// infinite, so that axis is never stepped.
			double vx = 1.0 / dx;
			double vy = 1.0 / dy;
			double vz = 1.0 / dz;
			double tx, ty, tz;
			int ux, uy, uz;
			if( dx == 0 ) {
				ux = 0; tx = vx;
			} else if( x1 > x0 ) {
				// tx is the t of the first x boundary. For x0 2.3 and x1 4.3, dx is 2, vx is 0.5,
				// and tx = (3 − 2.3) × 0.5 = 0.35.
				ux = 1; tx = ( Math.Floor( x0 ) + 1 - x0 ) * vx;
			} else {
				ux = -1; tx = ( x0 - Math.Floor( x0 ) ) * vx;
			}
			if( dy == 0 ) {
				uy = 0; ty = vy;
			} else if( y1 > y0 ) {
				uy = 1; ty = ( Math.Floor( y0 ) + 1 - y0 ) * vy;
			} else {
				uy = -1; ty = ( y0 - Math.Floor( y0 ) ) * vy;
			}
			if( dz == 0 ) {
				uz = 0; tz = vz;
			} else if( z1 > z0 ) {
				uz = 1; tz = ( Math.Floor( z0 ) + 1 - z0 ) * vz;
			} else {
				uz = -1; tz = ( z0 - Math.Floor( z0 ) ) * vz;
			}

			// Items spanning several cells are remembered here so the callback sees each at most
			// once.
			Set<T> done = new Set<T>();
			while( true ) {
				if( x < 0 || x >= this.xcnt || y < 0 || y >= this.ycnt || z < 0 || z >= this.zcnt )
					break;
				List<Pair<Extents3d, T>> set = this.grid[x, y, z];
				if( set != null )
					foreach( Pair<Extents3d, T> pair in set ) {
						if( !done.Contains( pair.Second ) ) {
							if( callback( pair.Second, x, y, z ) ) return true;
							done.Add( pair.Second );
						}
					}
				// Steps along whichever axis reaches its next boundary at the smallest t. On ties,
				// x is preferred first, then y.
				if( ( tx <= ty ) && ( tx <= tz ) ) {
					x += ux;
					tx += vx;
				} else if( ( ty <= tx ) && ( ty <= tz ) ) {
					y += uy;
					ty += vy;
				} else {
					z += uz;
					tz += vz;
				}
			}
			return false;
		}

		public List<T> Collect( Extents3d bb ) {
			// Returns an empty list for a default-constructed grid, whose counts are zero.
			if( xcnt <= 0 || ycnt <= 0 || zcnt <= 0 ) return new List<T>();
			int x0 = ( int )( ( bb.MinPoint.X - box.MinPoint.X ) / box.DX * this.xcnt );
			int x1 = ( int )( ( bb.MaxPoint.X - box.MinPoint.X ) / box.DX * this.xcnt );
			int y0 = ( int )( ( bb.MinPoint.Y - box.MinPoint.Y ) / box.DY * this.ycnt );
			int y1 = ( int )( ( bb.MaxPoint.Y - box.MinPoint.Y ) / box.DY * this.ycnt );
			int z0 = ( int )( ( bb.MinPoint.Z - box.MinPoint.Z ) / box.DZ * this.zcnt );
			int z1 = ( int )( ( bb.MaxPoint.Z - box.MinPoint.Z ) / box.DZ * this.zcnt );
			x0 = Calc.Clamp( x0, 0, this.xcnt - 1 );
			x1 = Calc.Clamp( x1, 0, this.xcnt - 1 );
			y0 = Calc.Clamp( y0, 0, this.ycnt - 1 );
			y1 = Calc.Clamp( y1, 0, this.ycnt - 1 );
			z0 = Calc.Clamp( z0, 0, this.zcnt - 1 );
			z1 = Calc.Clamp( z1, 0, this.zcnt - 1 );

			Set<T> hits = new Set<T>();
			for( int x = x0; x <= x1; x++ )
				for( int y = y0; y <= y1; y++ )
					for( int z = z0; z <= z1; z++ ) {
						List<Pair<Extents3d, T>> lst = grid[x, y, z];
						if( lst != null )
							foreach( Pair<Extents3d, T> t in lst )
								if( bb.Overlaps( t.First ) )
									hits.Add( t.Second );
					}
			// The result order follows the Set's enumeration, not insertion order.
			List<T> ret = new List<T>();
			foreach( T t in hits ) ret.Add( t );
			return ret;
		}

		/// <summary>
		/// Lists the indices of every cell in the clamped range, including empty ones.
		/// </summary>
		public List<Tripple<int, int, int>> CollectCells( Extents3d bb ) {
			List<Tripple<int, int, int>> ret = new List<Tripple<int, int, int>>();
			if( xcnt <= 0 || ycnt <= 0 || zcnt <= 0 ) return ret;
			int x0 = ( int )( ( bb.MinPoint.X - box.MinPoint.X ) / box.DX * this.xcnt );
			int x1 = ( int )( ( bb.MaxPoint.X - box.MinPoint.X ) / box.DX * this.xcnt );
			int y0 = ( int )( ( bb.MinPoint.Y - box.MinPoint.Y ) / box.DY * this.ycnt );
			int y1 = ( int )( ( bb.MaxPoint.Y - box.MinPoint.Y ) / box.DY * this.ycnt );
			int z0 = ( int )( ( bb.MinPoint.Z - box.MinPoint.Z ) / box.DZ * this.zcnt );
			int z1 = ( int )( ( bb.MaxPoint.Z - box.MinPoint.Z ) / box.DZ * this.zcnt );
			x0 = Calc.Clamp( x0, 0, this.xcnt - 1 );
			x1 = Calc.Clamp( x1, 0, this.xcnt - 1 );
			y0 = Calc.Clamp( y0, 0, this.ycnt - 1 );
			y1 = Calc.Clamp( y1, 0, this.ycnt - 1 );
			z0 = Calc.Clamp( z0, 0, this.zcnt - 1 );
			z1 = Calc.Clamp( z1, 0, this.zcnt - 1 );

			for( int x = x0; x <= x1; x++ )
				for( int y = y0; y <= y1; y++ )
					for( int z = z0; z <= z1; z++ )
						ret.Add( new Tripple<int, int, int>( x, y, z ) );
			return ret;
		}

		/// <summary>
		/// Returns the internal list of all added items, not a copy.
		/// </summary>
		public List<T> ToList() {
			return all;
		}
	}
}
