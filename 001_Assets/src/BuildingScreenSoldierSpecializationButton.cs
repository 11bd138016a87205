/*
 * Gives a selectable upgrade button its own serializable animator configuration type, exposed
 * through the AnimatorConfig override.
 */
using UnityEngine;
using System;

namespace Our.UI
{
    public class BuildingScreenSoldierSpecializationButton : BuildingScreenSelectableUpgradeButtonBase
    {
        private const string TAG = "BuildingScreenSoldierSpecializationButton: ";

        [SerializeField]
        private SoldierAnimatorConfig _AnimatorConfig = new SoldierAnimatorConfig();

	    protected override AnimatorConfigBase AnimatorConfig {
		    get {
			    return _AnimatorConfig;
		    }	
	    }
	    
	    [Serializable]
	    protected class SoldierAnimatorConfig : AnimatorConfigBase {
	    }
    }
}
