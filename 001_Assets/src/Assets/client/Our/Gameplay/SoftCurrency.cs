/*
 * Integer amounts of the two soft currencies, coins and resources. An indexer maps each
 * SoftCurrencyType to its field. Min, Max, the + and - operators, Save and Load loop over the enum
 * positions 0 to Count - 1 and use that indexer. The loops therefore cover every currency only
 * while the enum values run from 0 without gaps. Comparisons check both fields, scaling rounds
 * each field to an int, and persistence stores one GameSaveController integer per currency type.
 */
using System;
using UnityEngine;

using Newtonsoft.Json;

namespace Our
{
// When you add a currency type to the enum, or change the order, remember to change the
// GetWeeklyGrowth in the SoftCurrencySettings.cs as well.
[Serializable]
public struct SoftCurrency
{
	/// <summary>
	/// Count and _Zero below are computed once: Count is the number of enum values, and _Zero is
	/// the all-zero amount used by IsZero.
	/// </summary>
	private const string TAG = "SoftCurrency: ";
	
	//-----------------------------------------------------------------------

	public static readonly int Count = Enum.GetValues(typeof(SoftCurrencyType)).Length;

	//-----------------------------------------------------------------------

	[JsonProperty]
	[SerializeField]
	public int _Coins;

	[JsonProperty]
	[SerializeField]
	public int _Resources;

	//-----------------------------------------------------------------------

	public static readonly SoftCurrency _Zero = new SoftCurrency();

	//-----------------------------------------------------------------------

	public SoftCurrency(int coins, int scrap)
    {
        // The second argument, named scrap, is stored in _Resources.
        _Coins = coins;
        _Resources = scrap;
    }

    //-----------------------------------------------------------------------

    public int this[SoftCurrencyType softCurrencyType]
    {
        get
        {
            // Types without a field read as 0, and writes to them are ignored by the setter below.
            switch (softCurrencyType)
            {
                case SoftCurrencyType.Coins: return _Coins;
                case SoftCurrencyType.Resources: return _Resources;
                default: return 0;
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

    public bool IsLessOrEqual(SoftCurrency softCurrency)
    {
        // Both fields must be no greater. (50, 30) against (100, 20) is false because the
        // resources exceed.
        return _Coins <= softCurrency._Coins && _Resources <= softCurrency._Resources;
    }

    //-----------------------------------------------------------------------

    public bool IsEqual(SoftCurrency softCurrency)
    {
        return _Coins == softCurrency._Coins && _Resources == softCurrency._Resources;
    }

    //-----------------------------------------------------------------------

    public bool IsZero()
    {
        // True only when both fields are exactly 0.
        return IsEqual(_Zero);
    }

    //-----------------------------------------------------------------------

    public SoftCurrency Min(SoftCurrency other)
    {
        SoftCurrency result = new SoftCurrency();

        // Combines each currency separately. (100, 5) Min (50, 20) gives (50, 5).
        for (int i = 0; i < SoftCurrency.Count; i++)
        {
            SoftCurrencyType softCurrencyType = (SoftCurrencyType)i;
            result[softCurrencyType] = Mathf.Min(this[softCurrencyType], other[softCurrencyType]);
        }

        return result;
    }

    //-----------------------------------------------------------------------

    public SoftCurrency Max(SoftCurrency other)
    {
        SoftCurrency result = new SoftCurrency();

        for (int i = 0; i < SoftCurrency.Count; i++)
        {
            SoftCurrencyType softCurrencyType = (SoftCurrencyType)i;
            // Each currency separately takes the larger value, so (100, 5) Max (50, 20) gives
            // (100, 20).
            result[softCurrencyType] = Mathf.Max(this[softCurrencyType], other[softCurrencyType]);
        }

        return result;
    }

    //-----------------------------------------------------------------------

    public void Save(string saveKey)
    {
        // Save
        for (int i = 0; i < SoftCurrency.Count; i++)
        {
           SoftCurrencyType softCurrencyType = (SoftCurrencyType)i;
           // Each currency gets its own key, built from saveKey and the currency type. Load reads
           // the same keys back.
           GameSaveController.Get().SetInt("{0}/{1}".Format_(saveKey, softCurrencyType), this[softCurrencyType]);
        }
    }

    //-----------------------------------------------------------------------

	public void Load(string saveKey)
    {
        // Load
        for(int i = 0; i < SoftCurrency.Count; i++)
        {
            SoftCurrencyType softCurrencyType = (SoftCurrencyType)i;
            // Missing keys load as 0. Because this is a struct, Load fills only the variable it is
            // called on. Calling it on a copy, such as a value returned by a property, changes
            // only the copy.
            this[softCurrencyType] = GameSaveController.Get().GetInt("{0}/{1}".Format_(saveKey, softCurrencyType), 0);
        }
    }

    //-----------------------------------------------------------------------

    public static SoftCurrency operator *(SoftCurrency softCurrency, float factor)
    {
        // Each field is rounded separately, so 10 coins * 0.33 gives 3.
        return new SoftCurrency()
        {
            _Coins = Mathf.RoundToInt(softCurrency._Coins * factor),
            _Resources = Mathf.RoundToInt(softCurrency._Resources * factor),
        };
    }

    //-----------------------------------------------------------------------

	public static SoftCurrency operator +(SoftCurrency lhs, SoftCurrency rhs)
    {
        SoftCurrency result = new SoftCurrency();

        for (int i = 0; i < SoftCurrency.Count; i++)
        {
            SoftCurrencyType softCurrencyType = (SoftCurrencyType)i;
            // Sums each currency separately, with no clamping.
            result[softCurrencyType] = lhs[softCurrencyType] + rhs[softCurrencyType];
        }

        return result;
    }

    //-----------------------------------------------------------------------

	public static SoftCurrency operator -(SoftCurrency lhs, SoftCurrency rhs)
    {
        SoftCurrency result = new SoftCurrency();

        for (int i = 0; i < SoftCurrency.Count; i++)
        {
            SoftCurrencyType softCurrencyType = (SoftCurrencyType)i;
            // Subtracts each currency separately. Results can go negative, because nothing clamps
            // them.
            result[softCurrencyType] = lhs[softCurrencyType] - rhs[softCurrencyType];
        }

        return result;
    }

	//-----------------------------------------------------------------------
	

}
}
