/*
 * Holds only a section name on a GameObject, defaulting to "Section".
 */
using UnityEngine;

namespace Our {
	public class SectionComponent : MonoBehaviour {

		const string TAG = "SectionComponent: ";

		[SerializeField] 
		public string _SectionName = "Section";

	}
}
