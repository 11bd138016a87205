using UnityEngine;

namespace Our
{
	/// <summary>
	/// Component for setting up shadow sprites
	/// </summary>
	public class ShadowSprite : MonoBehaviour
	{
		/// <summary>
		/// The component holds only a log prefix and adds no behaviour.
		/// </summary>
		const string TAG = "ShadowSprite: ";
	}
}
