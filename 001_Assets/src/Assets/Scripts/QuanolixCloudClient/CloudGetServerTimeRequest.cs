/*
 * Asks the server for the time and reports it through a delegate, adding half of the measured
 * round trip to the value returned. Get checks the connection, records the start time and keeps
 * the request in a static list until a result or an error arrives. TimeCallback then passes the
 * adjusted time on, queued through ThreadingHelper when the request was made in play mode. On an
 * error, the delegate receives the error code and the local UTC time.
 */
using UnityEngine;
using DalviVex;
using System.Collections.Generic;

namespace Our
{
	public class CloudGetServerTimeRequest
	{
		public delegate void OnGetTimeDelegate(GCRetCode code, System.DateTime timeUtc);

		private OnGetTimeDelegate OnGetTime;
		private float _StartTime;

		private bool _ApplicationIsPlaying;

		private CloudGetServerTimeRequest()
		{
		}

		private CloudGetServerTimeRequest(OnGetTimeDelegate onGetTime)
		{
			OnGetTime = onGetTime;
			_ApplicationIsPlaying = Application.isPlaying;
		}

		/// <summary>
		/// Holds each pending request until OnGetTimeInternal or GetServerTimeResponse removes it.
		/// </summary>
		private static volatile List<CloudGetServerTimeRequest> _ActiveRequests = new List<CloudGetServerTimeRequest>();
		
		public static void Get(OnGetTimeDelegate onGetTime)
		{
			// Without a connection, the delegate runs at once, before Get returns, with the local
			// UTC time.
			if (Cloud.Get() != null && !Cloud.Get().HasNeworkConnection())
			{
				onGetTime(DalviVex.GCRetCode.ERCODE_NO_NETWORK_CONNECTION, System.DateTime.UtcNow);
				return;
			}

			CloudGetServerTimeRequest request = new CloudGetServerTimeRequest(onGetTime);
			lock (_ActiveRequests) _ActiveRequests.Add(request);
			request._StartTime = RealTime.TimeSinceStartup;
			QuanolixCloud.GetTime(request.TimeCallback, request.GetServerTimeResponse);
		}

		private void TimeCallback(System.DateTime dt)
		{
			if (_ApplicationIsPlaying)
			{
				ThreadingHelper.Get().QueueOnMainThread(() =>
				                                        {
					OnGetTimeInternal(dt);
				});
			}
			else
			{
				OnGetTimeInternal(dt);
			}
		}

		private void OnGetTimeInternal(System.DateTime dt)
		{
			lock (_ActiveRequests) _ActiveRequests.Remove(this);
			
			float time = RealTime.TimeSinceStartup;
			float diff = time - _StartTime;
			// Treats the server time as taken halfway through the round trip: sent at 10.0 s and
			// answered at 10.6 s gives a diff of 0.6, so 0.3 s is added.
			dt = dt.AddSeconds(diff / 2.0f);
			if (OnGetTime != null)
			{
				OnGetTime(DalviVex.GCRetCode.ERCODE_OK, dt);
			}
		}

		/// <summary>
		/// Only non-OK codes are handled here; on success the time comes through TimeCallback
		/// instead. The error path always queues through ThreadingHelper, whatever
		/// _ApplicationIsPlaying holds.
		/// </summary>
		private void GetServerTimeResponse(GCRetCode code, string message)
		{
			if (code != GCRetCode.ERCODE_OK)
			{
				lock (_ActiveRequests) _ActiveRequests.Remove(this);
				if (OnGetTime != null)
				{
					ThreadingHelper.Get().QueueOnMainThread(() =>
					                                        {
						OnGetTime(code, System.DateTime.UtcNow);
					});
				}
			}
		}
	}
}
