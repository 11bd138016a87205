using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.Serialization;

namespace Our.UI
{
	/// <summary>
	/// Manages creation and visibility of <see cref="CreditsSection"/> instances. Also controls scrolling of command page.
	/// </summary>
	public class SettingsScreenPageCredits : SettingsScreenPageBase
	{
		/// <summary>
		/// Styles that are used to create credit section instances.
		/// Credit style assigned by <see cref="SectionStyle._StyleName"/> is used specify which style to use if it is assigned in credit configuration file.
		/// </summary>
		[FormerlySerializedAs("_CreditsStyles")]
		[SerializeField] private List<SectionStyle> _CreditSectionsStyles = new List<SectionStyle>();
		/// <summary>
		/// Distance from top and bottom of visible area for credits which defines another area where credit instances will be always created.
		/// </summary>
		[Tooltip("Distance from top and bottom of visible area for credits which defines another area where credit instances will be always created.")]
		[SerializeField] private int _MinEdgeDistance;
		/// <summary>
		/// Contains loaded credit data.
		/// </summary>
		private List<SectionData> _CreditSectionsData = new List<SectionData>();
		/// <summary>
		/// Index of credit section data which instance is created and is on the top.
		/// </summary>
		private int _MinCurrCreatedSectionIndex = int.MaxValue;
		/// <summary>
		/// Index of credit section data which instance is created and is on the bottom.
		/// </summary>
		private int _MaxCurrCreatedSectionIndex = int.MinValue;

		const string TAG = "SettingsScreenPageCredits: ";
		/// <summary>
		/// <see cref="RectTransform"/> component assigned to <see cref="_SectionsParent"/> component.
		/// All credits sections and all space behind them are relative to this rectangle. <see cref="_SectionsParentComponentID"/> is used to assign it.
		/// </summary>
		private RectTransform _SectionsParent;
		/// <summary>
		/// Components ID of <see cref="_SectionsParent"/> component.
		/// </summary>
		[RequiredComponentID(typeof(RectTransform), true)]
		[SerializeField] private string _SectionsParentComponentID = "sections_parent";
		/// <summary>
		/// <see cref="RectTransform"/> component assigned to <see cref="_VisibilityRect"/> component.
		/// This component is used to calculate visible area in which credit sections should be shown.
		/// <see cref="_VisibilityRectComponentID"/> is used to assign it.
		/// </summary>
		private RectTransform _VisibilityRect;
		/// <summary>
		/// Components ID of <see cref="_VisibilityRect"/> component.
		/// </summary>
		[RequiredComponentID(typeof(RectTransform), true)]
		[SerializeField] private string _VisibilityRectComponentID = "visibility_rect";
		/// <summary>
		/// Resrouce name of credits configuration file.
		/// </summary>
		[SerializeField] private string _PathToCreditsResource = "credits/credits";
		/// <summary>
		/// Distance from top and bottom of visible area for credits which defines another area where credit instances will be preloaded (one instance per frame).
		/// </summary>
		[Tooltip("Distance from top and bottom of visible area for credits which defines another area where credit instances will preloaded (one instance per frame).")]
		[SerializeField] private int _PreloadEdgeDistance = 500;
		/// <summary>
		/// Distance from top and bottom of visible area for credits which defines another area where credit instances are allowed to exist.
		/// Instances outside of this area will be removed.
		/// </summary>
		[Tooltip("Distance from top and bottom of visible area for credits which defines another area where credit instances are alllowed to exist. Instances outside of this area will be removed.")]
		[SerializeField] private int _MaxEdgeDistance = 1000;
		/// <summary>
		/// Vertical spacing between credit sections.
		/// </summary>
		[SerializeField] private int _SpacingBetweenCredits = 20;
		/// <summary>
		/// Speed of credit scrolling.
		/// </summary>
		[SerializeField] private float _MovementSpeed = 50.0f;

