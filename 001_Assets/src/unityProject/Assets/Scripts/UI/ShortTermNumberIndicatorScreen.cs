/*
 * Spawns number indicators from a prefab under a parent Transform found by ID, and places each one
 * at a position in that parent's local space. The first instance to run Awake becomes the static
 * instance that Get returns; any later instance logs an error and skips its setup.
 * CalcPositionsToAvoidOverlaps spreads two target positions apart vertically, for use with the
 * DisplayValue overload that takes a Vector2.
 */
using UnityEngine;


namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class ShortTermNumberIndicatorScreen : BaseUnityUIScreen
    {
        private const string TAG = "ShortTermNumberIndicatorScreen: ";

        /// <summary>
        /// Set by the first instance to run Awake.
        /// </summary>
        private static ShortTermNumberIndicatorScreen _Instance;

        /// <summary>
        /// Component attached to a prefab for short term number indication
        /// </summary>
        [SerializeField]
        private ShortTermNumberIndicator _NumberIndicatorPrefab;

        [SerializeField]
        [RequiredComponentID(typeof(Transform), allowedInChildrenOnly: true)]
        private string _NumberIndicatorsParentComponentID = "number_indicators_parent";

        /// <summary>
        /// Holder of all instantiated number indicators
        /// </summary>
        private Transform _NumberIndicatorsParent;

        private NewRequiredComponentsWithID _NewComponentsWithID;

        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if(_NewComponentsWithID == null)
                {
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }
                return _NewComponentsWithID;
            }
        }

        static ShortTermNumberIndicatorScreen()
        {
        }

        /// <summary>
        /// Pushes two points apart along y until they are one prefab height apart, splitting the
        /// shortfall equally; x is unchanged. Example: height 40, pos1.y 110 and pos2.y 100 leave a
        /// gap of 10, so each point moves 15, giving 125 and 85. When both y values are equal,
        /// Mathf.Sign(0) is 1, so pos1 moves up.
        /// </summary>
        public Vector2[] CalcPositionsToAvoidOverlaps(Transform target1, Transform target2)
        {
            Vector2 pos1 = target1.TransformWorldPosToParentRelativePos(_NumberIndicatorsParent);
            Vector2 pos2 = target2.TransformWorldPosToParentRelativePos(_NumberIndicatorsParent);

            float targetHeight = _NumberIndicatorPrefab.transform.GetRectTransform().rect.height;
            float yDist = pos1.y - pos2.y;
            float yDistAbs = Mathf.Abs(yDist);

            if(yDistAbs < targetHeight)
            {
                float distToMove = (targetHeight - yDistAbs) * 0.5f;
                float moveSign = Mathf.Sign(yDist);
                pos1.y += (distToMove * moveSign);
                pos2.y -= (distToMove * moveSign);
            }

            return new Vector2[] { pos1, pos2 };
        }

        public ShortTermNumberIndicator DisplayValue(int number, ShortTermNumberIndicator.NumberConfig numberConfig, Transform target)
        {
            return this.DisplayValue(number, numberConfig, target.TransformWorldPosToParentRelativePos(_NumberIndicatorsParent));
        }

        public ShortTermNumberIndicator DisplayValue(int number, ShortTermNumberIndicator.NumberConfig numberConfig, Vector2 localPosition)
        {
            var numberIndicator = this.GetNewNumberIndicator();
            numberIndicator.DisplayValue(number, numberConfig);
            // The position is set after parenting, so it is read in the indicators parent's space.
            numberIndicator.transform.localPosition = localPosition;
            return numberIndicator;
        }

        public static ShortTermNumberIndicatorScreen Get()
        {
            return _Instance;
        }

        /// <summary>
        /// A duplicate instance returns before UpdateComponentsWithID and base.Awake, so it has no
        /// indicators parent.
        /// </summary>
        protected override void Awake()
        {
            if(_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
                return;
            }

            UpdateComponentsWithID();

            base.Awake();
        }

        private ShortTermNumberIndicator GetNewNumberIndicator()
        {
            GameObject newNumberIndicator = OurPrefabUtils.Instatiate(_NumberIndicatorPrefab.gameObject) as GameObject;
            ShortTermNumberIndicator numberIndicator = newNumberIndicator.GetComponent<ShortTermNumberIndicator>();
            // Passing false keeps the prefab's local layout under the new parent, and being the
            // last sibling draws it above earlier indicators.
            numberIndicator.transform.SetParent(_NumberIndicatorsParent, false);
            numberIndicator.transform.SetAsLastSibling();
            return numberIndicator;
        }

        private void UpdateComponentsWithID()
        {
            _NumberIndicatorsParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_NumberIndicatorsParentComponentID);
        }

        private class Point
        {
            public int _Index;
            public float _Position;

            public Point(int index, float position)
            {
                _Index = index;
                _Position = position;
            }
        }
    }
}
