/*
 * Divides an IMGUI area into stacked rows. A Layout or Prepare call sets the remaining rectangle,
 * then each GetRect or GetLineRect call returns a strip from its top and shrinks what is left.
 */
using UnityEngine;

namespace Our
{
	public class GuiRectAllocator
	{
		private const string TAG = "GuiRectAllocator: ";
    	public const float _LineHeight = 16.0f;

		
		private Rect _RemainingRect;
		public Rect RemainingRect
		{
			get { return _RemainingRect; }
		}

		private GUIStyle _PlaceholderGuiStyle;
		private GUIStyle PlaceholderGuiStyle
		{
			get {
				if (_PlaceholderGuiStyle == null) {
					_PlaceholderGuiStyle = new GUIStyle("label");
				}
				return _PlaceholderGuiStyle;
			}
		}
		
		

		public Rect AllocateLayoutRect(float height)
		{
			PlaceholderGuiStyle.fixedHeight = height;
			return GUILayoutUtility.GetRect(GUIContent.none, PlaceholderGuiStyle);
		}
		
		public void Prepare(Rect allocatedRect) {
			_RemainingRect = allocatedRect;
		}
		public void LayoutPrepare(float height) {
			Prepare(AllocateLayoutRect(height));
		}
		public void LayoutPrepareLines(int lineCount) {
			LayoutPrepareLines(lineCount, 0.0f);
		}
		public void LayoutPrepareLines(int lineCount, float addHeight) {
			// For example, three lines plus 4 reserves 16 * 3 + 4 = 52 units, which leaves 4 after
			// three GetLineRect calls.
			Prepare(AllocateLayoutRect(_LineHeight * lineCount + addHeight));
		}

		public void AddPadding(float width, float height) {
			_RemainingRect.width  -= width;
			// Half the padding goes on each side: AddPadding(10, 6) trims the width by 10 and the
			// height by 6, and moves x by 5 and y by 3.
			_RemainingRect.x	  += width * 0.5f;
			_RemainingRect.height -= height;
			_RemainingRect.y	  += height * 0.5f;
		}
		
		public Rect GetRect(float height) {
			var splitRect = RemainingRect;
			splitRect.height = height;
			_RemainingRect.y += height;
			_RemainingRect.height -= height;

			return splitRect;
		}
		public Rect GetLineRect() {
			return GetRect(_LineHeight);
		}
	}
}
