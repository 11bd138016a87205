/*
 * Holds an orientation as pitch, yaw and roll angles in radians, and converts it to and from
 * direction vectors, matrices and quaternions. ToMatrix puts Right, Up and Dir in its first three
 * columns. FromMatrix reads that same column order back, taking pitch and yaw from the forward
 * column and roll from the up and right columns. Quaternions pass through a unit-scale TRS matrix
 * in both directions. The arithmetic operators wrap every component into (-π, π], so sums,
 * differences and Lerp go the shorter way round.
 */
using UnityEngine;

[System.Serializable]
public class Rotation { 

	/// <summary>
	/// Angles are radians, as the Mathf.Sin, Mathf.Cos and Mathf.Atan2 calls throughout expect and
	/// return.
	/// </summary>
	public float Pitch; 
	public float Yaw; 
	public float Roll;

	public Rotation () { 
		Pitch = 0f;
		Yaw = 0f;
		Roll = 0f;
	}

	public Rotation (float InPitch, float InYaw, float InRoll) { 
		Pitch = InPitch;
		Yaw = InYaw;
		Roll = InRoll;
	}

	public Rotation (Rotation InRotation) { 
		Pitch = InRotation.Pitch;
		Yaw = InRotation.Yaw;
		Roll = InRotation.Roll;
	}
	
	/// <summary>
	/// A single instance with all three angles at zero, shared by every use of Rotation.zero.
	/// </summary>
	public static Rotation zero = new Rotation();
	
	/// <summary>
	/// Pitch is the elevation of Dir above the XZ plane, and yaw is its heading measured from +Z
	/// towards +X. Roll cannot be recovered from one vector and is left at zero. For example, (1,
	/// 0, 0) gives pitch 0 and yaw π/2, and Dir() turns that back into (1, 0, 0). Dir need not be
	/// unit length, because both Atan2 calls only use ratios.
	/// </summary>
	public static Rotation FromDir(Vector3 Dir) { 
		return new Rotation(
			Mathf.Atan2(Dir.y, Mathf.Sqrt((Dir.x*Dir.x)+(Dir.z*Dir.z))),
			Mathf.Atan2(Dir.x, Dir.z),
			0.0f);
	}
	
	public static Rotation FromDirPitch(Vector3 Dir) { 
		return new Rotation(
			Mathf.Atan2(Dir.y, Mathf.Sqrt((Dir.x*Dir.x)+(Dir.z*Dir.z))),
			0.0f,
			0.0f);
	}
	
	public static Rotation FromDirYaw(Vector3 Dir) { 
		return new Rotation(
			0.0f,
			Mathf.Atan2(Dir.x, Dir.z),
			0.0f);
	}
	
	/// <summary>
	/// Whatever the local names say, columns 2, 0 and 1 are the forward, right and up axes, in the
	/// order ToMatrix writes them. Pitch and yaw come from the forward column as in FromDir.
	/// Right() of that roll-free rotation gives the unrolled right axis R0. ToMatrix builds right =
	/// cos(roll)·R0 + … and up = … + sin(roll)·R0, so dotting the right and up columns with R0
	/// yields cos and sin of roll for Atan2.
	/// </summary>
	public static Rotation FromMatrix(Matrix4x4 Mat) { 
		Vector3 XAxis = Mat.GetColumn(2);
		Vector3 YAxis = Mat.GetColumn(0);
		Vector3 ZAxis = Mat.GetColumn(1);

		Rotation YawOnly = new Rotation(); 
		YawOnly.Pitch = Mathf.Atan2(XAxis.y, Mathf.Sqrt((XAxis.x*XAxis.x)+(XAxis.z*XAxis.z)));
		YawOnly.Yaw = Mathf.Atan2(XAxis.x, XAxis.z);
		YawOnly.Roll = 0.0f;

		Vector3 RollAxis = YawOnly.Right();

		YawOnly.Roll = Mathf.Atan2(Vector3.Dot(ZAxis,RollAxis),Vector3.Dot(YAxis,RollAxis));

		return YawOnly;
	}
	
	/// <summary>
	/// Only the forward column is read, so the result carries pitch alone; FromMatrixYaw likewise
	/// keeps only the heading.
	/// </summary>
	public static Rotation FromMatrixPitch(Matrix4x4 Mat) {
		Vector3 XAxis = Mat.GetColumn(2);
		return new Rotation(
			Mathf.Atan2(XAxis.y, Mathf.Sqrt((XAxis.x*XAxis.x)+(XAxis.z*XAxis.z))),
			0.0f,
			0.0f);
	}
	
