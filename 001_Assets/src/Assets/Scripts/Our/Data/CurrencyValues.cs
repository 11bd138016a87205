/*
 * Pairs an amount of soft currency with an integer amount of hard currency. The single-argument
 * constructors set the other part to zero or to a new SoftCurrency.
 */
using UnityEngine;
using System;
using Our;

namespace Our
{
	[Serializable]
	public struct CurrencyValues
	{
		private const string TAG = "CurrencyValues: ";

		[SerializeField]
		public SoftCurrency _SoftCurrency;
		
		[SerializeField]
		public int _HardCurrency;

		public CurrencyValues(SoftCurrency softCurrency, int hardCurrency)
		{
			this._SoftCurrency = softCurrency;
			this._HardCurrency = hardCurrency;
		}

		public CurrencyValues(SoftCurrency softCurrency)
		{
			this._SoftCurrency = softCurrency;
			this._HardCurrency = 0;
		}

		public CurrencyValues(int hardCurrency)
		{
			this._SoftCurrency = new SoftCurrency();
			this._HardCurrency = hardCurrency;
		}
	}
}
