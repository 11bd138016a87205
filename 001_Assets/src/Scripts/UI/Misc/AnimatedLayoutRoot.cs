/*
 * Keeps a layout-driven copy of each child so children can animate into place instead of snapping.
 * Each child is moved under a separate parent container, and an empty "ghost" RectTransform is
 * left under the root, where any layout on the root positions it. A tween component on each child
 * then moves the child toward its ghost's rect. UpdateChildList rebuilds the pairing whenever
 * children change under the root or under the container. It is triggered from Awake, OnEnable, the
 * root's own child-change message and the container's callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our {
	public class AnimatedLayoutRoot : MonoBehaviour
	{
		#region Consts

		private const string TAG = "AnimatedLayoutRoot: ";

		#endregion

		#region Nested types

		private class ChildData
		{
			public RectTransform _Child;
			public RectTransform _ChildGhost;
		}

		#endregion


		#region Inspector variables

		[Tooltip("Rect transform to be used as real child parent. If it's empty, it will be created automatically.")]
		[SerializeField]
		private RectTransform _ChildParent;

		#endregion
		

		#region Member variables
		
		private List<ChildData> _Children = new List<ChildData>();
		private bool _IsUpdatingChildren;
		
		#endregion
		

		#region Protected methods

		protected void Awake() {

			//Ensure that proper data is there
			UpdateChildList();

			// UpdateChildList has already run at this point, so _ChildParent exists even when none
			// was assigned in the Inspector. This subscription makes children added directly under
			// the container trigger a rebuild too.
			_ChildParent.gameObject.GetOrAddComponent<AnimatedLayoutChildrenContainer>()._OnUpdateAnimatedLayout += 
				
				delegate(Transform t) {
					
					UpdateChildList();
				};
		}

		protected void OnEnable() {
			
			UpdateChildList();
		}
		
		protected void OnTransformChildrenChanged()
		{
			UpdateChildList();
		}
		
		private void UpdateChildList()
		{
			// A rebuild reparents and reorders transforms, which raises OnTransformChildrenChanged
			// and the container callback again. While the flag is set, those nested calls do
			// nothing, and the finally block clears it even if a step throws.
			if (!_IsUpdatingChildren) 
			{
				_IsUpdatingChildren = true;

				try 
				{
					UpdateChildParent();
					
					ClearChildren();
					// Children placed under the root are moved into the container. Children placed
					// straight into the container are picked up as well. Ghosts and the container
					// itself are skipped because IsChildWithoutGhost rejects them.
					AddChildData(transform);
					AddChildData(_ChildParent);
					
					//Update child ghost active with its parent
					_Children.ForEach(
						delegate(ChildData ch) {

							// A ghost mirrors its child's own active flag, so a hidden child also
							// drops its slot from the root's layout.
							ch._ChildGhost.gameObject.SetActive(ch._Child.gameObject.activeSelf);
						}
					);

					UpdateChildSiblingIndexes();

					//Rebuild will look like glitchy, but only one frame fast (even when it is used with a dirty coroutine)
					Canvas.ForceUpdateCanvases();
					LayoutRebuilder.MarkLayoutForRebuild (_ChildParent);	
				}
				finally 
				{
					_IsUpdatingChildren = false;
				}
			}
		}
		
		private void UpdateChildParent()
		{
			// The auto-created container fills the root and has ignoreLayout set. A layout group
			// on the root therefore arranges only the ghosts and leaves the container alone.
			if (_ChildParent == null) {
				
				GameObject ob = new GameObject("children list");
				
				ob.layer = gameObject.layer;
				
				_ChildParent = ob.GetOrAddComponent<RectTransform>();
				
				LayoutElement layoutElem = ob.GetOrAddComponent<LayoutElement>();
				layoutElem.ignoreLayout = true;
				
				_ChildParent.SetParent(transform, false);
				
				_ChildParent.SetAnchorsToFillParent();
			}
			
			if (_ChildParent.parent == transform) {
				
				//Childparent must be last sibling
				int targetSI = _ChildParent.parent.childCount - 1;
				
				if (_ChildParent.GetSiblingIndex() != targetSI) {
					
					_ChildParent.SetSiblingIndex(targetSI);
				}
			}
		}
		
		private void ClearChildren()
		{			
			int invalidIndex = 0;
			
			// Each pass removes at most one invalid entry and destroys its ghost. The search is
			// repeated from the start until nothing invalid is left, so indexes never shift under
			// a running search.
			while (invalidIndex.IsValidIndex()) {
				
				invalidIndex = _Children.FindIndex(childData => !IsValidChildData(childData));
				
				if (invalidIndex.IsValidIndex()) {

					ChildData chData = _Children[invalidIndex];

					if (chData._ChildGhost != null) {

						chData._ChildGhost.SetParent(null, false);
						Destroy(chData._ChildGhost.gameObject);
					}

					_Children.RemoveAt(invalidIndex);
				}
			}
		}
		
		private bool IsValidChildData(ChildData childData)
		{
			// An entry stays valid only while both transforms exist and the child still sits
			// directly under the container. If a child is moved elsewhere, its ghost is dropped,
			// but the child itself is not moved back.
			return childData._Child != null && 
					childData._ChildGhost != null && 
					childData._Child.parent == _ChildParent;
		}
		
		private void AddChildData(Transform childParent)
		{
			int i = 0;

			// i advances only when a child is skipped. A processed child either leaves this parent
			// or is found in _Children on the retry, so the loop always moves forward.
			while (i < childParent.childCount) {
				
				RectTransform child = childParent.GetChild(i).GetRectTransform();
				
				if (IsChildWithoutGhost(child)) {
					
					GameObject childGhostOb = new GameObject("{0} (ghost)".Format_(child.name));
					childGhostOb.layer = child.gameObject.layer;
					
					ChildData newData = new ChildData();
					
					newData._Child = child;
					
					newData._ChildGhost = childGhostOb.GetOrAddComponent<RectTransform>();
					newData._ChildGhost.gameObject.GetOrAddComponent<MarkTransformChangedOnRectChange>();

                    MirrorLayoutElement mirrorLayoutElem = newData._ChildGhost.gameObject.GetOrAddComponent<MirrorLayoutElement>();
					mirrorLayoutElem.MirroredTransform = child;
					
					AutoTransformToRectTransitionBase tweenDriver = child.gameObject.GetComponent<AutoTransformToRectTransitionBase>();
					
					if (tweenDriver == null) {

						// A child without a transition component gets a spring transition. Its
						// destination is the ghost, so the child follows the ghost wherever the
						// layout puts it.
						tweenDriver = child.gameObject.GetOrAddComponent<SpringAutoTransformToRectTransition>();
					}
					
					tweenDriver.TweenDestination = newData._ChildGhost;
                    
					child.SetParent(_ChildParent, false);
					
					// The ghost takes the child's place under the root. It copies the child's
					// metrics but sits at local position zero until the layout places it.
					newData._ChildGhost.SetParent(transform, false);
					
					//Now ghost reflects actual component transform metrics
					newData._ChildGhost.MirrorTransform(child);
					
					//Ghost element is now fixed to root
					newData._ChildGhost.localPosition = Vector3.zero;
					
					//Register child data and now tween will run
					_Children.Add(newData);
				}
				else {
					
					i++;
				}
			}
		}
		
		private bool IsChildWithoutGhost(Transform child)
		{		
			bool childFoundInGhosts = _Children.Find(d => d._ChildGhost == child) != null;
			bool childFoundInActual = _Children.Find(d => d._Child == child) != null;
			
			return child != _ChildParent && !childFoundInGhosts && !childFoundInActual;
		}

		private void UpdateChildSiblingIndexes()
		{
			//Ensure that ghosts sibling indexes are the same as their parent components
			_Children.Sort((a, b) => a._Child.GetSiblingIndex() - b._Child.GetSiblingIndex());

			for (int i = 0; i < _Children.Count; i++) {

				ChildData child = _Children[i];
				
				if (child._ChildGhost.GetSiblingIndex() != i) {
					
					child._ChildGhost.SetSiblingIndex (i);
				}
			}
		}

		#endregion
	}
}
