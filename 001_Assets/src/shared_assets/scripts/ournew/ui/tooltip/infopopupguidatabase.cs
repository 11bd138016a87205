/*
 * Shared base for info popup content components. Awake resolves the header label, the highlight
 * image and the optional description and highlighted labels, and equips the highlighted label with
 * its own Outline and plain Shadow effects. RebuildGUI copies the header, description and
 * highlight sprite from the DataBase data. When the data carries a source highlight Text, set by
 * the button that opened the popup, it also clones that text's content, rect, font settings,
 * colour, material, outline and shadow onto the highlighted label. Subclasses run this rebuild
 * first and then fill their own fields.
 */
using System;

using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

using Our.UI;

namespace Our.UI
{
    /// <summary>
	/// GUI data component (info popup, base).
	/// </summary>
    public abstract class InfoPopupGuiDataBase : GuiDataComponentBase
    {
        #region Member variables

        /// <summary>
        /// Tag for use in debug messages.
        /// </summary>
        private const string TAG = "InfoPopupGuiDataBase: ";

        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        protected string _HeaderLabelComponentID = "header_label";
        private Text _HeaderLabel;

        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        protected string _DescriptionLabelComponentID = "description_label";
        private Text _DescriptionLabel;

        [SerializeField]
        [RequiredComponentID(typeof(Image), true)]
        protected string _HighlightImageComponentID = "highlight_image";
        private Image _HighlightImage;

        /// <summary>
        /// Empty by default, so the highlighted label and its effect components are optional.
        /// </summary>
        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        protected string _HighlightedLabelComponentID = string.Empty;
        private Text _HighlightedLabel;
        /// <summary>
        /// Both effects are found or created in Awake whenever the highlighted label exists, so
        /// RebuildGUI can use them without null checks.
        /// </summary>
        private Outline _HighlightedLabelOutline;
        private Shadow _HighlightedLabelShadow;

        #endregion Member variables

        #region Data classes

        //  Base (data)
        public abstract class DataBase
        {
            public Sprite _HighlightedSprite;

            /// <summary>
            /// Not serialized: the opening button writes it at runtime just before the popup is
            /// opened.
            /// </summary>
            [NonSerialized]
            public Text _HighlightText;

            public LocalisedString _Header;

            public LocalisedString _Description;
        }

        #endregion Data classes

        #region Class methods

        #region Components with ID

        /// <summary>
        /// Updates the components with ID.
        /// </summary>
        private void UpdateComponentsWithID()
        {
            // Mandatory components.
            _HeaderLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_HeaderLabelComponentID);

