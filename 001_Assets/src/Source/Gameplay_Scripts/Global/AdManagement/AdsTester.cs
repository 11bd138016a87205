/*
 * Coroutine check of the ad pipeline: initializes AdsManager, polls IsReady once per frame, then
 * shows an ad and logs its result.
 */
namespace Our
{
    using UnityEngine;
    using System.Collections;

    public class AdsTester: MonoBehaviour
    {
        private const string TAG = "AdsTester: ";

        void Awake()
        {
        }

        IEnumerator Start()
        {
            AdsManager.Get().Initialize();

            Debug.Log("AdsTester: init");

            while (!AdsManager.Get().IsReady(null))
            {
                yield return null;
            }

            AdsManager.Get().Show(null, x => 
            { 
                Debug.Log(x.ToString());
            });
        }
    }
}