		private void UpdateComponentsWithID()
		{
			_SectionsParent = NewComponentsWithID.GetRegisteredComponent<RectTransform>(_SectionsParentComponentID);
			_VisibilityRect = NewComponentsWithID.GetRegisteredComponent<RectTransform>(_VisibilityRectComponentID);
		}

		protected void Awake()
		{
			// Component references are resolved before the base Awake runs.
			UpdateComponentsWithID();

			base.Awake();
		}

		protected void OnDrawGizmosSelected()
		{
			// Gizmos are also drawn in the editor outside play mode, when Awake may not have run
			// and the references may still be unassigned.
			if(_VisibilityRect == null)
			{
				UpdateComponentsWithID();
			}

			// Falls back to this object's own transform when no visibility rect is registered, so
			// the gizmo still draws.
			Transform visibilityRect = _VisibilityRect ?? transform;
			RectTransform visibilityRectTr = visibilityRect.GetRectTransform();
			Vector3[] worldCorners = new Vector3[4];
			visibilityRectTr.GetWorldCorners(worldCorners);
			// GetWorldCorners fills the corners clockwise, starting from bottom-left. The names
			// below label them in that fill order.
			Vector3 upperLeftCorner = worldCorners[0];
			Vector3 lowerLeftCorner = worldCorners[1];
			Vector3 lowerRightCorner = worldCorners[2];
			Vector3 upperRightCorner = worldCorners[3];

			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(upperLeftCorner, lowerLeftCorner);
			Gizmos.DrawLine(lowerLeftCorner, lowerRightCorner);
			Gizmos.DrawLine(lowerRightCorner, upperRightCorner);
			Gizmos.DrawLine(upperRightCorner, upperLeftCorner);

			// Unit direction along each vertical edge, from corner 0 towards corner 1 and from
			// corner 3 towards corner 2.
			Vector3 minVisiblePos = lowerLeftCorner - upperLeftCorner;
			Vector3 minVisiblePosNormalized = minVisiblePos.normalized;
			Vector3 maxVisiblePos = lowerRightCorner - upperRightCorner;
			Vector3 maxVisiblePosNormalized = maxVisiblePos.normalized;

			// Distances are in the sections' local units. Scaling them per axis by lossyScale
			// gives world units. For example, 100 units at a y scale of 0.01 draws 1 world unit.
			Vector3 scale = transform.lossyScale;
			Vector3 minVisiblePosOffset = minVisiblePosNormalized * _MinEdgeDistance;
			Vector3 minVisiblePosOffsetScreen = minVisiblePosOffset.SimpleMultiplication(scale);
			Vector3 maxVisiblePosOffset = maxVisiblePosNormalized * _MinEdgeDistance;
			Vector3 maxVisiblePosOffsetScreen = maxVisiblePosOffset.SimpleMultiplication(scale);

			Vector3 upperLeftCornerOffset = lowerLeftCorner + minVisiblePosOffsetScreen;
			Vector3 lowerLeftCornerOffset = lowerRightCorner + maxVisiblePosOffsetScreen;

			Vector3 minVisiblePosPreloadOffset = minVisiblePosNormalized * _PreloadEdgeDistance;
			Vector3 minVisiblePosPreloadOffsetSreen = minVisiblePosPreloadOffset.SimpleMultiplication(scale);
			Vector3 maxVisiblePosPreloadOffset = maxVisiblePosNormalized * _PreloadEdgeDistance;
			Vector3 maxVisiblePosPreloadOffsetScreen = maxVisiblePosPreloadOffset.SimpleMultiplication(scale);

			Vector3 upperLeftCornerPreloadOffset = lowerLeftCorner + minVisiblePosPreloadOffsetSreen;
			Vector3 lowerLeftCornerPreloadOffset = lowerRightCorner + maxVisiblePosPreloadOffsetScreen;

			Vector3 minVisiblePosDestroyOffset = minVisiblePosNormalized * _MaxEdgeDistance;
			Vector3 minVisiblePosDestroyOffsetScreen = minVisiblePosDestroyOffset.SimpleMultiplication(scale);
			Vector3 maxVisiblePosDestroyOffset = maxVisiblePosNormalized * _MaxEdgeDistance;
			Vector3 maxVisiblePosDestroyOffsetScreen = maxVisiblePosDestroyOffset.SimpleMultiplication(scale);

			Vector3 upperLeftCornerDestroyOffset = lowerLeftCorner + minVisiblePosDestroyOffsetScreen;
			Vector3 lowerLeftCornerDestroyOffset = lowerRightCorner + maxVisiblePosDestroyOffsetScreen;

			// The bands are nested: green reaches _MinEdgeDistance, blue starts there and reaches
			// _PreloadEdgeDistance, and red continues to _MaxEdgeDistance.
			Gizmos.color = Color.green;
			Gizmos.DrawLine(lowerLeftCorner, upperLeftCornerOffset);
			Gizmos.DrawLine(lowerRightCorner, lowerLeftCornerOffset);
			Gizmos.DrawLine(upperLeftCornerOffset, lowerLeftCornerOffset);

			Gizmos.color = Color.blue;
			Gizmos.DrawLine(upperLeftCornerOffset, upperLeftCornerPreloadOffset);
			Gizmos.DrawLine(lowerLeftCornerOffset, lowerLeftCornerPreloadOffset);
			Gizmos.DrawLine(upperLeftCornerPreloadOffset, lowerLeftCornerPreloadOffset);

			Gizmos.color = Color.red;
			Gizmos.DrawLine(upperLeftCornerPreloadOffset, upperLeftCornerDestroyOffset);
			Gizmos.DrawLine(lowerLeftCornerPreloadOffset, lowerLeftCornerDestroyOffset);
			Gizmos.DrawLine(upperLeftCornerDestroyOffset, lowerLeftCornerDestroyOffset);

			// The same three bands mirrored on the opposite edge of the visibility rect.
			Vector3 upperRightCornerOffset = upperLeftCorner - minVisiblePosOffsetScreen;
			Vector3 lowerRightCornerOffset = upperRightCorner - maxVisiblePosOffsetScreen;

			Vector3 upperRightCornerPreloadOffset = upperLeftCorner - minVisiblePosPreloadOffsetSreen;
			Vector3 lowerRightCornerPreloadOffset = upperRightCorner - maxVisiblePosPreloadOffsetScreen;

			Vector3 upperRightCornerDestroyOffset = upperLeftCorner - minVisiblePosDestroyOffsetScreen;
			Vector3 lowerRightCornerDestroyOffset = upperRightCorner - maxVisiblePosDestroyOffsetScreen;

			Gizmos.color = Color.green;
			Gizmos.DrawLine(upperLeftCorner, upperRightCornerOffset);
			Gizmos.DrawLine(upperRightCorner, lowerRightCornerOffset);
			Gizmos.DrawLine(upperRightCornerOffset, lowerRightCornerOffset);

			Gizmos.color = Color.blue;
			Gizmos.DrawLine(upperRightCornerOffset, upperRightCornerPreloadOffset);
			Gizmos.DrawLine(lowerRightCornerOffset, lowerRightCornerPreloadOffset);
			Gizmos.DrawLine(upperRightCornerPreloadOffset, lowerRightCornerPreloadOffset);

			Gizmos.color = Color.red;
			Gizmos.DrawLine(upperRightCornerPreloadOffset, upperRightCornerDestroyOffset);
			Gizmos.DrawLine(lowerRightCornerPreloadOffset, lowerRightCornerDestroyOffset);
			Gizmos.DrawLine(upperRightCornerDestroyOffset, lowerRightCornerDestroyOffset);
		}

