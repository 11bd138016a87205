using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    /// <summary>
    /// Shows the picture of a base building at a given level: the sprite of that level's visual on the base.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class BuildingImageGui : MonoBehaviour
    {
        private const string TAG = "BuildingImageGui: ";

        public void SetBuilding(MilitaryBaseBuildingBase building, int level)
        {
            Image image = GetComponent<Image>();
            image.sprite = null;

            if (building == null || building.UpgradeLevels == null || building.UpgradeLevels.Count == 0)
            {
                Debug.LogError(TAG + "Building has no level visuals!", gameObject);
                return;
            }

            GameObject visual = building.UpgradeLevels[Mathf.Clamp(level, 0, building.UpgradeLevels.Count - 1)].Visual;
            SpriteRenderer spriteRenderer = visual != null ? visual.GetComponentInChildren<SpriteRenderer>(true) : null;

            if (spriteRenderer != null)
            {
                image.sprite = spriteRenderer.sprite;
            }
        }
    }
}
