using System;
namespace DALVEREX.Telnora
{
	/// <summary>
	/// Represents a magnitude of angle.
	/// </summary>
	public class Angle
	{
		/// <summary>
		/// Stored in radians and never normalised, so Degrees(720) keeps 4π rather than wrapping to
		/// zero.
		/// </summary>
		private double radians;

		private Angle(double radians)
		{
			this.radians = radians;
		}

		public override System.String ToString()
		{
			// Formats to one decimal place in the current culture, so π/2 shows as "90.0deg", or
			// with a comma separator.
			return (InDegrees.ToString("0.0")+"deg");
		}

		/// <summary>
		/// Creates a angle-magnitude object from an angle in degrees.
		/// </summary>
		/// <param name="degrees">The angle in degrees.</param>
		/// <returns>An angle-magnitude object representing the specified angle.</returns>
		public static Angle Degrees(double degrees)
		{
			// For example, 180 degrees becomes 180/360 * 2π = π radians.
			return new Angle(degrees/360.0 * 2.0 * Math.PI);
		}

		/// <summary>
		/// Creates a angle-magnitude object from an angle in radians.
		/// </summary>
		/// <param name="radians">The angle in radians.</param>
		/// <returns>An angle-magnitude object representing the specified angle.</returns>
		public static Angle Radians(double radians)
		{
			return new Angle(radians);
		}

		/// <summary>
		/// Adds two angles.
		/// </summary>
		/// <param name="a">Angle a.</param>
		/// <param name="b">Angle b.</param>
		/// <returns>The sum of the angles.</returns>
		public static Angle operator +(Angle a, Angle b)
		{
			return (Radians(a.InRadians+b.InRadians));
		}

		/// <summary>
		/// Subtracts two angles.
		/// </summary>
		/// <param name="a">Angle a.</param>
		/// <param name="b">Angle b.</param>
		/// <returns>Angle a minus Angle b</returns>
		public static Angle operator -(Angle a, Angle b)
		{
			// Subtraction, negation, scaling and Abs convert to degrees and back, so results can
			// differ in the last bits from pure radian arithmetic.
			return (Degrees(a.InDegrees-b.InDegrees));
		}

		/// <summary>
		/// Negates this angle.
		/// </summary>
		/// <param name="a">The angle being negated.</param>
		/// <returns>The angle a implicitly multiplied by -1.</returns>
		public static Angle operator -(Angle a)
		{
			return Degrees(-a.InDegrees);
		}

		/// <summary>
		/// Multiples this angle by a scalar.
		/// </summary>
		/// <param name="angle">The angle being multiplied.</param>
		/// <param name="factor">The scalar.</param>
		/// <returns>The angle multiplied by the scalar.</returns>
		public static Angle operator *(Angle angle, double factor)
		{
			return Degrees(angle.InDegrees*factor);
		}

		/// <summary>
		/// Multiples by this angle by a scalar.
		/// </summary>
		/// <param name="factor">The scalar.</param>
		/// <param name="angle">The angle being multiplied.</param>
		/// <returns>The angle multiplied by the scalar.</returns>
		public static Angle operator *(double factor, Angle angle)
		{
			return (angle*factor);
		}


		/// <summary>
		/// Divides an angle by a scalar.
		/// </summary>
		/// <param name="angle">The angle being divided.</param>
		/// <param name="factor">The scalar.</param>
		/// <returns>The angle divided by the scalar.</returns>
		public static Angle operator /(Angle angle, double factor)
		{
			// A zero factor makes 1.0/factor infinite, giving an infinite angle, or NaN when the
			// angle itself is zero.
			return (angle*(1.0/factor));
		}

		/// <summary>
		/// Gets the value of this angle-magnitude object in radians.
		/// </summary>
		public double InRadians
		{
			get
			{
				return radians;
			}
		}

		/// <summary>
		/// Gets the value of this angle-magnitude object in degrees.
		/// </summary>
		public double InDegrees
		{
			get
			{
				return ((radians/(2.0*Math.PI))*360.0);
			}
		}

		/// <summary>
		/// Determines whether this object is equal to the specified
		/// object's value.
		/// </summary>
		/// <param name="obj">The angle to compare with tis angle.</param>
		/// <returns>true is the angles are equal.</returns>
		public override bool Equals(object obj)
		{
			Angle a = (obj as Angle);
			// Null, or an object that is not an Angle, is never equal.
			if (a == null)
				return false;
			// Two angles count as equal when they differ by less than 0.001 degrees, so 10.0 and
			// 10.0005 degrees compare equal.
			return (Math.Abs(a.InDegrees-InDegrees)<.001);
		}

		/// <summary>
		/// Gets the hash code for this angle.
		/// </summary>
		/// <returns>The hash code for this angle.</returns>
		public override int GetHashCode()
		{
			// Equals uses a tolerance, so angles that compare equal may differ in value; only a
			// constant hash stays consistent with it.
			return 0;
		}

		/// <summary>
		/// Gets the absolute value of this angle.
		/// </summary>
		public Angle Abs
		{
			get
			{
				return (Degrees(System.Math.Abs(InDegrees)));
			}
		}
	}
}