		protected void Update()
		{
			// Scrolls the sections parent upward. For example, at 50 units per second and 60
			// frames per second it moves about 0.83 units per frame.
			Vector3 pos = _SectionsParent.localPosition;
			pos.y += Time.deltaTime * _MovementSpeed;
			_SectionsParent.localPosition = pos;

			// The bottom-most created section, including spacing, is already above the visible
			// area, so every section has scrolled past. The credits restart from the first
			// section.
			if(CalcMinYOfBottmCreatedSection() - _SpacingBetweenCredits > CalcMaxVisiblePosY())
			{
				CreateFirstCreditSection();
			}

			// The top-most created section is entirely below the visible area, so the window
			// restarts from the last section above the view.
			if(CalcMaxYOfTopCreatedSection() + _SpacingBetweenCredits < CalcMinVisiblePosY())
			{
				CreateLastCreditSection();
			}

			// Runs after any restart, so creation and removal use the current scroll position.
			UpdateCreditSectionInstances();
		}

		public override void OnBackButtonClicked()
		{
			base.OnBackButtonClicked();

			OpenPage<SettingsScreenPageMain>();
		}

		protected override void OnPageOpened()
		{
			base.OnPageOpened();

			// CreateFirstCreditSection indexes entry 0, so at least one section must load from the
			// file.
			LoadCredits();
			CreateFirstCreditSection();
		}

