/*
 * Reports another RectTransform's min, preferred and flexible sizes to Unity's layout system, so a
 * layout group sizes this element as if it were that transform. Each ILayoutElement getter reads
 * the value live through LayoutUtility from the mirrored transform, which is why both
 * CalculateLayoutInput methods are empty. Setting a new mirrored transform, enabling, disabling,
 * reparenting or applying animated properties marks this element's layout for rebuild.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace Our
{
[RequireComponent(typeof(RectTransform))]
[ExecuteInEditMode]
public class MirrorLayoutElement : UIBehaviour, ILayoutElement
{
	private const string TAG = "MirrorLayoutElement: ";

	[SerializeField] private RectTransform _MirroredTransform;
	

	public RectTransform MirroredTransform
	{
		get
		{
			return _MirroredTransform;
		}
		set
		{
			_MirroredTransform = value;
			SetDirty();
		}
	}


	public float minWidth
	{
		get
		{
			// With no mirrored transform every size getter returns -1; LayoutUtility skips
			// negative values, so other layout elements on the object or the defaults decide the
			// size.
			return _MirroredTransform != null ? LayoutUtility.GetMinWidth(_MirroredTransform) : -1;
		}
	}

	public float preferredWidth
	{
		get
		{
			return _MirroredTransform != null ? LayoutUtility.GetPreferredWidth(_MirroredTransform) : -1;
		}
	}

	public float flexibleWidth
	{
		get
		{
			return _MirroredTransform != null ? LayoutUtility.GetFlexibleWidth(_MirroredTransform) : -1;
		}
	}

	public float minHeight
	{
		get
		{
			return _MirroredTransform != null ? LayoutUtility.GetMinHeight(_MirroredTransform) : -1;
		}
	}

	public float preferredHeight
	{
		get
		{
			return _MirroredTransform != null ? LayoutUtility.GetPreferredHeight(_MirroredTransform) : -1;
		}
	}

	public float flexibleHeight
	{
		get
		{
			return _MirroredTransform != null ? LayoutUtility.GetFlexibleHeight(_MirroredTransform) : -1;
		}
	}

	public int layoutPriority
	{
		get
		{
			// Priority 0 lets any layout element on the same object with a higher priority
			// override the mirrored values.
			return 0;
		}
	}


	public void CalculateLayoutInputHorizontal ()
	{}

	
	public void CalculateLayoutInputVertical ()
	{}


	protected override void OnBeforeTransformParentChanged ()
	{
		SetDirty();
	}

	
	protected override void OnDidApplyAnimationProperties()
	{
		SetDirty();
	}

	
	protected override void OnDisable ()
	{
		SetDirty();
		base.OnDisable();
	}

	
	protected override void OnEnable ()
	{
		base.OnEnable();
		SetDirty();
	}

	
	protected override void OnTransformParentChanged ()
	{
		SetDirty();
	}
	
	
	protected void SetDirty ()
	{
		// Rebuilds are requested only while the component is active and enabled; calls made while
		// inactive are dropped.
		if(IsActive())
		{
			LayoutRebuilder.MarkLayoutForRebuild(transform.GetRectTransform());
		}
	}
}

} // namespace Our