	public static Rotation FromMatrixYaw(Matrix4x4 Mat) {
		Vector3 XAxis = Mat.GetColumn(2);
		return new Rotation(
			0.0f,
			Mathf.Atan2(XAxis.x, XAxis.z),
			0.0f);
	}
	
	/// <summary>
	/// Unity's rotation matrix holds the rotated right, up and forward axes in columns 0 to 2,
	/// which is the layout FromMatrix reads, and the unit scale keeps those columns at length one.
	/// </summary>
	public static Rotation FromQuaternion(Quaternion Quat) {
		Matrix4x4 Mat = Matrix4x4.TRS( Vector3.zero, Quat, new Vector3(1.0f,1.0f,1.0f));
		return FromMatrix(Mat);
	}
	
	public static Rotation FromQuaternionPitch(Quaternion Quat) {
		Matrix4x4 Mat = Matrix4x4.TRS( Vector3.zero, Quat, new Vector3(1.0f,1.0f,1.0f));
		return FromMatrixPitch(Mat);
	}
	
	public static Rotation FromQuaternionYaw(Quaternion Quat) {
		Matrix4x4 Mat = Matrix4x4.TRS( Vector3.zero, Quat, new Vector3(1.0f,1.0f,1.0f));
		return FromMatrixYaw(Mat);
	}
	
	/// <summary>
	/// Normalise changes this object in place, while GetNormalised leaves it untouched and returns
	/// a new Rotation.
	/// </summary>
	public void Normalise() { 
		Pitch = NormaliseAngle(Pitch);
		Yaw = NormaliseAngle(Yaw);
		Roll = NormaliseAngle(Roll);
	}
	
	public void Denormalise() { 
		Pitch = DenormaliseAngle(Pitch);
		Yaw = DenormaliseAngle(Yaw);
		Roll = DenormaliseAngle(Roll);
	}
	
	public Rotation GetNormalised() { 
		return new Rotation(NormaliseAngle(Pitch), NormaliseAngle(Yaw), NormaliseAngle(Roll));
	}
	
	public Rotation GetDenormalised() { 
		return new Rotation(DenormaliseAngle(Pitch), DenormaliseAngle(Yaw), DenormaliseAngle(Roll));
	}

	/// <summary>
	/// The difference RotB-RotA is wrapped before scaling, so interpolation takes the shorter arc.
	/// Yaw 3.0 to -3.0 gives a difference of about 0.283 rather than -6.0, so Ratio 0.5 lands near
	/// 3.14 instead of 0.
	/// </summary>
	public static Rotation Lerp(Rotation RotA, Rotation RotB, float Ratio) { 
		return RotA + (RotB-RotA)*Ratio;
	}

	public Rotation LerpTo(Rotation Rot, float Ratio) { 
		return Lerp(this, Rot, Ratio);
	}

	public Rotation YawRotation() { 
		return new Rotation(0.0f, Yaw, 0.0f);
	}
	
	/// <summary>
	/// Wraps any angle into (-π, π]. The first step maps it into [0, 2π], and the second shifts
	/// values above π down by 2π. For example, 4.0 becomes 4.0 - 2π ≈ -2.28, and -4.0 becomes 2π -
	/// 4.0 ≈ 2.28.
	/// </summary>
	public static float NormaliseAngle(float Angle) { 
		float PositiveAngle = (Angle > 0.0f) ? (Angle % (Mathf.PI *2.0f)) : (Mathf.PI*2.0f - (-Angle) % (Mathf.PI*2.0f));
		return (PositiveAngle > Mathf.PI) ? (PositiveAngle - Mathf.PI*2.0f) : PositiveAngle;
	}
	
	/// <summary>
	/// Only the first step of NormaliseAngle, so the result lies in [0, 2π]; for example, -1.0
	/// becomes about 5.28.
	/// </summary>
	public static float DenormaliseAngle(float Angle) { 
		return (Angle > 0.0f) ? (Angle % (Mathf.PI *2.0f)) : (Mathf.PI*2.0f - (-Angle) % (Mathf.PI*2.0f));
	}
	
	/// <summary>
	/// Unit forward vector where yaw turns about Y from +Z towards +X and pitch raises it towards
	/// +Y. Roll has no effect on it, and it equals column 2 of ToMatrix.
	/// </summary>
	public Vector3 Dir() { 
		float SinPitch = Mathf.Sin(Pitch); 
		float SinYaw = Mathf.Sin(Yaw); 
		float CosPitch = Mathf.Cos(Pitch); 
		float CosYaw = Mathf.Cos(Yaw);

		return new Vector3(CosPitch * SinYaw, SinPitch, CosPitch * CosYaw);
	}
	