		protected override void OnPageClosed()
		{
			base.OnPageClosed();

			DestroyAllCreditsData();

			// clears unused resources
			GameController.Get().ClearUnusedAssets();
		}

		/// <summary>
		/// Loads credits from configuration file.
		/// </summary>
		private void LoadCredits()
		{
			// Reopening the page deactivates the old instances and discards the old data before
			// reloading.
			if(!_CreditSectionsData.IsEmptyOrNull())
			{
				RemoveCreditsInstances();
				_CreditSectionsData = new List<SectionData>();
			}

			TextAsset memberCreditsAsset = Resources.Load<TextAsset>(_PathToCreditsResource);
			XmlDocument memberCreditsDoc = new XmlDocument();
			// With no resolver, external DTDs and entities in the file are not fetched.
			memberCreditsDoc.XmlResolver = null;
			memberCreditsDoc.LoadXml(memberCreditsAsset.text);
			// The text has already been parsed into the XmlDocument, so the asset can be unloaded
			// here.
			Resources.UnloadAsset(memberCreditsAsset);
			// The root element must be named "credits". Its child elements become sections, in
			// file order.
			XmlNode credits = memberCreditsDoc.SelectSingleNode("credits");
			foreach(XmlNode node in credits)
			{
				// Comments, whitespace and text nodes are skipped. Only elements become sections.
				XmlElement element = node as XmlElement;
				if(element != null)
				{
					string styleName = element.GetAttribute("style");
					SectionStyle style = FindSectionStyle(styleName);

					// An element whose style is missing, unknown or has no prefab is logged and
					// left out, and the remaining sections keep their order.
					if(style == null)
					{
						Debug.LogError(TAG + "Style \"{0}\" is not configured!".Format_(styleName), this);
						continue;
					}

					SectionData sectionData = new SectionData();
					sectionData._StyleName = styleName;
					sectionData._SectionXmlData = element;
					sectionData._Style = style;

					_CreditSectionsData.Add(sectionData);
				}
			}
		}

		[ContextMenu("Destoy all credits data")]
		private void DestroyAllCreditsData()
		{
			// Instances are detached through the data list before the pooled objects are destroyed
			// and the list is replaced.
			RemoveCreditsInstances();
			DestroyCreditSectionInstances();
			_CreditSectionsData = new List<SectionData>();
		}

		/// <summary>
		/// Removes all credit instances.
		/// </summary>
		private void RemoveCreditsInstances()
		{
			for(int i = 0; i < _CreditSectionsData.Count; ++i)
			{
				RemoveCreditsSectionInstance(_CreditSectionsData[i]);
			}

			// The sentinel values mean that no section is currently created.
			ResetSectionScrollPosition();
			_MinCurrCreatedSectionIndex = int.MaxValue;
			_MaxCurrCreatedSectionIndex = int.MinValue;
		}

