/*
 * Keeps purchase receipts that await server verification and writes the list to a per-user JSON
 * file after each change. VerifyReceipt stores a receipt and sends it to the Apple or Google
 * purchase message. The response handler runs on the main thread, reports the outcome by SKU, and
 * drops the receipt once it is complete or judged corrupted. Receipts that fail to verify stay
 * stored and are sent again by ReTrySendingAllReceipts, whose results go to BatchSendCallback.
 */
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Handles the verification of purchase receipts. Receipts that are not verified yet are kept in a List
	/// which is saved locally into a file and can be loaded again.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class CloudReceiptVerificationHandler
	{
		private const string TAG = "CloudReceiptVerificationHandler: ";
		/// <summary>
		/// Only this field is serialized (OptIn), so Load restores neither the lock object nor
		/// BatchSendCallback.
		/// </summary>
		[JsonProperty] private System.Collections.Generic.List<CloudIAPReceiptData> receipts;
	
		private object lockObject = new object(); 

		/// <summary>
		/// Not saved, so it has to be set again after Load and before retrying.
		/// </summary>
		public IAPClientInterface.PurchaseResult BatchSendCallback;

		public CloudReceiptVerificationHandler(){
			receipts  = new System.Collections.Generic.List<CloudIAPReceiptData>();
		}


		public void VerifyReceipt(CloudIAPReceiptData receipt, IAPClientInterface.PurchaseResult callback){
			// The receipt is stored and saved before it is sent, so it remains for a retry if no
			// answer arrives. An invalid receipt is not stored but is still sent.
			this.AddReceipt(receipt);
			SendVerificationRequestToCloud(receipt, ProcessVerificationCallback(receipt, (item, result) => 
			{ 
				if(callback != null){
					callback(item, result);
				}
			}) );
		}

		private CloudGameMessage.GameMessageResponseDelegate ProcessVerificationCallback(CloudIAPReceiptData receipt, IAPClientInterface.PurchaseResult callback){
			return delegate(CloudGameMessage.Type type, DalviVex.GCRetCode code, object data){

				if(code == DalviVex.GCRetCode.Ok)
				{
					Debug.Log(data.ToString());
					// Parsing, the callback and removal are queued to the main thread; a removal
					// calls Save, which rewrites the file.
					ThreadingHelper.Get().QueueOnMainThread(() => 
					{
						var rsp = Newtonsoft.Json.JsonConvert.DeserializeObject<CloudReceiptVerificationiResponse>((string)data);
						var result = GetPurchaseResultFromCloudResponse(rsp);
						if(callback != null)
						{
							callback(receipt.Sku, result);
						}

						// Only final outcomes remove the receipt; FailedToDoVerification keeps it
						// for a retry.
						if(result == IAPClientInterface.PurchaseProcessResult.Complete ||
							result == IAPClientInterface.PurchaseProcessResult.CorruptedRceipt)
						{
							if(this.receipts.Contains(receipt))
							{
								this.RemoveReceipt(receipt);
							}
						}
					});
				}
				else
				{
					ThreadingHelper.Get().QueueOnMainThread(() => {
						if(callback != null){
							// Cant send to cloud for verification
							callback(receipt.Sku, IAPClientInterface.PurchaseProcessResult.FailedToDoVerification);
						}
					});
				}
			};

		}

		/// <summary>
		/// Valid gives Complete; invalid with a message gives FailedToDoVerification, which is
		/// kept; invalid without a message gives CorruptedRceipt, which is discarded.
		/// </summary>
		private IAPClientInterface.PurchaseProcessResult GetPurchaseResultFromCloudResponse(CloudReceiptVerificationiResponse r){
			if(r.IsValid)
			{
				return IAPClientInterface.PurchaseProcessResult.Complete;
			}
			else if(r.HasErrorMessage)
			{
				return IAPClientInterface.PurchaseProcessResult.FailedToDoVerification;
			}

			return IAPClientInterface.PurchaseProcessResult.CorruptedRceipt;
		}


		public void AddReceipt(CloudIAPReceiptData receipt){
			if(!receipt.IsValid()){
				Debug.LogError("CloudReceiptVerificationHandler:  receipt is not valid");
				return;
			}

			lock(this.lockObject){
				this.receipts.Add(receipt);
			}
			// Save runs outside the lock, and each add or remove rewrites the whole file.
			this.Save();
		}

		public void RemoveReceipt(CloudIAPReceiptData receipt){
			if(!receipt.IsValid()){
				Debug.LogError("CloudReceiptVerificationHandler: Receipt is not valid");
				return;
			}

			lock(this.lockObject){
				this.receipts.Remove(receipt);
			}
			this.Save();
		}

		public void ReTrySendingAllReceipts(){
			lock(lockObject){
				// Iterates a snapshot, so RemoveReceipt calls triggered by responses do not change
				// the collection being enumerated.
				var receiptsArray = new CloudIAPReceiptData[this.receipts.Count];
				this.receipts.CopyTo(receiptsArray);
				foreach(var r in receiptsArray){
					var receipt = r;
					this.SendVerificationRequestToCloud(r, ProcessVerificationCallback(receipt, this.BatchSendCallback));
				}
			}
		}


		private void SendVerificationRequestToCloud(CloudIAPReceiptData r, CloudGameMessage.GameMessageResponseDelegate callback)
		{
			// Any store other than Google is sent to the Apple message type.
			var msgType = CloudGameMessage.Type.ProcessPurchaseApple;
			if(r.Store == CloudIAPReceiptData.IAPStore.Google){
				msgType = CloudGameMessage.Type.ProcessPurchaseGoogle;
			}

			var msg = new CloudGameMessage(msgType, r.ToJson(), callback);
			msg.Send();
		}


		public bool Save(){
			bool saved = false;
			try{
				string json = JsonConvert.SerializeObject(this);

				// Each user ID has its own file under persistentDataPath, named
				// purchases-<UserID>.json; any exception is logged and reported as false.
				File.WriteAllText (Application.persistentDataPath + "/" + "purchases-" + Cloud.Get().AuthenticatedUser.UserID + ".json", json);
				saved = true;
			}
			catch(System.Exception ex)
			{
				Debug.LogError(TAG + ex.Message);
				saved = false;
			}

			return saved;
		}

		/// <summary>
		/// Returns null when the file is missing or cannot be read or parsed, so callers need their
		/// own fallback.
		/// </summary>
		public static CloudReceiptVerificationHandler Load(){
			string path =  Application.persistentDataPath + "/" + "purchases-" + Cloud.Get().AuthenticatedUser.UserID + ".json";
			if (File.Exists (path)) { 
				try{
					string json =  File.ReadAllText (Application.persistentDataPath + "/" + "purchases-" + Cloud.Get().AuthenticatedUser.UserID + ".json");
					var obj = JsonConvert.DeserializeObject<CloudReceiptVerificationHandler>(json);

					return obj;
				}
				catch(System.Exception ex)
				{
					Debug.LogError(TAG + ex.Message);
					return null;
				}
			} else {
				Debug.Log ("CloudReceiptVerificationHandler: File to load doesn't exist");
				return null;
			}
		}
	}

	/// <summary>
	/// Maps the server's verification reply; only the private _Valid and _Msg fields are read from
	/// JSON.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	class CloudReceiptVerificationiResponse
	{
		[JsonProperty]
		private bool _Valid;

		[JsonProperty]
		private string _Msg;

		public CloudReceiptVerificationiResponse (){}

		public bool IsValid{ get{ return _Valid;} }
		public bool HasErrorMessage{ get{ return !string.IsNullOrEmpty(_Msg);} }

		/// <summary>
		/// The message is appended only for invalid replies.
		/// </summary>
		public override string ToString(){
			var str = "valid " + _Valid.ToString();
			if(!_Valid)
			{
				str += " msg " + _Msg;
			}
			return str;
		}
	}
}
