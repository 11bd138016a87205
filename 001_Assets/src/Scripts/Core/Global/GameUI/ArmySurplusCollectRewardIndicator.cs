/*
 * Shows the army surplus collect indicator only while a reward can be collected. Awake resolves
 * the indicator Transform by its component ID. Update sets that object active or inactive on each
 * frame from CanCollectReward. A click collects the reward and passes the indicator Transform
 * along.
 */
using UnityEngine;

namespace Our
{
    /// <summary>
    /// Handles army surplus shop notificator indicator.
    /// Basically trigger indicator every time when you can collect packed inside.
    /// </summary>
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class ArmySurplusCollectRewardIndicator : MonoBehaviour
    {
        const string TAG = "ArmySurplusCollectRewardIndicator: ";

        [SerializeField, RequiredComponentIDAttribute(typeof(Transform), true)]
        string _ArmySurplusCollectRewardIndicatorParentComponentID = "collect_army_surplus_reward_indicator";

        Transform _ArmySurplusCollectRewardIndicatorParent;

        NewRequiredComponentsWithID _NewComponentsWithID;

        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                // Looked up lazily and added if missing, so the property works even before
                // RequireComponent's component is found.
                if (_NewComponentsWithID == null)
                {
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }

                return _NewComponentsWithID;
            }
        }

        void UpdateComponentsWithID()
        {
            // Resolved only once in Awake, so Update depends on the ID being registered by then.
            _ArmySurplusCollectRewardIndicatorParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_ArmySurplusCollectRewardIndicatorParentComponentID);
        }

        public void OnClickedOnIndicator()
        {
            GameData.Get().PurchaseDataHandler._ArmySurplusShopItemDataHandler.CollectReward(_ArmySurplusCollectRewardIndicatorParent);
        }

        protected void Awake()
        {
            UpdateComponentsWithID();
        }

        protected void Update()
        {
            _ArmySurplusCollectRewardIndicatorParent.gameObject.SetActive(GameData.Get().PurchaseDataHandler._ArmySurplusShopItemDataHandler.CanCollectReward());
        }
    }
}