		/// <summary>
		/// Destroys all credit instances.
		/// </summary>
		private void DestroyCreditSectionInstances()
		{
			for(int i = 0; i < _CreditSectionsStyles.Count; ++i)
			{
				SectionStyle style = _CreditSectionsStyles[i];
				style._Instances.ForEach(delegate(CreditsSection instance)
				{
					// Destroy is deferred and meant for play mode. Context menu calls in edit mode
					// need DestroyImmediate.
					if(Application.isPlaying)
					{
						Destroy(instance.gameObject);
					}
					else
					{
						DestroyImmediate(instance.gameObject);
					}
				});

				style._Instances.Clear();
			}
		}

		private void RemoveCreditsSectionInstance(SectionData sectionData)
		{
			if(sectionData._Instance != null)
			{
				// The deactivated object stays in its style's _Instances pool, and CreateSection
				// reuses inactive objects.
				sectionData._Instance.gameObject.SetActive(false);
				sectionData._Instance = null;
			}
		}

		[ContextMenu("Create first credit section")]
		private void CreateFirstCreditSection()
		{
			// The window is rebuilt from scratch, and scroll y returns to 0 so section positions
			// start from a known parent offset.
			RemoveCreditsInstances();
			ResetSectionScrollPosition();
			CreditsSection section = CreateSection(_CreditSectionsData[0]);
			// Forces layout so the new section's rect has its real size before it is anchored.
			Canvas.ForceUpdateCanvases();
			// The section's top sits spacing below the visible bottom, so it scrolls in from
			// below.
			AnchorSectionToTop(section, CalcMinVisiblePosY() - _SpacingBetweenCredits);

			_MinCurrCreatedSectionIndex = 0;
			_MaxCurrCreatedSectionIndex = 0;
		}

		[ContextMenu("Create last credit section")]
		private void CreateLastCreditSection()
		{
			RemoveCreditsInstances();
			ResetSectionScrollPosition();
			CreditsSection section = CreateSection(_CreditSectionsData.Last());
			Canvas.ForceUpdateCanvases();
			// The section's bottom sits spacing above the visible top.
			AnchorSectionToBottom(section, CalcMaxVisiblePosY() + _SpacingBetweenCredits);

			_MinCurrCreatedSectionIndex = _CreditSectionsData.Count - 1;
			_MaxCurrCreatedSectionIndex = _CreditSectionsData.Count - 1;
		}

		[ContextMenu("Create all credit sections")]
		private void CreateAllCreditSections()
		{
			CreateFirstCreditSection();
			// After CreateFirstCreditSection the top index is 0, so every remaining section is
			// added at the bottom.
			while(_MinCurrCreatedSectionIndex > 0)
			{
				AddSectionToTop();
			}

			while(_MaxCurrCreatedSectionIndex < _CreditSectionsData.Count - 1)
			{
				AddSectionToBottom();
			}
		}

		[ContextMenu("Update credit section instances")]
		private void UpdateCreditSectionInstances()
		{
			// Preloading runs only when no visible section was needed this frame. This keeps
			// instantiation spread over frames.
			if(!UpdateVisibleSectionInstances())
			{
				UpdatePreloadedSectionInstances();
			}

			// Culling runs after creation, so sections added this frame are tested too.
			UpdateSectionInstancesToDestroy();
		}

