/*
 * Keeps one PageIndicator child per page and marks the indicator at the current index active.
 * SetPageCount reconciles the indicator list with the requested count by dropping destroyed
 * entries, adopting PageIndicator children not yet listed, destroying extras from the end and
 * instantiating new ones from the prefab; SetPager then flags each indicator. OnEnable reapplies
 * the stored page when one is set.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Our.UI
{

public class Pager : MonoBehaviour
{
	/// <summary>
	/// With -1 as the current page, no indicator index matches, so all indicators show inactive.
	/// </summary>
	public const int _NO_PAGE = -1;
	
	private const string TAG = "Pager: ";
	
	[SerializeField] [HideInInspector] private List<PageIndicator> _PageIndicators = new List<PageIndicator>();
	[SerializeField] private PageIndicator _PageIndicatorPrefab;
	private int _CurrentPage = _NO_PAGE;

	
	public PageIndicator PageIndicatorPrefab
	{
		get
		{
			return _PageIndicatorPrefab;
		}
	}


	public int CurrentPage
	{
		get
		{
			return _CurrentPage;
		}
		set
		{
			_CurrentPage = value;
		}
	}


	public int PageCount
	{
		get
		{
			return _PageIndicators.Count;
		}
	}


	public void SetPager (int currentPage, int pageCount)
	{
		SetPageCount(pageCount);
		SetPager(currentPage);
	}
	

    public void SetPager (int currentPage)
    {
		CurrentPage = currentPage;

		for(int i = 0; i < _PageIndicators.Count; i++)
		{
			// Example: current page 2 with four indicators leaves 0, 1 and 3 inactive and 2
			// active.
			_PageIndicators[i].SetIndicatorActive(i == CurrentPage);
		}
    }


	public void SetPageCount (int pageCount)
	{
		// Negative counts are treated as zero, which removes every indicator.
		pageCount = Mathf.Max(pageCount, 0);
		
		// Skip checks for winder.
		if(Application.isPlaying)
		{
			// In play mode a matching count with no destroyed entries returns early; in the editor
			// the full reconciliation always runs.
			if(pageCount == _PageIndicators.Count)
			{
				if(_PageIndicators.Contains(null) == false)
				{
					return;
				}
			}
		}

		bool changed = false;

		{
			changed = _PageIndicators.RemoveAll(indicator => indicator == null) > 0;
		}

		// Collect indicators.
		{
			for(int i = 0; i < transform.childCount; ++i)
			{
				PageIndicator indicator = transform.GetChild(i).GetComponent<PageIndicator>();
				if(indicator != null && !_PageIndicators.Contains(indicator))
				{
					_PageIndicators.Add(indicator);
					changed = true;
				}
			}
		}

		// Remove excess indicators.
		while(_PageIndicators.Count > pageCount)
		{
			// Detaching first removes the child from childCount at once, since Object.Destroy only
			// destroys it later and the collection pass would otherwise still see it. Example:
			// five indicators and pageCount 3 remove the last two.
			_PageIndicators.Last().transform.SetParent(null, false);
			if(!Application.isPlaying)
			{
				Object.DestroyImmediate(_PageIndicators.Last().gameObject);
			}
			else
			{
				Object.Destroy(_PageIndicators.Last().gameObject);
			}
			_PageIndicators.RemoveLast();
			changed = true;
		}

		// Add more indicators.
		while(_PageIndicators.Count < pageCount)
		{
			// The prefab must carry a PageIndicator on its root, otherwise a null entry is added
			// to the list.
			GameObject indicatorGO = OurPrefabUtils.Instatiate(_PageIndicatorPrefab.gameObject) as GameObject;
			indicatorGO.transform.SetParent(transform, false);
			_PageIndicators.Add(indicatorGO.GetComponent<PageIndicator>());
			changed = true;
		}
	}


	protected void OnEnable ()
	{
		if(CurrentPage != _NO_PAGE)
		{
			SetPager(CurrentPage);
		}
	}
}

} // namespace Our.UI
