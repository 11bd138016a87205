/*
 * Slot contract whose lowercase transform matches Component.transform, so a MonoBehaviour
 * satisfies it directly.
 */
using UnityEngine;

namespace Our{
	public interface IUnitCreationSlot{
		Transform transform { get; }
		int SlotIndex { get; }
	}
}