		/// <summary>
		/// Creates credit instances which are visible on the screen.
		/// </summary>
		/// <returns>True if any credit instance was created.</returns>
		private bool UpdateVisibleSectionInstances()
		{
			// Y grows upward in parent space. topEdge lies above the view and bottomEdge below it.
			float bottomEdge = CalcMinVisiblePosY() - _MinEdgeDistance;
			float topEdge = CalcMaxVisiblePosY() + _MinEdgeDistance;

			bool sectionCreated = false;

			// Sections are added above while the top section's upper edge has not reached topEdge,
			// stopping at section 0.
			while(_MinCurrCreatedSectionIndex > 0 &&
				   CalcMaxYOfTopCreatedSection() < topEdge)
			{
				AddSectionToTop();
				sectionCreated = true;
			}

			while(_MaxCurrCreatedSectionIndex < _CreditSectionsData.Count - 1 &&
				   CalcMinYOfBottmCreatedSection() > bottomEdge)
			{
				AddSectionToBottom();
				sectionCreated = true;
			}

			return sectionCreated;
		}

		/// <summary>
		/// Creates credit instances which are "one frame" away from showing on the screen.
		/// </summary>
		private void UpdatePreloadedSectionInstances()
		{
			float bottomEdge = CalcMinVisiblePosY() - _PreloadEdgeDistance;
			float topEdge = CalcMaxVisiblePosY() + _PreloadEdgeDistance;

			bool sectionCreated = false;

			// sectionCreated is shared by both loops, so at most one section is preloaded per
			// frame.
			while(!sectionCreated &&
				   _MinCurrCreatedSectionIndex > 0 &&
				   CalcMaxYOfTopCreatedSection() < topEdge)
			{
				AddSectionToTop();
				sectionCreated = true;
			}

			while(!sectionCreated &&
				   _MaxCurrCreatedSectionIndex < _CreditSectionsData.Count - 1 &&
				   CalcMinYOfBottmCreatedSection() > bottomEdge)
			{
				AddSectionToBottom();
				sectionCreated = true;
			}
		}

		/// <summary>
		/// Removes credit instances which lie outside of area defined by <see cref="_MaxEdgeDistance"/>.
		/// </summary>
		private void UpdateSectionInstancesToDestroy()
		{
			float bottomEdge = CalcMinVisiblePosY() - _MaxEdgeDistance;
			float topEdge = CalcMaxVisiblePosY() + _MaxEdgeDistance;

			// Each loop stops while one section remains, because the Calc helpers and the Update
			// checks read the top and bottom created instances.
			while(_MinCurrCreatedSectionIndex < _MaxCurrCreatedSectionIndex &&
				   CalcMinYOfTopCreatedSection() > topEdge)
			{
				RemoveSectionFromTop();
			}

			while(_MaxCurrCreatedSectionIndex > _MinCurrCreatedSectionIndex &&
				   CalcMaxYOfBottmCreatedSection() < bottomEdge)
			{
				RemoveSectionFromBottom();
			}
		}

		/// <summary>
		/// Creates and adds credit instance on top.
		/// </summary>
		private void AddSectionToTop()
		{
			int newSectionIndex = _MinCurrCreatedSectionIndex - 1;
			// The current top instance is read before the new section is created and becomes the
			// anchor.
			CreditsSection bottomTopSection = _CreditSectionsData[_MinCurrCreatedSectionIndex]._Instance;
			CreditsSection section = CreateSection(_CreditSectionsData[newSectionIndex]);
			Canvas.ForceUpdateCanvases();
			AnchorSectionToBottom(section, bottomTopSection);

			_MinCurrCreatedSectionIndex = newSectionIndex;
		}

		/// <summary>
		/// Creates and adds credit instance to bottom.
		/// </summary>
		private void AddSectionToBottom()
		{
			int newSectionIndex = _MaxCurrCreatedSectionIndex + 1;
			CreditsSection topBottomSection = _CreditSectionsData[_MaxCurrCreatedSectionIndex]._Instance;
			CreditsSection section = CreateSection(_CreditSectionsData[newSectionIndex]);
			Canvas.ForceUpdateCanvases();
			AnchorSectionToTop(section, topBottomSection);

			_MaxCurrCreatedSectionIndex = newSectionIndex;
		}

