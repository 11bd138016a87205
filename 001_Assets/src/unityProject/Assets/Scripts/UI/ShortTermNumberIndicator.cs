/*
 * Shows a single number popup. Awake looks up its Text by ID and records the Text's authored color
 * and font size as a baseline. DisplayValue activates the object, formats the number and tints and
 * scales the Text relative to that baseline. Anim_HideNumberIndicator destroys the whole
 * GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class ShortTermNumberIndicator : MonoBehaviour
    {
        private const string TAG = "ShortTermNumberIndicator: ";
        [RequiredComponentID(typeof(Text), allowedInChildrenOnly: true)]
        [SerializeField]
        private string _TextComponentID = "text";

        private Text _Text;
        private NewRequiredComponentsWithID _NewComponentsWithID;

        /// <summary>
        /// Recorded once in Awake, so repeated DisplayValue calls scale from the authored values,
        /// not from the previous display.
        /// </summary>
        private Color _BaseColor;
        private int _BaseSize;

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

        [Serializable]
        public class NumberConfig
        {
            [SerializeField]
            public bool _DisplayPlusSign;

            [SerializeField]
            public Color _Color = Color.white;

            [SerializeField]
            public float _RelativeSize = 1;
        }

        [Serializable]
        public class NumberConfigList : ArrayWrapperBase<NumberConfig> {}

        public void DisplayValue(int number, NumberConfig config)
        {
            gameObject.SetActive(true);

            string displayText;
            // The plus sign is added only to positive values; zero and negative values use default
            // formatting, which already includes the minus sign.
            if(config._DisplayPlusSign && number > 0)
            {
                displayText = "+{0}".Format_(number);
            }
            else
            {
                displayText = number.ToString();
            }
            _Text.text = displayText;
            // The colour multiply tints channel by channel, so white keeps the base colour. For
            // size, a base of 40 and a relative size of 1.25 give 50.
            _Text.color = _BaseColor * config._Color;
            _Text.fontSize = Mathf.RoundToInt(_BaseSize * config._RelativeSize);
        }

        public void Anim_HideNumberIndicator()
        {
            UnityEngine.Object.Destroy(gameObject);
        }

        protected void Awake()
        {
            UpdateComponentsWithID();

            _BaseColor = _Text.color;
            _BaseSize = _Text.fontSize;
        }

        private void UpdateComponentsWithID()
        {
            _Text = NewComponentsWithID.GetRegisteredComponent<Text>(_TextComponentID);
        }
    }
}
