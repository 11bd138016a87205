/*
 * Draws a debug IMGUI panel with a button that initializes IAPManager and one button per
 * configured SKU that starts a purchase and logs the outcome. Buttons fill two columns per row,
 * and the counters restart on every OnGUI pass.
 */
using UnityEngine;

namespace Our
{
public class IAPTester : MonoBehaviour
{
	private const string TAG = "IAPTester: ";
	
	public const float _XOffset		= 10f;
	public const float _YOffset		= 10f;
	
	public const int _SmallScreenSize = 800;
	public const int _LargeScreenSize = 34;
	public const int _SmallFontSize	= 24;
	public const int _LargeWidth = 380;
	public const int _SmallWidth = 160;
	public const int _LargeHeight = 100;
	public const int _SmallHeight = 40;
	
	public string[] _TestProductSKU;

	private int _Column;
	private int _Row;

	void Start()
	{
	}
	
	void OnGUI()
	{
		_Column = 0;
		_Row = 0;
		
		if (Button("Initialize IAPs"))
		{
			IAPManager.Initialize();
		}

		foreach (string productSKU in _TestProductSKU) {
			if(Button(productSKU))
			{
				IAPManager.Purchase(productSKU, PurchaseResult);// Do not parentheses, just to create the reference
			}
		}
	}

	private void PurchaseResult(string sku, IAPClientInterface.PurchaseProcessResult result)
	{
		Debug.Log(TAG + "Result: " + result);
	}
	
	private bool Button(string text)
	{
		
		// Each button is half the screen wide less 20. The small height applies only when both
		// sides are under 800, so a 1080x1920 screen gets 520 by 100.
		float width = Screen.width / 2f - 20f;
		float height = Screen.width < _SmallScreenSize && Screen.height < _SmallScreenSize ? _SmallHeight : _LargeHeight;
		// Column 0 starts at x 10 and column 1 at 10 + 20 + width; each row moves down by 10 plus
		// the button height.
		Rect position = new Rect(_XOffset + _Column * _XOffset * 2 + _Column * width,
		                         _YOffset + _Row * _YOffset + _Row * height,
		                         width,
		                         height);
		
		bool result = GUI.Button(position, text);
		
		_Column++;
		// After the second button in a row, layout wraps to a new row.
		if(_Column > 1)
		{
			_Column = 0;
			_Row++;
		}
		
		return result;
	}
}

}