            // Optional components.
            if (!_DescriptionLabelComponentID.IsEmptyOrNull())
            {
                _DescriptionLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_DescriptionLabelComponentID);
            }
            _HighlightImage = NewComponentsWithID.GetRegisteredComponent<Image>(_HighlightImageComponentID);
            if (!_HighlightedLabelComponentID.IsEmptyOrNull())
            {
                _HighlightedLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_HighlightedLabelComponentID);
            }
        }

        #endregion Components with ID

        #region GUI controller

        /// <summary>
        /// IsSubclassOf excludes DataBase itself, and DataBase is abstract, so every concrete data
        /// class deriving from it passes.
        /// </summary>
        public override bool CheckDataValidity(object data)
        {
            return (data != null && data.GetType().IsSubclassOf(typeof(DataBase)));
        }

        /// <summary>
        /// Called by the RebuildGUI method before updating the GUI's components.
        /// </summary>
        protected override void RebuildGUI()
        {
            DataBase infoPopupData = this.Data as DataBase;

            // Header and sprite are always copied; the description is copied only when its label
            // was resolved in Awake.
            _HighlightImage.sprite = infoPopupData._HighlightedSprite;

            _HeaderLabel.text = infoPopupData._Header;

            if (_DescriptionLabel != null)
            {
                _DescriptionLabel.text = infoPopupData._Description;
            }

            if (_HighlightedLabel != null)
            {
                // Without a source highlight text, the label is cleared instead of keeping text
                // from an earlier popup.
                if (infoPopupData != null && infoPopupData._HighlightText != null)
                {
                    _HighlightedLabel.text = infoPopupData._HighlightText.text;

                    // Mirror the source highlight text's area on the popup's highlighted label.
                    _HighlightedLabel.rectTransform.MirrorTransform(infoPopupData._HighlightText.rectTransform);

                    // Mirror the source highlight text's base properties on the popup's highlighted label.
                    _HighlightedLabel.font = infoPopupData._HighlightText.font;
                    // These settings are copied one by one so the label lays out and wraps its
                    // text the same way as the source.
                    _HighlightedLabel.fontStyle = infoPopupData._HighlightText.fontStyle;
                    _HighlightedLabel.fontSize = infoPopupData._HighlightText.fontSize;
                    _HighlightedLabel.lineSpacing = infoPopupData._HighlightText.lineSpacing;
                    _HighlightedLabel.supportRichText = infoPopupData._HighlightText.supportRichText;
                    _HighlightedLabel.alignment = infoPopupData._HighlightText.alignment;
                    _HighlightedLabel.horizontalOverflow = infoPopupData._HighlightText.horizontalOverflow;
                    _HighlightedLabel.verticalOverflow = infoPopupData._HighlightText.verticalOverflow;
                    _HighlightedLabel.resizeTextForBestFit = infoPopupData._HighlightText.resizeTextForBestFit;
                    _HighlightedLabel.resizeTextMinSize = infoPopupData._HighlightText.resizeTextMinSize;
                    _HighlightedLabel.resizeTextMaxSize = infoPopupData._HighlightText.resizeTextMaxSize;

                    // Mirror the source highlight text's modified properties on the popup's highlighted label.
                    _HighlightedLabel.color = infoPopupData._HighlightText.color;
                    // Colour and material carry the source's tint and any custom rendering over to
                    // the copy.
                    _HighlightedLabel.material = infoPopupData._HighlightText.material;

                    // Mirror the source highlight text's outline, if present (enable state and properties).
                    Outline currentHighlightOutline = infoPopupData._HighlightText.GetComponent<Outline>();
                    // A missing or disabled source outline disables the label's own outline. Its
                    // colour, distance and alpha use are copied only when it ends up enabled.
                    _HighlightedLabelOutline.enabled = (currentHighlightOutline != null) && currentHighlightOutline.enabled;
                    if (_HighlightedLabelOutline.enabled)
                    {
                        _HighlightedLabelOutline.effectColor = currentHighlightOutline.effectColor;
                        _HighlightedLabelOutline.effectDistance = currentHighlightOutline.effectDistance;
                        _HighlightedLabelOutline.useGraphicAlpha = currentHighlightOutline.useGraphicAlpha;
                    }

                    // Mirror the source highlight text's shadow, if present (enable state and properties).
                    Shadow currentHighlightShadow = FindExactShadow(infoPopupData._HighlightText.gameObject);
                    // Searched by exact type because Outline derives from Shadow, and a plain
                    // GetComponent<Shadow> could return the outline instead of the drop shadow.
                    // Same enable-then-copy rule as the outline.
                    _HighlightedLabelShadow.enabled = (currentHighlightShadow != null) && currentHighlightShadow.enabled;
                    if (_HighlightedLabelShadow.enabled)
                    {
                        _HighlightedLabelShadow.effectColor = currentHighlightShadow.effectColor;
                        _HighlightedLabelShadow.effectDistance = currentHighlightShadow.effectDistance;
                        _HighlightedLabelShadow.useGraphicAlpha = currentHighlightShadow.useGraphicAlpha;
                    }
                }
                else
                {
                    // Only the text is reset here; the rect, font and effects keep whatever the
                    // last mirrored source set.
                    _HighlightedLabel.text = string.Empty;
                }
            }
        }

        #endregion GUI controller

        #region MonoBehaviour

        /// <summary>
        /// Calls the base Awake before resolving components, then prepares the label's effects so
        /// they exist before any rebuild touches them.
        /// </summary>
        protected new void Awake()
        {
            base.Awake();

            UpdateComponentsWithID();

            if (_HighlightedLabel != null)
            {
                // Reuses an existing Outline or adds one, so the label always has an outline to
                // toggle.
                _HighlightedLabelOutline = _HighlightedLabel.gameObject.GetOrAddComponent<Outline>();
                // The Outline ensured above is itself a Shadow, so the search must match the exact
                // type. A separate plain Shadow is added when none exists, giving the label its
                // own drop shadow to mirror into.
                _HighlightedLabelShadow = FindExactShadow(_HighlightedLabel.gameObject);
                if (_HighlightedLabelShadow == null)
                {
                    _HighlightedLabelShadow = _HighlightedLabel.gameObject.AddComponent<Shadow>();
                }
            }
        }

        /// <summary>
        /// Returns the game object's plain Shadow component (not a subclass such as Outline), or null if it has none.
        /// </summary>
        private static Shadow FindExactShadow(GameObject target)
        {
            // GetComponents<Shadow> also returns subclasses such as Outline; comparing GetType
            // exactly skips them. The first plain Shadow found is returned.
            foreach (Shadow shadow in target.GetComponents<Shadow>())
            {
                if (shadow.GetType() == typeof(Shadow))
                {
                    return shadow;
                }
            }
            return null;
        }

        #endregion MonoBehaviour

        #endregion Class methods

    }
}
