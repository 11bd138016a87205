/*
 * Declares a MonoBehaviour with no behaviour, holding only a log-prefix constant.
 */
using UnityEngine;

namespace Our
{
	public class SettingsScreenPageLinkDevice : MonoBehaviour
	{
		const string TAG = "SettingsScreenPageLinkDevice: ";
	}
}
