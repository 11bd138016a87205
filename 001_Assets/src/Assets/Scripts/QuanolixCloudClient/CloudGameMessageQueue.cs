/*
 * Collects outgoing cloud game messages in a static list, packs them into batches on Dispatch, and
 * sends one batch at a time from this component's Update loop. Dispatch moves everything queued
 * into a new MessageBatch and appends it to a batch queue. SendEnqueuedMessages starts the next
 * batch only after the current one reports Finished, and then runs that batch's finish callback.
 * Batch results are not run where they arrive: they are pushed onto a shared callback list, which
 * SendEnqueuedMessages empties and runs on its next pass. Each static collection is locked on its
 * own, and Enqueue and PushCallback do nothing until an instance has run Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Our
{
	using Action = System.Action;
	public class CloudGameMessageQueue : MonoBehaviour
	{
		private const string TAG = "CloudGameMessageQueue: ";

		/// <summary>
		/// When true, SendEnqueuedMessages calls Dispatch by itself every _AutomaticDispatchTime
		/// seconds, counting down in _TimeToDispatch.
		/// </summary>
		[SerializeField]
		private bool _AutomaticDispatch = false;
		[SerializeField]
		private float _AutomaticDispatchTime = 60.0f;
		private float _TimeToDispatch;

		/// <summary>
		/// Messages added by Enqueue that are not yet in a batch; Dispatch empties it.
		/// </summary>
		private static List<CloudGameMessage> _Queue = new List<CloudGameMessage>();
		/// <summary>
		/// Batches waiting to be sent, in Dispatch order; only one is in flight at a time, held in
		/// _CurrentMessageBatch.
		/// </summary>
		private static Queue<MessageBatch> _MessageBatches = new Queue<MessageBatch>(); 
		private static MessageBatch _CurrentMessageBatch = null;
		/// <summary>
		/// Responses pushed from batch callbacks; they run and are cleared inside
		/// SendEnqueuedMessages, so they run from Update rather than from wherever the server reply
		/// arrived.
		/// </summary>
		private static List<Action> _CallbacksList = new List<Action>();

		private static CloudGameMessageQueue _Instance = null;

		public bool AutomaticDispatch
		{
			get { return _AutomaticDispatch; }
			set { _AutomaticDispatch = value; }
		}


		/// <summary>
		/// A newer instance replaces the old one: the previous component is destroyed and the
		/// countdown restarts at the full interval. Because the queues are static, messages already
		/// queued are kept across the swap.
		/// </summary>
		protected void Awake()
		{
			if (_Instance != null)
			{
				Destroy(_Instance);
			}

			_Instance = this;
			_TimeToDispatch = _AutomaticDispatchTime;
		}

		protected void Update()
		{
			SendEnqueuedMessages();
		}

		/// <summary>
		/// Callbacks pushed while no instance exists are dropped without any log, unlike Enqueue,
		/// which logs an error.
		/// </summary>
		public static void PushCallback(Action callback)
		{
			if (_Instance == null)
			{
				return;
			}

			lock (_CallbacksList)
			{
				_CallbacksList.Add(callback);
			}
		}

		public static void Enqueue(CloudGameMessage message)
		{
			if (_Instance == null)
			{
				Debug.LogError("CloudGameMessageQueue doesn't exist! Add it to the scene!");
				return;
			}

			lock (_Queue)
			{
				_Queue.Add(message);
			}
		}

		/// <summary>
		/// All messages are added in one step under the lock, so they stay together and in order in
		/// the next batch.
		/// </summary>
		public static void Enqueue(params CloudGameMessage[] messages)
		{
			if (_Instance == null)
			{
				Debug.LogError("CloudGameMessageQueue doesn't exist! Add it to the scene!");
				return;
			}

			lock (_Queue)
			{
				_Queue.AddRange(messages);
			}
		}
			
		/// <summary>
		/// Without a network connection, each queued message's Response gets
		/// ERCODE_NO_NETWORK_CONNECTION at once, the queue is cleared and no batch is made.
		/// Otherwise the whole queue becomes one batch carrying callback. When there is no
		/// connection, or when the queue is empty, the callback passed in is never called.
		/// </summary>
		public static void Dispatch(Action callback = null)
		{
			if (Cloud.Get() != null && !Cloud.Get().HasNeworkConnection())
			{
				Cloud.Get().GlobalEventHandler(DalviVex.GCRetCode.ERCODE_NO_NETWORK_CONNECTION, false);
				lock (_Queue)
				{
					foreach (CloudGameMessage message in _Queue)
					{
						if (message.Response != null)
						{
							message.Response(message.MsgType, DalviVex.GCRetCode.ERCODE_NO_NETWORK_CONNECTION, null);
						}
					}
					_Queue.Clear();
				}
				return;
			}
			
			MessageBatch batch = null;
			lock (_Queue)
			{
				if (_Queue.Count > 0)
				{
					// ToArray takes a copy, so clearing the list afterwards leaves the batch's
					// messages intact.
					batch = new MessageBatch(_Queue.ToArray(), callback);
					_Queue.Clear();
				}
			}
			
			if (batch != null)
			{
				lock (_MessageBatches)
				{
					_MessageBatches.Enqueue(batch);
				}
			}
		}

		/// <summary>
		/// Sets the countdown to zero and runs one pass at once. With automatic dispatch on, this
		/// dispatches the queue now. With it off, the pass only advances the current batch and runs
		/// pending callbacks.
		/// </summary>
		public static void FlushEnqueuedMessages()
		{
			if (_Instance != null)
			{
				_Instance._TimeToDispatch = 0.0f;
				_Instance.SendEnqueuedMessages();
			}
		}

		/// <summary>
		/// Each call takes at most one batch step: it either finishes the current batch or starts
		/// the next one, never both. A new batch therefore starts on a later call than the one that
		/// finished the previous batch.
		/// </summary>
		protected void SendEnqueuedMessages()
		{
			if (_AutomaticDispatch)
			{
				_TimeToDispatch -= Time.deltaTime;
				if (_TimeToDispatch <= 0.0f)
				{
					Dispatch();
					// The countdown resets to the full interval rather than carrying over the
					// overshoot: with an interval of 60 and a countdown that reaches -0.02, it
					// waits a full 60 seconds again.
					_TimeToDispatch = _AutomaticDispatchTime;
				}
			} 
			
			if (_CurrentMessageBatch != null)
			{
				if (_CurrentMessageBatch.Finished)
				{
					_CurrentMessageBatch.OnFinish();
					_CurrentMessageBatch = null;
				}
			}
			else
			{
				lock (_MessageBatches)
				{
					if (_MessageBatches.Count > 0)
					{
						_CurrentMessageBatch = _MessageBatches.Dequeue();
					}
				}
				
				if (_CurrentMessageBatch != null)
				{
					Debug.Log("CloudGameMessageQueue: " + "CLOUD DATA SENT");
					_CurrentMessageBatch.Send();
				}
			}

			// The callbacks are copied and cleared under the lock and run outside it. An action
			// that calls PushCallback therefore adds to the list for the next pass instead of
			// changing the list during this loop.
			Action[] actions = null;
			lock (_CallbacksList)
			{
				if (_CallbacksList.Count > 0)
				{
					actions = _CallbacksList.ToArray();
					_CallbacksList.Clear();
				}
			}
			
			if (actions != null)
			{
				foreach (Action action in actions)
				{
					action();
				}
			}
		}

		/// <summary>
		/// A set of messages sent as one request. Finished becomes true when the first server
		/// callback arrives, or when nothing was left to send.
		/// </summary>
		protected class MessageBatch
		{
			private bool _Finished = false;
			private bool _Sent = false;

			private List<CloudGameMessage> _Messages;
			private Action _OnFinishCallback;

			public MessageBatch(CloudGameMessage[] messages, Action onFinishCallback)
			{
				_Messages = new List<CloudGameMessage>(messages);
				_OnFinishCallback = onFinishCallback;
			}

			public bool Finished
			{
				get { return _Finished; }
			}

			/// <summary>
			/// Messages whose ToJSON returns null are answered with
			/// ERCODE_INCORRECT_CLOUD_REQUEST_DATA and removed, so _Messages stays aligned by index
			/// with the JSON array. A single message is sent as its own JSON; two or more are
			/// wrapped as {"msgs": [...]}.
			/// </summary>
			public void Send()
			{
				if (_Sent)
				{
					Debug.LogError("Do not call Send() twice!");
					return;
				}
				_Sent = true;

				if (_Messages == null || _Messages.Count == 0)
				{
					_Finished = true;
					return;
				}

				JArray jMessages = new JArray();
				for (int index = 0; index < _Messages.Count; ++index)
				{
					CloudGameMessage message = _Messages[index];
					JObject jMessage = message.ToJSON();
					if (jMessage != null)
					{
						jMessages.Add(jMessage);
					}
					else
					{
						if (message.Response != null)
						{
							message.Response(message.MsgType, DalviVex.GCRetCode.ERCODE_INCORRECT_CLOUD_REQUEST_DATA, null);
						}
						// Decrementing after the removal makes the loop check the element that
						// shifted into this slot: removing index 1 of 3 moves the old index 2 to
						// index 1, and the next iteration reads it.
						_Messages.RemoveAt(index--);
					}
				}

				if (jMessages.Count == 0)
				{
					_Finished = true;
					return;
				}

				if (jMessages.Count > 1)
				{
					JObject jMessage = new JObject(new JProperty("msgs", jMessages));
					DalviVex.QuanolixCloud.GameMessage(jMessage.ToString(), DataCallback, EventCallback);
				}
				else
				{
					DalviVex.QuanolixCloud.GameMessage(jMessages[0].ToString(), DataCallback, EventCallback);
				}
			}

			/// <summary>
			/// Error responses are pushed as callbacks instead of being run here, so they run
			/// during a later SendEnqueuedMessages pass.
			/// </summary>
			private void CallError(DalviVex.GCRetCode code)
			{
				foreach (CloudGameMessage message in _Messages)
				{
					if (message.Response != null)
					{
						PushCallback(() =>
						{
							message.Response(message.MsgType, code, null);
						});
					}
				}
			}

			/// <summary>
			/// Whichever of EventCallback and DataCallback arrives first marks the batch finished,
			/// and the other then returns early. A non-OK code here is sent to every message's
			/// Response; an OK code sends nothing.
			/// </summary>
			private void EventCallback(DalviVex.GCRetCode code, string msg)
			{
				if (_Finished)
				{
					return;
				}
				_Finished = true;
				
				if (code != DalviVex.GCRetCode.ERCODE_OK)
				{
					CallError(code);
				}
			}

			/// <summary>
			/// An array reply must have exactly one entry per message, matched by position; a reply
			/// that is not an array is accepted only for a single-message batch and is passed on
			/// whole. A count mismatch, unparsable data, or a non-array reply to several messages
			/// gives every message ERCODE_INCORRECT_CLOUD_REQUEST_DATA. For example, 3 messages and
			/// an array of 2 entries count as an error.
			/// </summary>
			private void DataCallback(string key, string data)
			{
				if (_Finished)
				{
					return;
				}
				_Finished = true;

				bool isError = true;
				try
				{
					JToken jData = JToken.Parse(data);
					if (jData != null)
					{
						JArray jArray = jData as JArray;
						if (jArray != null)
						{
							if (jArray.Count == _Messages.Count)
							{
								for (int index = 0; index < _Messages.Count; ++index)
								{
									CloudGameMessage message = _Messages[index];
									JToken jResponse = jArray[index];
									if (message.Response != null)
									{
										PushCallback(() =>
										{
											message.Response(message.MsgType, DalviVex.GCRetCode.ERCODE_OK, jResponse);
										});
									}
								}
								isError = false;
							}
						}
						else
						{
							if (_Messages.Count == 1)
							{
								CloudGameMessage message = _Messages[0];
								if (message.Response != null)
								{
									PushCallback(() =>
									{
										message.Response(message.MsgType, DalviVex.GCRetCode.ERCODE_OK, jData);
									});
								}
								isError = false;
							}
						}
					}
				}
				catch (Exception ex)
				{
					Debug.LogError("Error when parsing server message. Message :  " + ex.Message);
					isError = true;
				}

				if (isError)
				{
					CallError(DalviVex.GCRetCode.ERCODE_INCORRECT_CLOUD_REQUEST_DATA);
				}
			}

			/// <summary>
			/// SendEnqueuedMessages calls this before it runs the pending callbacks, so the batch
			/// callback can run before the per-message responses pushed by DataCallback or
			/// CallError.
			/// </summary>
			public void OnFinish()
			{
				if (_OnFinishCallback != null) 
				{
					_OnFinishCallback();
				}
			}
		}
	}
}
