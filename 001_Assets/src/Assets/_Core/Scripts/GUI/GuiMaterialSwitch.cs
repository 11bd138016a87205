/*
 * Applies one material or color to a list of UI graphics. The list is set in the inspector or
 * filled by the context-menu scans: every MaskableGraphic child, or only Image children, inactive
 * ones included. Null entries and graphics that already have the value are skipped. Text elements
 * keep their material unless _ChangeTextMaterial is set. The grayscale subclass applies one of its
 * two serialized materials.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Our.UI
{
	public class		GuiGrayscaleMaterialSwitch : GuiMaterialSwitch
	{
		private const string	TAG = "GuiGrayscaleMaterialSwitch: ";

		[SerializeField] private Material	_DefaultMaterial;
		[SerializeField] private Material	_GrayscaleMaterial;

		[ContextMenu("Set default material")]
		public void		SetDefaultMaterial()
		{
			this.SetMaterial(_DefaultMaterial);
		}

		[ContextMenu("Set grayscale material")]
		public void		SetGrayscaleMaterial()
		{
			this.SetMaterial(_GrayscaleMaterial);
		}
	}

	public class	GuiMaterialSwitch	: MonoBehaviour
	{
		private const string			TAG = "GuiMaterialSwitch: ";

		[SerializeField] public bool			_ChangeTextMaterial	= false;
		[SerializeField] public List<MaskableGraphic>	_GraphicElements	= new List<MaskableGraphic>();

		[ContextMenu("Scan for all graphic")]
		public void		ScanForAllGraphic()
		{
			_GraphicElements.Clear();
			// The list overload fills _GraphicElements in place, which is why it is cleared first.
			this.gameObject.GetComponentsInChildren<MaskableGraphic>(true, _GraphicElements);
		}

		[ContextMenu("Scan for images")]
		public void		ScanForImages()
		{
			_GraphicElements.Clear();
			_GraphicElements.AddRange(this.gameObject.GetComponentsInChildren<Image>(true));
		}

		public void		SetMaterial(Material material)
		{
			_GraphicElements.ForEach(delegate(MaskableGraphic g) { this.SetMaterial(g, material); });
		}

		public void		SetColor(Color color)
		{
			_GraphicElements.ForEach(delegate(MaskableGraphic g) { this.SetColor(g, color); });
		}


		private void SetMaterial(MaskableGraphic graphic, Material material)
		{
			if (graphic != null && graphic.material != material)
			{
				// A graphic that is not a Text always gets the material; a Text gets it only when
				// the flag is set.
				if (_ChangeTextMaterial == true || (graphic as Text) == null)
				{
					graphic.material = material;
				}
			}
		}

		private void SetColor(MaskableGraphic graphic, Color color)
		{
			if (graphic != null && graphic.color != color)
			{
				graphic.color = color;
			}
		}
	}
}