	/// <summary>
	/// Right() and Up() match columns 0 and 1 of ToMatrix; with all angles zero they give (1, 0, 0)
	/// and (0, 1, 0).
	/// </summary>
	public Vector3 Right() { 
		float SinPitch = Mathf.Sin(Pitch); 
		float SinYaw = Mathf.Sin(Yaw); 
		float SinRoll = Mathf.Sin(Roll); 
		float CosPitch = Mathf.Cos(Pitch); 
		float CosYaw = Mathf.Cos(Yaw); 
		float CosRoll = Mathf.Cos(Roll);

		return new Vector3(SinRoll*SinPitch*SinYaw + CosRoll*CosYaw, -SinRoll*CosPitch, SinRoll*SinPitch*CosYaw - CosRoll*SinYaw);
	}
	
	public Vector3 Up() { 
		float SinPitch = Mathf.Sin(Pitch); 
		float SinYaw = Mathf.Sin(Yaw); 
		float SinRoll = Mathf.Sin(Roll); 
		float CosPitch = Mathf.Cos(Pitch); 
		float CosYaw = Mathf.Cos(Yaw); 
		float CosRoll = Mathf.Cos(Roll);

		return new Vector3(CosYaw*SinRoll - CosRoll*SinPitch*SinYaw, CosRoll*CosPitch, -(CosRoll*SinPitch*CosYaw + SinRoll*SinYaw));
	}
	
	public Matrix4x4 ToMatrix() {
		float SinRoll = Mathf.Sin(Roll); 
		float SinPitch = Mathf.Sin(Pitch); 
		float SinYaw = Mathf.Sin(Yaw); 
		float CosRoll = Mathf.Cos(Roll); 
		float CosPitch = Mathf.Cos(Pitch); 
		float CosYaw = Mathf.Cos(Yaw);
		
		return new Matrix4x4() {
			[0,0] = SinRoll*SinPitch*SinYaw + CosRoll*CosYaw,
			[0,1] = CosYaw*SinRoll - CosRoll*SinPitch*SinYaw,
			[0,2] = CosPitch*SinYaw,
			[0,3] = 0.0f,
			[1,0] = -SinRoll * CosPitch,
			[1,1] = CosRoll * CosPitch,
			[1,2] = SinPitch,
			[1,3] = 0.0f,
			[2,0] = SinRoll*SinPitch*CosYaw - CosRoll*SinYaw,
			[2,1] = -(CosRoll*SinPitch*CosYaw + SinRoll*SinYaw),
			[2,2] = CosPitch*CosYaw,
			[2,3] = 0.0f,
			[3,0] = 0.0f,
			[3,1] = 0.0f,
			[3,2] = 0.0f,
			[3,3] = 1.0f
		};
	}

	/// <summary>
	/// LookRotation receives both the forward and the up column, so the quaternion keeps roll as
	/// well as pitch and yaw.
	/// </summary>
	public Quaternion ToQuaternion() {
		Matrix4x4 Mat = ToMatrix();
		return Quaternion.LookRotation(Mat.GetColumn(2),Mat.GetColumn(1));
	}
	
	/// <summary>
	/// Each component is wrapped with NormaliseAngle, as in every operator, so 3.0 + 1.0 gives 4.0
	/// - 2π ≈ -2.28.
	/// </summary>
	public static Rotation operator + (Rotation RotA, Rotation RotB) { 
		return new Rotation(NormaliseAngle(RotA.Pitch + RotB.Pitch), NormaliseAngle(RotA.Yaw + RotB.Yaw), NormaliseAngle(RotA.Roll + RotB.Roll));
	}
	
	public static Rotation operator - (Rotation RotA, Rotation RotB) { 
		return new Rotation(NormaliseAngle(RotA.Pitch - RotB.Pitch), NormaliseAngle(RotA.Yaw - RotB.Yaw), NormaliseAngle(RotA.Roll - RotB.Roll));
	}
	
	/// <summary>
	/// Scaling wraps too: yaw π/2 times 3 gives -π/2. Both operand orders give the same result.
	/// </summary>
	public static Rotation operator * (Rotation Rot, float Scale) { 
		return new Rotation(NormaliseAngle(Rot.Pitch * Scale), NormaliseAngle(Rot.Yaw * Scale), NormaliseAngle(Rot.Roll * Scale));
	}
	
	public static Rotation operator * (float Scale, Rotation Rot) { 
		return new Rotation(NormaliseAngle(Rot.Pitch * Scale), NormaliseAngle(Rot.Yaw * Scale), NormaliseAngle(Rot.Roll * Scale));
	}
}
