/*
 * Times two loops of _Interations random square roots, one alternating between two branches each
 * pass and one with no branch, and logs each elapsed time in milliseconds; Start schedules the run
 * five seconds after startup.
 */
using UnityEngine;
using System.Diagnostics;

public class IfBenchmark : MonoBehaviour
{
	private const string TAG = "IfBenchmark:  ";
	Stopwatch stopwatch = new Stopwatch();

	[SerializeField]
	protected int _Interations = 1000000;

	// Use this for initialization
	void Start() {
		// Invoke looks the method up by name, so renaming Test silently breaks this call.
		Invoke("Test", 5.0f);
	}

	void Test() {
		/*
		 * Check "if" statement performance vs simple computation
		 */
		stopwatch.Start();
		int randTestVal = 0;
		bool ifValue = false;
		for(int i = 0; i < _Interations; i++) {
			if(ifValue == false) {
				randTestVal += (int)Mathf.Sqrt(Random.value * 10f);
			} else {
				randTestVal += (int)Mathf.Sqrt(Random.value * 1000f);
			}
			ifValue = !ifValue;
		}
		stopwatch.Stop();
		
		Debug.Log(TAG + randTestVal + "  :: Time taken by if computation: " + stopwatch.ElapsedMilliseconds);
		
		stopwatch.Reset();
		
		
		
		stopwatch.Start();
		randTestVal = 0;
		for (int i = 0; i < _Interations; i++) {
			randTestVal += (int)Mathf.Sqrt(Random.value * 10f);
		}
		stopwatch.Stop();
		
		Debug.Log(TAG + randTestVal + "  :: Time taken by simple computation: " + stopwatch.ElapsedMilliseconds);
	}
}
