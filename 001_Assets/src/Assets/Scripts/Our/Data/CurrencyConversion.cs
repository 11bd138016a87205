/*
 * Converts one currency amount into another by piecewise linear interpolation between configured
 * (input, output) plateau points. The points must be ordered by rising input.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Our;
using Our.TableEditor;
using Newtonsoft.Json;


namespace Our
{
	[Serializable]
	public class CurrencyConversionData
	{
		private const string TAG = "CurrencyConversionData: ";
		#region Plateau

		[Serializable]
		[RowData("Plateau", "Plateau Count")]
		public class Plateau
		{
			[SerializeField]
			[JsonProperty]
			public int _InputCurrency;

			[SerializeField]
			[JsonProperty]
			public int _OutputCurrency;

			public Plateau(int inputCurrency, int outputCurrency)
			{
				this._InputCurrency = inputCurrency;
				this._OutputCurrency = outputCurrency;
			}
		}

		#endregion

		#region Conversing Methods
		public float ConvertCurrency(float inputCurrencyValue)
		{
			//1st find which plateau region we are in:
			int currentRegionIndex = this._Plateaus.FindIndex(
									delegate (Plateau p) { return (p._InputCurrency >= inputCurrencyValue); }
				);
			// No plateau has a higher input, so the last segment is extended past its end. An
			// empty plateau list still leaves -1, and indexing with it throws.
			if (currentRegionIndex < 0)
				currentRegionIndex = this._Plateaus.Count - 1;
			Plateau nextPlateau, currentPlateau = this._Plateaus[currentRegionIndex];
			// Below the first plateau, interpolation starts from the origin (0, 0).
			if (currentRegionIndex == 0)
				nextPlateau = new Plateau(0, 0);
			else
				nextPlateau = this._Plateaus[currentRegionIndex - 1];

			//Get the actual converted currency value:
			float inputCurrency, pastPlateauX, currentPlatauX, currentPlateauY, pastPlateauY;
			inputCurrency = inputCurrencyValue;
			pastPlateauX = nextPlateau._InputCurrency;
			currentPlatauX = currentPlateau._InputCurrency;
			currentPlateauY = currentPlateau._OutputCurrency;
			pastPlateauY = nextPlateau._OutputCurrency;

			// This is y0 + (x - x0) * (y1 - y0) / (x1 - x0). For example, with plateaus (10,100)
			// and (50,300), input 30 gives 20 / 0.2 + 100 = 200.
			float outputCurrencyValue = ((inputCurrency - pastPlateauX) / ((currentPlatauX - pastPlateauX) / (currentPlateauY - pastPlateauY)) + pastPlateauY);

			// Inputs of 1 or more never convert to less than 1. Fractional inputs keep the raw
			// result.
			return (inputCurrencyValue < 1) ? outputCurrencyValue : Mathf.Max(1, outputCurrencyValue);
		}
		#endregion

		#region Implementation

		[SerializeField]
		private List<Plateau> _Plateaus = new List<Plateau>();

		#endregion
	}
}
