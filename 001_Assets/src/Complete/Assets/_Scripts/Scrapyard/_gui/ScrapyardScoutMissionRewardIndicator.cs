/*
 * Displays one reward as an icon and a value label, both looked up by ID in Awake. SetIcon shows
 * the object and Disable hides it, so a pool can reuse inactive indicators and read IsEnabled to
 * find the ones in use.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
/// <summary>
/// One reward of a scout mission: its icon and value. Pooled by ScrapyardScoutMissionRewardIndicators (enabled while shown).
/// </summary>
[RequireComponent(typeof(NewRequiredComponentsWithID))]
public class ScrapyardScoutMissionRewardIndicator : MonoBehaviour
{
	private const string TAG = "ScrapyardScoutMissionRewardIndicator: ";

	[RequiredComponentID(typeof(Image), true)]
	[SerializeField] protected string _ImageComponentID = "reward_image";

	[RequiredComponentID(typeof(Text), true)]
	[SerializeField] protected string _ValueLabelComponentID = "reward_value_label";

	private Image _Image;
	private Text _ValueLabel;
	private NewRequiredComponentsWithID _NewComponentsWithID;

	protected NewRequiredComponentsWithID NewComponentsWithID
	{
		get
		{
			if (_NewComponentsWithID == null)
			{
				// Creates the ID registry on first use if the object has none.
				_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
			}

			return _NewComponentsWithID;
		}
	}

	public bool IsEnabled { get { return gameObject.activeSelf; } }

	public Transform ImageTransform { get { return _Image.transform; } }

	public void SetIcon(Sprite icon)
	{
		// Setting an icon also reactivates the indicator, so callers need no separate enable step.
		gameObject.SetActive(true);
		_Image.sprite = icon;
	}

	public void SetValue(string value)
	{
		_ValueLabel.text = value;
	}

	public void Disable()
	{
		gameObject.SetActive(false);
	}

	protected void Awake()
	{
		// Looked up once here; SetIcon and SetValue use the cached references.
		_Image = NewComponentsWithID.GetRegisteredComponent<Image>(_ImageComponentID);
		_ValueLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_ValueLabelComponentID);
	}
}
}
