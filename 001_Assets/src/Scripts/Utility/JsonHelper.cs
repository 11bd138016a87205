/*
 * Merges JSON objects and checks whether text parses as JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Our
{
	public static class JsonHelper
	{
		private const string TAG = "JsonHelper: ";
		
		
    	public static JObject MergeJsonObjects(List<JObject> objects) {
			JObject rootObject = new JObject();
			foreach (JObject parameters in objects) {
				foreach (KeyValuePair<string, JToken> parameter in parameters) {
					// Only top-level keys are merged; a key present in several objects keeps the
					// value from the last one.
					rootObject[parameter.Key] = parameter.Value;
				}
			}

			return rootObject;
		}
	
		public static bool ValidateJson(string json) {
			// Null or empty text is rejected without logging.
			if (string.IsNullOrEmpty(json)) {
				return false;
			}

			try {
				JToken.Parse(json);
				return true; 
			} catch(System.Exception e) {
				Debug.LogError(TAG + "ValidateJson: " + e.Message);
				return false;
			}
		}
	}
}
