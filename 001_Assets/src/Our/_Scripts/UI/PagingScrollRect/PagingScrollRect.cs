/*
 * A scroll rect that snaps to one child of its content at a time. SetFocusedRect stores the
 * focused child, sets the base class's target content position to the one that centres that child
 * in the view, refreshes the pager and previous/next button interactivity, and raises
 * _OnFocusedRectChanged. Only active direct children of Content can be focused, and the search
 * helpers walk them in sibling order. While dragging, PostProcessNewContentAnchoredPosition picks
 * the child nearest the view centre, or the next or previous one once the drag passes
 * _NextPageOffset, damps the movement, and on a change moves focus and cancels the drag.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Our.UI
{

[RequireComponent(typeof(RectTransform))]
public class PagingScrollRect : ScrollRectBase
{
	public delegate void OnFocusedRectChangedDelegate (RectTransform newFocusedRect);

	#region Inspector.

	[Tooltip("Currently displayed rect from content.")]
	[SerializeField] private RectTransform	_CurrentlyFocusedRect;

	[SerializeField] private Button			_PreviousButton;
	[SerializeField] private Button			_NextButton;

	[SerializeField] Pager					_Pager;
	/// <summary>
	/// Horizontal drag distance in content units that steps to the neighbouring rect; zero turns
	/// this stepping off.
	/// </summary>
	[SerializeField] private float			_NextPageOffset = 40.0f;

	public OnFocusedRectChangedDelegate		_OnFocusedRectChanged;

	#endregion
	
	
	public RectTransform CurrentlyFocusedRect
	{
		get
		{
			return _CurrentlyFocusedRect;
		}
	}

	
	#region Rect focusing.

	public RectTransform FindFirstRect ()
	{
		RectTransform result = null;

		if(Content != null)
		{
			for(int i = 0; result == null && i < Content.childCount; i++)
			{
				RectTransform rect = Content.GetChild(i).GetRectTransform();

				if(IsSuitableRectToFocus(rect))
				{
					result = rect;
				}
			}
		}

		return result;
	}


	public RectTransform FindLastRect ()
	{
		RectTransform result = null;
		
		if(Content != null)
		{
			for(int i = Content.childCount - 1; result == null && i >= 0; i--)
			{
				RectTransform rect = Content.GetChild(i).GetRectTransform();
				if(IsSuitableRectToFocus(rect))
				{
					result = rect;
				}
			}
		}

		return result;
	}
	

	public RectTransform FindNextRect ()
	{
		RectTransform result = null;

		// With nothing focused, both next and previous searches fall back to the first focusable
		// rect.
		if(CurrentlyFocusedRect == null)
		{
			result = FindFirstRect();
		}
		else if(CurrentlyFocusedRect != null && Content != null)
		{
			// The search starts at the sibling after the focused rect and skips inactive children,
			// returning null after the last one.
			for(int i = CurrentlyFocusedRect.GetSiblingIndex() + 1; result == null && i < Content.childCount; i++)
			{
				RectTransform rect = Content.GetChild(i).GetRectTransform();

				if(IsSuitableRectToFocus(rect))
				{
					result = rect;
				}
			}
		}

		return result;
	}


	public RectTransform FindPreviousRect ()
	{
		RectTransform result = null;

		if(CurrentlyFocusedRect == null)
		{
			result = FindFirstRect();
		}
		else if(CurrentlyFocusedRect != null && Content != null)
		{
			for(int i = CurrentlyFocusedRect.GetSiblingIndex() - 1; result == null && i >= 0; i--)
			{
				RectTransform rect = Content.GetChild(i).GetRectTransform();

				if(IsSuitableRectToFocus(rect))
				{
					result = rect;
				}
			}
		}

		return result;
	}


	public int GetFocusableRectCount ()
	{
		int result = 0;

		if(Content != null)
		{
			for(int i = 0; i < Content.childCount; ++i)
			{
				if(IsSuitableRectToFocus(Content.GetChild(i).GetRectTransform()))
				{
					++result;
				}
			}
		}

		return result;
	}


	/// <summary>
	/// Counts focusable rects before the focused one. Example: children A (active), B (inactive), C
	/// (active) with C focused give 1. With no focused rect the loop never breaks and returns the
	/// total focusable count.
	/// </summary>
	public int GetCurrentFocusedRectIndex ()
	{
		int result = 0;

		if(Content != null)
		{
			for(int i = 0; i < Content.childCount; ++i)
			{
				RectTransform rect = Content.GetChild(i).GetRectTransform();
				if(rect == CurrentlyFocusedRect)
				{
					break;
				}
				else if(IsSuitableRectToFocus(rect))
				{
					++result;
				}
			}
		}

		return result;
	}


	public void FocusOnNextRect ()
	{
		RectTransform nextRect = FindNextRect();
		if(nextRect != null)
		{
			SetFocusedRect(nextRect);

			// A drag still in progress is ended after focus moves by button.
			if(IsDragging)
			{
				CancelDrag();
			}
		}
	}


	public void FocusOnPreviousRect ()
	{
		RectTransform prevRect = FindPreviousRect();
		if(prevRect != null)
		{
			SetFocusedRect(prevRect);

			if(IsDragging)
			{
				CancelDrag();
			}
		}
	}


	public void SetFocusedRect (RectTransform newFocusedRect)
	{
		// Null, inactive or foreign rects and the rect already focused are ignored, with no update
		// and no event.
		if(IsSuitableRectToFocus(newFocusedRect) && newFocusedRect != CurrentlyFocusedRect)
		{
			_CurrentlyFocusedRect = newFocusedRect;
			// CalculateIdealAnchoredPosition ignores its argument and adds the centring offset to
			// the current content position.
			_TargetContentAnchoredPosition = CalculateIdealAnchoredPosition(Content.anchoredPosition);

			UpdateGUI();

			if(_OnFocusedRectChanged != null)
			{
				_OnFocusedRectChanged(CurrentlyFocusedRect);
			}
		}
	}
	
	
	public override void FastForwardMoveAnimation()
	{
		if(Content != null)
		{
			_TargetContentAnchoredPosition = Content.anchoredPosition + CalcOffsetToFocusedRect();
		}

		base.FastForwardMoveAnimation();
	}
	

	public bool IsSuitableRectToFocus (RectTransform rect)
	{
		return rect != null
			&& rect.gameObject.activeSelf
			&& Content != null
			&& rect.parent == Content;
	}
	

	/// <summary>
	/// Returns view centre minus focused rect centre, both measured in the view's space; adding it
	/// to the content position centres the rect. Example: view centre (0,0) and rect centre (300,0)
	/// give (-300,0). Requires a focused rect.
	/// </summary>
	public Vector2 CalcOffsetToFocusedRect ()
	{
		Bounds viewBounds = ViewTransform.CalculateBounds(_Corners);
		Vector2 viewCenter = viewBounds.center;

		Vector2 focusRectCenter = CurrentlyFocusedRect.CalculateBoundsRelativeToParent(ViewTransform, _Corners).center;
		
		Vector2 result = viewCenter - focusRectCenter;
		return result;
	}
	

	public void UpdatePager ()
	{
		if(_Pager != null)
		{
			_Pager.SetPager(GetCurrentFocusedRectIndex(), GetFocusableRectCount());
		}
	}
	#endregion


	protected void Awake ()
	{
		base.Awake();

		if(_PreviousButton != null)
		{
			_PreviousButton.onClick.AddListener(FocusOnPreviousRect);
		}

		if(_NextButton != null)
		{
			_NextButton.onClick.AddListener(FocusOnNextRect);
		}
	}


	protected void Start ()
	{
		// Setup initial focus.
		if(CurrentlyFocusedRect == null)
		{
			// UpdateGUI runs even when focus did not change here, for example when a rect was
			// already assigned in the inspector.
			SetFocusedRect(FindFirstRect());
		}

		UpdateGUI();

		base.Start();
	}


#region ScrollRectBase Virtual Implementation

	protected override Vector2 PostProcessNewContentAnchoredPosition (Vector2 newContentAnchoredPosition)
	{
		Bounds viewBounds;
		Vector2 rectOffset;
		// The bounds returned here belong to the closest rect, so the damping below scales with
		// that rect's size rather than with the view's.
		RectTransform newCurrentRect = FindClosestRect(newContentAnchoredPosition, out viewBounds, out rectOffset);

		// Check for delta movement.
		Vector2 deltaMove = newContentAnchoredPosition - ContentStartPosition;
		if(!Mathf.Approximately(_NextPageOffset, 0))
		{
			if(newCurrentRect == null || newCurrentRect == CurrentlyFocusedRect)
			{
				// Dragging left past the threshold steps to the next rect and right steps to the
				// previous. Example: offset 40 and a drag of -50 on x focus the next rect.
				if(deltaMove.x <= -_NextPageOffset)
				{
					RectTransform nextRect = FindNextRect();
					if(nextRect != null)
					{
						newCurrentRect = nextRect;
					}
				}
				else if(deltaMove.x >= _NextPageOffset)
				{
					RectTransform previousTransform = FindPreviousRect();
					if(previousTransform != null)
					{
						newCurrentRect = previousTransform;
					}
				}
			}
		}

		// Check for closest rect to focus.
		if(newCurrentRect != null)
		{
			if(deltaMove.x != 0)
			{
				// Movement is damped by RubberDelta against the closest rect's width and height.
				deltaMove.x = RubberDelta(deltaMove.x, viewBounds.size.x);
			}

			if(deltaMove.y != 0)
			{
				deltaMove.y = RubberDelta(deltaMove.y, viewBounds.size.y);
			}

			newContentAnchoredPosition = ContentStartPosition + deltaMove;
		}

		// On a focus change the drag is cancelled and the unchanged current position is returned,
		// so the content then heads for the new target instead of following the finger.
		if(newCurrentRect != CurrentlyFocusedRect)
		{
			SetFocusedRect(newCurrentRect);
			CancelDrag();
			newContentAnchoredPosition = Content.anchoredPosition;
		}

		return newContentAnchoredPosition;
	}


	protected override Vector2 CalculateIdealAnchoredPosition (Vector2 newContentAnchoredPosition)
	{
		return Content.anchoredPosition + CalcOffsetToFocusedRect();
	}
#endregion


	private void UpdateGUI ()
	{
		// Update pager.
		UpdatePager();

		// Update buttons interactivity.
		if(_PreviousButton != null)
		{
			// A button is disabled at its end of the list; with no focusable rects both are
			// disabled because null equals null.
			_PreviousButton.interactable = _CurrentlyFocusedRect != FindFirstRect();
		}

		if(_NextButton != null)
		{
			_NextButton.interactable = _CurrentlyFocusedRect != FindLastRect();
		}
	}


	#region Helpers.

	private RectTransform FindClosestRect (Vector2 newAnchoredPosition, out Bounds closestRectBounds, out Vector2 closestRectOffset)
	{
		RectTransform closestRect = null;
		float minMagnitude = float.MaxValue;
		Vector3 closestOffset = Vector3.zero;
		Bounds resultBounds = default(Bounds);

		if(Content != null)
		{
			Vector3 deltaMove = newAnchoredPosition - Content.anchoredPosition;
			// Shifting the view centre back by the pending move measures distances as if the
			// content had already moved, without moving it.
			Vector3 viewCenter = ViewTransform.CalculateBounds(_Corners).center - deltaMove;

			for(int i = 0; i < Content.childCount; i++)
			{
				RectTransform rectTransform = Content.GetChild(i).GetRectTransform();
				if(IsSuitableRectToFocus(rectTransform))
				{
					Bounds rectBounds = rectTransform.CalculateBoundsRelativeToParent(ViewTransform, _Corners);
					Vector3 rectCenter = rectBounds.center;
					Vector3 offset = viewCenter - rectCenter;
					float magnitude = offset.magnitude;
					// The strict comparison means the earliest sibling wins a tie.
					if(magnitude < minMagnitude)
					{
						closestRect = rectTransform;
						minMagnitude = magnitude;
						closestOffset = offset;
						resultBounds = rectBounds;
					}
				}
			}
		}

		closestRectBounds = resultBounds;
		closestRectOffset = closestOffset;
		return closestRect;
	}
	#endregion
}

} // namespace Our.UI
