using System;
using DALVEREX.Telnora;

namespace Orbit
{
	/// <summary>
	/// Flying object that can be turned and nodded.
	/// X and Z axis define horisontal plane
	/// Z points towards viewer's
	/// </summary>
	public class Camera
	{

		#region fields

		private Vector3d position;
		private Vector3d yaxis;
		private Vector3d negzaxis;

		public Vector3d Position
		{
			get { return new Vector3d(this.position); }
		}
		#endregion


		#region methods

		public void SlideHorisontally(double units)
		{
			Vector3d xaxis = GetLocalXAxis();
			SetPosition(position +  xaxis * units);
		}

		public void SlideAlongHeadAxis(double units)
		{
			Vector3d yaxis = GetLocalYAxis();
			SetPosition(position +  yaxis * units);
		}

		public Vector3d GetLocalXAxis()
		{
			// At the reset pose this is (-Z) × Y = +X, so the local x axis points right.
			Vector3d xx = negzaxis.Cross(yaxis);
			xx.Normalize();
			return xx;
		}

		public Vector3d GetLocalYAxis()
		{
			return this.yaxis; 
		}

		public Vector3d GetLocalZAxis() 
		{
			return -this.negzaxis;
		}

		public void Turn(Angle deltaAngle)
		{
			Vector3d rotationAxis = Vector3d.YAxis;  
			int invert = -1;
			// Since -invert is +1, this rotates by +deltaAngle about the world Y axis through the
			// camera. Only the view axes change, not the position.
			Matrix3d m1  = Matrix3d.Rotate(position.ToPoint(), rotationAxis, -invert * deltaAngle.InRadians);

			this.negzaxis.Transform(m1);
			this.yaxis.Transform(m1);	
		}
		
		public void Nod(Angle deltaAngle)
		{
			// The axis comes from the current view axes, so the nod always follows the latest
			// Turn.
			Matrix3d m2  = Matrix3d.Rotate(position.ToPoint(), GetLocalXAxis(), deltaAngle.InRadians);
			this.negzaxis.Transform(m2);
			this.yaxis.Transform(m2);
		}
		
		public Camera()
		{
			Reset();
		}

		public void Reset()
		{
			// Start pose is at the origin, looking along -Z with +Y up.
			SetPosition(new Vector3d());
			this.negzaxis = -Vector3d.ZAxis;
			this.yaxis = Vector3d.YAxis;
		}

		public override string ToString()
		{
			return String.Format("A 3D Camera at ({0})", position);
		}

		public void Move(Vector3d displacement)
		{
			SetPosition(position + displacement);
		}

		/// <summary>
		/// Keeps the camera within CameraConfig.MaxOrigoDistance of the origin by scaling it back
		/// along the same direction. With a maximum of 100, a position of length 200 is halved.
		/// </summary>
		private void SetPosition(Vector3d pos)
		{
			position = pos;
			
			if(position.Length > CameraConfig.MaxOrigoDistance)
			{
				this.position *= CameraConfig.MaxOrigoDistance / position.Length;
			}
		}
		
		public void OrbitAroundVertical(double distance, Angle angle)
		{
			// not grab the object center
			Vector3d centerToCamera = -this.GetLocalZAxis();
			centerToCamera *= distance;
			Vector3d centerPoint = this.position + centerToCamera;

			// The center's height is dropped because a vertical axis gives the same orbit at any
			// height.
			OrbitAroundVertical(centerPoint.x, centerPoint.z, angle);  
		}

		public void OrbitAroundVertical(double x, double z, Angle angle)
		{
			// count rotation center point
			Point3d rotationCenter = new Point3d(x, 0.0, z);

			Vector3d rotationAxis = new Vector3d(0.0, 1.0, 0.0);

			// the y component of the camera's upsiting direction determines  the rotation axis
			if( yaxis.y < 0.0) rotationAxis.y = -1.0;

		   // count rotation matrix 
		   // position has to be saved since transforming it will change it in the GetLocalXAxis()
		   Point3d pos = position.ToPoint();  
		   Matrix3d matrix  = Matrix3d.Rotate(rotationCenter, rotationAxis, angle.InRadians);

		   pos.Transform(matrix);

		   // the y component of the camera's upsiting direction determines  the rotation direction
		   SetPosition(pos.ToVector());
		   if( yaxis.y < 0.0) Turn(-angle); else Turn(angle);
		}

		public void OrbitAroundHorisontal(double distance, Angle angle)
		{
			// count rotation center point
			// not grab the object center
			Point3d  rotationCenter = (position - GetLocalZAxis() * distance).ToPoint();
		    Vector3d rotationAxis = GetLocalXAxis();
			Matrix3d matrix  = Matrix3d.Rotate(rotationCenter, rotationAxis, angle.InRadians);

			// position has to be transfomed to Point3d and back to Vector3d
			Point3d pos = position.ToPoint();  
			pos.Transform(matrix);
			// The clamp can pull the camera off the orbit circle when the orbit carries it beyond
			// the maximum distance.
			SetPosition(pos.ToVector());

			// tilt camera double
			Nod(angle);
			
		}

		public void OrbitAroundHorisontal(Point3d pointOnHorisontal, Angle angle)
		{
			// count rotation center point
			Point3d  rotationCenter = pointOnHorisontal;
			Vector3d rotationAxis = GetLocalXAxis();
			Matrix3d matrix  = Matrix3d.Rotate(rotationCenter, rotationAxis, angle.InRadians);

			// position has to be transformed to Point3d and back to Vector3d
			Point3d  pos = position.ToPoint();  
			pos.Transform(matrix);
			SetPosition(pos.ToVector());

			// tilt camera dounble
			Nod(angle);
		}


		#endregion
	}

}
