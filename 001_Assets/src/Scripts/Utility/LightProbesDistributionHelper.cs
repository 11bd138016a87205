/*
 * Lays out the sibling LightProbeGroup's probes as a rows-by-columns grid centred on the object,
 * with alternating probe heights, and draws the outline of the area when the object is selected.
 */
using UnityEngine;

namespace Our
{
	[RequireComponent(typeof(LightProbeGroup))]
	public class LightProbesDistributionHelper : MonoBehaviour
	{
		private const string TAG = "LightProbesDistributionHelper: ";

		[SerializeField]
		protected Vector2 		_AreaSize;
		public LightProbes 		_Probes;

		[SerializeField]	
		protected int 			_RowsNum 		= 4;
		[SerializeField]
		protected int 			_ColumnsNum 	= 4;

		

		private void Start()
		{
			ReStoreProbes();
		}
		
		
		public void ReStoreProbes()
		{
		}
	
		public void RedistributeProbes()
		{
			int probesCount = _RowsNum * _ColumnsNum;
			Vector3[] probePositions = new Vector3[probesCount];
			
			// Centres the grid: with _AreaSize.x of 8 and four rows, the spacing is 2 and the
			// offset is 3, which gives x positions of -3, -1, 1 and 3.
			Vector2 areaOffset = new Vector2(_AreaSize.x * (Mathf.Max(_RowsNum - 1, 0) / (float)_RowsNum), _AreaSize.y * (Mathf.Max(_ColumnsNum - 1, 0) / (float)_ColumnsNum));
			areaOffset *= 0.5f;

			Vector2 offset = new Vector2(_AreaSize.x / (float)_RowsNum, _AreaSize.y / (float)_ColumnsNum);
			int k = 0;
			bool odd = false;
			for (int i = 0; i < _RowsNum; i++) {
				for (int j = 0; j < _ColumnsNum; j++) {
					if (odd) {
						probePositions[k] = new Vector3(i * offset.x - areaOffset.x, 0.0f, j * offset.y - areaOffset.y);
					} else {
						probePositions[k] = new Vector3(i * offset.x - areaOffset.x, -0.25f, j * offset.y - areaOffset.y);
					}

					k++;
					// The toggle runs across every probe in sequence, so an odd column count gives
					// a checkerboard, while an even count gives every row the same pattern.
					odd = !odd;
				}
			}

			var probeGroup = GetComponent<LightProbeGroup>();
			probeGroup.probePositions = probePositions;
		}
		
		void OnDrawGizmosSelected()
		{
			Gizmos.color = new Color(0.0f, 1.0f, 1.0f, 0.25f);
			Vector3 size = new Vector3(_AreaSize.x, 0.0f, _AreaSize.y);
			Gizmos.DrawWireCube(transform.position, size);
		}
	}
}
