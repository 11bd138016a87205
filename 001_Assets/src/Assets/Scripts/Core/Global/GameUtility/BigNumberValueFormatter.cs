/*
 * Scene singleton that turns integers into display strings through two serialized configs:
 * LongFormat uses the long-format config and MetricPrefixFormat uses the metric-prefix config. Get
 * returns the instance registered in Awake, so it is null until Awake has run.
 */
using UnityEngine;

namespace Our
{
	public class BigNumberValueFormatter : MonoBehaviour
	{
		const string TAG = "BigNumberValueFormatter: ";

		private static BigNumberValueFormatter _Instance;
		
		/// <summary>
		/// Keeps values saved under the earlier field name loading into this field.
		/// </summary>
		[UnityEngine.Serialization.FormerlySerializedAs("_Config")]
		[SerializeField]
		private IntegerValueUIFormatter _LongFormatConfig = new IntegerValueUIFormatter();
		
		[SerializeField]
		private NumberFormatterWithMetricPrefix _MetricPrefixFormatConfig = new NumberFormatterWithMetricPrefix();
		
		public static BigNumberValueFormatter Get()
		{
			return _Instance;
		}
		
		public string LongFormat(int value)
		{
			return _LongFormatConfig.Format(value);
		}
		
		public string MetricPrefixFormat(int value)
		{
			return _MetricPrefixFormatConfig.Format(value);
		}
		
		protected void Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				// The first instance stays registered, and a later one only logs this error.
				Debug.LogError("BigNumberValueFormatter: Instance already exists on GameObject: " + gameObject.name);
				return;
			}
		}
	}
}
