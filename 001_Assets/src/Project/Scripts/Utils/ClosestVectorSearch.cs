/*
 * Finds, over a series of CheckVector calls, the id of the vector with the smallest angle to a
 * reference direction. Call Init or the constructor first, then CheckVector for each candidate,
 * then GetClosestID.
 */
using UnityEngine;


namespace Our
{
	public struct ClosestVectorSearch
    {
		private const string TAG = "VectorSearch: ";


		private Vector3 _ReferenceVector;
		private int _LastID;
		private float _LastAngle;


		//******************************************
		public ClosestVectorSearch(Vector3 referenceVector) : this()
        {
			Init(referenceVector);
        }
		//------------------------------------------
		public void Init(Vector3 referenceVector)
        {
			_ReferenceVector = referenceVector;
			// int.MinValue means no candidate was checked, and float.MaxValue lets the first
			// vector win.
			_LastID = int.MinValue;
			_LastAngle = float.MaxValue;
        }

		//=========================================
		public void CheckVector(Vector3 vector, int id)
        {
			float angle = Vector3.Angle(_ReferenceVector, vector);
			// The strict less-than keeps the earlier id on a tie.
			if (angle < _LastAngle)
            {
				_LastAngle = angle;
				_LastID = id;
            }
		}
		//------------------------------------------
		public int GetClosestID()
        {
			return _LastID;
        }
	}
}
