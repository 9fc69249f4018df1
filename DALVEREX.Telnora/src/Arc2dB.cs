/*
 * Extends an arc with an integer tag that both constructors copy along.
 */
namespace DALVEREX.Telnora {
	public class Arc2dB : Arc2d {
		public int set;

		public Arc2dB( Arc2dB a ) : base( a ) {
			this.set = a.set;
		}

		public Arc2dB( Arc2d a, int set ) : base( a ) {
			this.set = set;
		}
	}
}
