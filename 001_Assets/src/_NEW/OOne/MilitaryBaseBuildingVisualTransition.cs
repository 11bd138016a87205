/*
 * Cross-fades a building from an old visual to a new one. RestartTransition activates both
 * visuals, collects their sprite renderers, spawns an optional particle effect and then starts the
 * base transition. Each base step calls UpdateTransition, which sets new sprites to the curve
 * value and old sprites to one minus it. When the transition finishes, the old visual is hidden,
 * its sprites return to full alpha, and both lists are emptied.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our
{
	public class MilitaryBaseBuildingVisualTransition : TutorialUITransitionsBase
	{
		private const string TAG = "MilitaryBaseBuildingVisualTransition: ";

		[SerializeField]
		protected GameObject _TransitionEffectParticles;

		private GameObject _OldVisual;

		private List<SpriteRenderer> _OldVisualSprites = new List<SpriteRenderer>();
		private List<SpriteRenderer> _NewVisualSprites = new List<SpriteRenderer>();

		void Awake()
		{
			this.enabled = false;
		}

		public void RestartTransition(GameObject oldVisual, GameObject newVisual)
		{
			oldVisual.SetActive(true);
			newVisual.SetActive(true);

			GatherSpriteRenderers(oldVisual, _OldVisualSprites);
			GatherSpriteRenderers(newVisual, _NewVisualSprites);

			if(_TransitionEffectParticles != null)
			{
				EffectsManager.Get().SpawnParticleEffect(_TransitionEffectParticles, transform.position, Quaternion.identity);
			}

			_OldVisual = oldVisual;

			base.RestartTransition();
		}

		protected override void UpdateTransition()
		{
			float moveT = _MoveFunction.Evaluate(_NormalizedPosition);

			// For a curve value of 0.3, old sprites get alpha 0.7 and new sprites 0.3, so the two
			// always sum to 1.
			float prevT = 1 - moveT;

			SetAlpha(_OldVisualSprites, prevT);
			SetAlpha(_NewVisualSprites, moveT);
		}

		protected override void OnTransitionFinishedInternal()
		{
			_OldVisual.SetActive(false);
			SetAlpha(_OldVisualSprites, 1);
			_OldVisualSprites.Clear();
			_NewVisualSprites.Clear();
		}

		private void SetAlpha(List<SpriteRenderer> renderers, float val)
		{
			Color col = new Color();
			foreach(SpriteRenderer r in renderers)
			{
				col = r.color;
				col.a = val;
				r.color = col;
			}
		}

		private void GatherSpriteRenderers(GameObject root, List<SpriteRenderer> renderers)
		{
			renderers.Clear();
			// Fills the cleared list in place, so the same list objects are reused across
			// transitions.
			root.GetComponentsInChildren<SpriteRenderer>(renderers);
		}
	}
}
