/*
 * Float counterpart of SoftCurrency, for fractional soft-currency amounts such as rates or
 * multipliers. It uses the same indexer over SoftCurrencyType and the same position-based loops.
 * Equality is approximate, through Mathf.Approximately, while IsLessOrEqual compares exactly.
 * Conversion from SoftCurrency is implicit. Conversion back is explicit because it rounds each
 * field to an int.
 */
using System;
using UnityEngine;

using Newtonsoft.Json;

namespace Our
{
// When you add a currency type to the enum, or change the order, remember to change the
// GetWeeklyGrowth in the SoftCurrencySettings.cs as well.
[Serializable]
public struct SoftCurrencyFloat
{
	private const string TAG = "SoftCurrencyFloat: ";
	
	//-----------------------------------------------------------------------

	public static readonly int Count = Enum.GetValues(typeof(SoftCurrencyType)).Length;

	//-----------------------------------------------------------------------

	[JsonProperty]
	[SerializeField]
	public float _Coins;

	[JsonProperty]
	[SerializeField]
	public float _Resources;

	//-----------------------------------------------------------------------

	public static readonly SoftCurrencyFloat _Zero = new SoftCurrencyFloat();
	
	//-----------------------------------------------------------------------

    public float this[SoftCurrencyType softCurrencyType]
    {
        get
        {
            switch (softCurrencyType)
            {
                case SoftCurrencyType.Coins: return _Coins;
                case SoftCurrencyType.Resources: return _Resources;
                default: return 0.0f;
            }
        }

        set
        {
            switch (softCurrencyType)
            {
                case SoftCurrencyType.Coins: _Coins = value; break;
                case SoftCurrencyType.Resources: _Resources = value; break;
            }
        }
    }

    //-----------------------------------------------------------------------

    public bool IsLessOrEqual(SoftCurrencyFloat softCurrency)
    { 
        // Exact float comparison of both fields, unlike the approximate IsEqual.
        return _Coins <= softCurrency._Coins && _Resources <= softCurrency._Resources;
    }

    //-----------------------------------------------------------------------

    public bool IsEqual(SoftCurrencyFloat softCurrency)
    { 
        // Approximate equality absorbs rounding noise, so 0.1 + 0.2 compares equal to 0.3.
        return Mathf.Approximately(_Coins, softCurrency._Coins) &&
               Mathf.Approximately(_Resources, softCurrency._Resources);
    }

    //-----------------------------------------------------------------------

    public bool IsZero()
    {
        // True when both fields are approximately 0.
        return IsEqual(_Zero);
    }

	//-----------------------------------------------------------------------

	public static SoftCurrencyFloat operator *(SoftCurrencyFloat softCurrency, float factor)
    {
        // No rounding here, unlike SoftCurrency's operator *, so 10 * 0.33 stays 3.3.
        return new SoftCurrencyFloat()
        {
            _Coins = softCurrency._Coins * factor,
            _Resources = softCurrency._Resources * factor,
        };
    }

    //-----------------------------------------------------------------------

	public static SoftCurrencyFloat operator *(SoftCurrencyFloat lhs, SoftCurrencyFloat rhs)
    {
        // Multiplies per currency, so (10, 4) * (0.5, 2) gives (5, 8).
        SoftCurrencyFloat result = new SoftCurrencyFloat();

        for (int i = 0; i < SoftCurrencyFloat.Count; i++)
        {
            SoftCurrencyType softCurrencyType = (SoftCurrencyType)i;
            result[softCurrencyType] = lhs[softCurrencyType] * rhs[softCurrencyType];
        }

        return result;
    }

    //-----------------------------------------------------------------------

	public static SoftCurrencyFloat operator +(SoftCurrencyFloat lhs, SoftCurrencyFloat rhs)
    {
        // Adds each currency separately, with no rounding.
        SoftCurrencyFloat result = new SoftCurrencyFloat();

        for (int i = 0; i < SoftCurrencyFloat.Count; i++)
        {
            SoftCurrencyType softCurrencyType = (SoftCurrencyType)i;
            result[softCurrencyType] = lhs[softCurrencyType] + rhs[softCurrencyType];
        }

        return result;
    }

	//-----------------------------------------------------------------------

	public static implicit operator SoftCurrencyFloat(SoftCurrency sc)
	{
		// Each int is copied as a float. Values above 16,777,216 may not be represented exactly.
		SoftCurrencyFloat returnKey = new SoftCurrencyFloat();
		for (int i = 0; i < SoftCurrency.Count; i++)
		{
			SoftCurrencyType softCurrencyType = (SoftCurrencyType)i;
			returnKey[softCurrencyType] = sc[softCurrencyType];
		}
		
		return returnKey;
	}
	
	//-----------------------------------------------------------------------
	
	public static explicit operator SoftCurrency(SoftCurrencyFloat sc)
	{
		SoftCurrency returnKey = new SoftCurrency();
		for (int i = 0; i < SoftCurrencyFloat.Count; i++)
		{
			SoftCurrencyType softCurrencyType = (SoftCurrencyType)i;
			// Rounds each field to the nearest int, so 2.4 becomes 2 and 2.6 becomes 3.
			returnKey[softCurrencyType] = Mathf.RoundToInt(sc[softCurrencyType]);
		}
		
		return returnKey;
	}
	
	//-----------------------------------------------------------------------
}
}