		/// <summary>
		/// Removes credit instance from top.
		/// </summary>
		private void RemoveSectionFromTop()
		{
			RemoveCreditsSectionInstance(_CreditSectionsData[_MinCurrCreatedSectionIndex]);
			++_MinCurrCreatedSectionIndex;
		}

		/// <summary>
		/// Removes credit instance from bottom.
		/// </summary>
		private void RemoveSectionFromBottom()
		{
			RemoveCreditsSectionInstance(_CreditSectionsData[_MaxCurrCreatedSectionIndex]);
			--_MaxCurrCreatedSectionIndex;
		}

		/// <summary>
		/// Creates or reassignes credit section instance.
		/// </summary>
		private CreditsSection CreateSection(SectionData sectionData)
		{
			RemoveCreditsSectionInstance(sectionData);

			sectionData._Style._Instances.RemoveAll(i => i == null);
			CreditsSection section = sectionData._Style._Instances.Find(i => !i.gameObject.activeSelf);

			if(section == null)
			{
				// worldPositionStays false keeps the prefab's local layout under the sections
				// parent.
				section = (OurPrefabUtils.Instatiate(sectionData._Style._SectionPrefab.gameObject) as GameObject).GetComponent<CreditsSection>();
				section.transform.SetParent(_SectionsParent, false);
				sectionData._Style._Instances.Add(section);
			}

			section.gameObject.SetActive(true);

			// Reused instances still hold previous content, so every section is reinitialized with
			// its own XML and the parent width.
			section.Initialize(sectionData._SectionXmlData, _SectionsParent.rect.width);
			sectionData._Instance = section;

			return section;
		}

		/// <summary>
		/// Moves credit section instance so that it is fits after param specified credit instance and there is no gap.
		/// </summary>
		private void AnchorSectionToTop(CreditsSection bottomSection, CreditsSection topAnchorSection)
		{
			// For example, an anchor with yMin -300 and spacing 20 puts the new section's top at
			// -320.
			float topPosition = topAnchorSection.RectTransform.GetRectInParent().yMin - _SpacingBetweenCredits;
			AnchorSectionToTop(bottomSection, topPosition);
		}

		/// <summary>
		/// Moves credit section instance so that it is fits before param specified credit instance and there is no gap.
		/// </summary>
		private void AnchorSectionToBottom(CreditsSection topSection, CreditsSection bottomAnchorSection)
		{
			float bottomPosition = bottomAnchorSection.RectTransform.GetRectInParent().yMax + _SpacingBetweenCredits;
			AnchorSectionToBottom(topSection, bottomPosition);
		}

		/// <summary>
		/// Moves credit section instance so that it is fits after topPosition.
		/// </summary>
		private void AnchorSectionToTop(CreditsSection section, float topPosition)
		{
			Rect sectionRect = section.RectTransform.GetRectInParent();

			// For example, a section with yMax 50 and topPosition -320 moves by -370.
			float spacingJump = topPosition - sectionRect.yMax;
			section.RectTransform.localPosition += new Vector3(0.0f, spacingJump, 0.0f);
		}

		/// <summary>
		/// Moves credit section instance so that it is fits before bottomPosition.
		/// </summary>
		private void AnchorSectionToBottom(CreditsSection section, float bottomPosition)
		{
			Rect sectionRect = section.RectTransform.GetRectInParent();

			float spacingJump = bottomPosition - sectionRect.yMin;
			section.RectTransform.localPosition += new Vector3(0.0f, spacingJump, 0.0f);
		}

		/// <summary>
		/// Finds section style by name.
		/// </summary>
		private SectionStyle FindSectionStyle(string styleName)
		{
			SectionStyle sectionStyle = null;
			// An empty or missing style attribute finds no style.
			if(!styleName.IsEmptyOrNull())
			{
				// A style also needs a prefab to match. With duplicate names, the first configured
				// match wins.
				sectionStyle = _CreditSectionsStyles.Find(s => s._StyleName == styleName && s._SectionPrefab != null);
			}

			return sectionStyle;
		}

