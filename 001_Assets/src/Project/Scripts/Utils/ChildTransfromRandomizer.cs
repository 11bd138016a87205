/*
 * Component that randomizes each direct child's local rotation, uniform scale and optional
 * per-axis mirroring when "Randomize" is chosen from its context menu or Randomize is called. Each
 * child gets its own rotation, scale and mirror draws. Rotation and scale draws come from the
 * serialized per-axis FloatRange fields.
 */
using UnityEngine;

namespace Our
{
	public class ChildTransfromRandomizer : MonoBehaviour
    {
		private const string TAG = "ChildTransfromRandomizer: ";


		[SerializeField] private FloatRange _RotationXRange = new FloatRange(0f, 0f);
		[SerializeField] private FloatRange _RotationYRange = new FloatRange(0f, 0f);
		[SerializeField] private FloatRange _RotationZRange = new FloatRange(0f, 0f);
		[SerializeField] private FloatRange _ScaleRange = new FloatRange(1f, 1f);

		[SerializeField] private bool _RandomMirrorX = false;
		[SerializeField] private bool _RandomMirrorY = false;
		[SerializeField] private bool _RandomMirrorZ = false;


		//******************************************
		[ContextMenu("Randomize")]
		public void Randomize()
        {
			for (int ii = 0; ii < transform.childCount; ++ii)
			{
				Transform child = transform.GetChild(ii);

				child.localRotation = Quaternion.Euler(_RotationXRange.Random(), _RotationYRange.Random(), _RotationZRange.Random());

				// The int overload of Random.Range excludes the upper bound, so it returns 0 or 1.
				// Times 2 minus 1 gives -1 or 1, which mirrors the axis or not with equal odds.
				Vector3 randomMirroring = new Vector3(
					_RandomMirrorX ? (Random.Range(0, 2) * 2 - 1) : 1,
					_RandomMirrorY ? (Random.Range(0, 2) * 2 - 1) : 1,
					_RandomMirrorZ ? (Random.Range(0, 2) * 2 - 1) : 1);
				// One scale value per child is applied to all three axes, and then the mirror
				// signs are applied.
				child.localScale = randomMirroring.SimpleMultiplication(Vector3.one * _ScaleRange.Random());
			}
		}
    }
}
