/*
 * Base for one slot indicator, holding the index given to Initialize. The index stays -1 until
 * Initialize has been called.
 */
using UnityEngine;

namespace Our.UI
{
	public class SlotScreenComponentBase : ScreenComponentBase
	{
		private const string TAG = "SlotScreenComponentBase: ";

		private int _SlotIndex = -1;

		//-----------------------------------------------------------------------------
		public int SlotIndex
		{
			get { return _SlotIndex; }
		}

		//-----------------------------------------------------------------------------
		public virtual void Initialize(int slotIndex)
		{
			_SlotIndex = slotIndex;
		}
	} // class SlotScreenComponentBase
} // namespace Our.UI