		private void ResetSectionScrollPosition()
		{
			Vector3 pos = _SectionsParent.localPosition;
			// Only y is reset. The x and z of the parent are kept.
			pos.y = 0;
			_SectionsParent.localPosition = pos;
		}

		/// <summary>
		/// Calculates the lowest Y position of bottom created section in sections parent.
		/// </summary>
		private float CalcMinYOfBottmCreatedSection()
		{
			// Logs and returns 0 when the bottom index is past the end of the data.
			if(_MaxCurrCreatedSectionIndex >= _CreditSectionsData.Count)
			{
				Debug.LogError("SettingsScreenPageCredits: Index out of range!");
				return 0.0f;
			}

			return _CreditSectionsData[_MaxCurrCreatedSectionIndex]._Instance.RectTransform.GetRectInParent().yMin;
		}

		private float CalcMaxYOfBottmCreatedSection()
		{
			if(_MaxCurrCreatedSectionIndex >= _CreditSectionsData.Count)
			{
				Debug.LogError("SettingsScreenPageCredits: Index out of range!");
				return 0.0f;
			}

			return _CreditSectionsData[_MaxCurrCreatedSectionIndex]._Instance.RectTransform.GetRectInParent().yMax;
		}

		private float CalcMinYOfTopCreatedSection()
		{
			return _CreditSectionsData[_MinCurrCreatedSectionIndex]._Instance.RectTransform.GetRectInParent().yMin;
		}

		private float CalcMaxYOfTopCreatedSection()
		{
			return _CreditSectionsData[_MinCurrCreatedSectionIndex]._Instance.RectTransform.GetRectInParent().yMax;
		}

		/// <summary>
		/// Calculates the lower most Y point of visibility rect relative to credit sections parent.
		/// </summary>
		private float CalcMinVisiblePosY()
		{
			// The visibility rect's bottom corner is mapped through world space into parent space,
			// so it is comparable with section rects. As the parent scrolls up, this value falls.
			Vector3 minVisibleRectPoint = _VisibilityRect.rect.min;
			minVisibleRectPoint = _SectionsParent.InverseTransformPoint(_VisibilityRect.TransformPoint(minVisibleRectPoint));
			return minVisibleRectPoint.y;
		}

		/// <summary>
		/// Calculates the upper most Y point of visibility rect relative to credit sections parent.
		/// </summary>
		private float CalcMaxVisiblePosY()
		{
			Vector3 maxVisibleRectPoint = _VisibilityRect.rect.max;
			maxVisibleRectPoint = _SectionsParent.InverseTransformPoint(_VisibilityRect.TransformPoint(maxVisibleRectPoint));
			return maxVisibleRectPoint.y;
		}

		/// <summary>
		/// Signle credit section data.
		/// </summary>
		private class SectionData
		{
			/// <summary>
			/// Name of style assigned in credit configuration file.
			/// </summary>
			public string _StyleName;

			/// <summary>
			/// Credit configuration data.
			/// </summary>
			public XmlElement _SectionXmlData;

			/// <summary>
			/// Style assigned to this specific credit.
			/// </summary>
			public SectionStyle _Style;

			/// <summary>
			/// Credit instance.
			/// </summary>
			public CreditsSection _Instance;
		}

		/// <summary>
		/// Credit style data.
		/// </summary>
		[System.Serializable]
		private class SectionStyle
		{
			/// <summary>
			/// Prefab used to create credit instance.
			/// </summary>
			[SerializeField]
			public CreditsSection _SectionPrefab;

			/// <summary>
			/// Name of this style referenced in credit configuration file.
			/// </summary>
			[SerializeField]
			public string _StyleName = string.Empty;

			/// <summary>
			/// Instances created by this style.
			/// </summary>
			[System.NonSerialized]
			public List<CreditsSection> _Instances = new List<CreditsSection>();
		}
	}
}
