/*
 * Decides which save data the game uses once the cloud save is fetched, weighing it against a save
 * kept on the device. The constructor loads the local save once, preferring the BSON file over
 * JSON, and Run compares it with the online save. An online save whose SaveCounter is 0 gives way
 * to the local data, which is then uploaded; otherwise the player chooses through two dialogs. A
 * successful upload or a choice of online data deletes the local save, and the chosen
 * GameSaveJSONSerializer goes to the callback.
 */
using System;

namespace Our {
	public class CloudSaveGameResolver
	{
		private const string TAG = "CloudSaveGameResolver: ";

		public delegate void RunResultDelegate(DalviVex.GCRetCode result, GameSaveJSONSerializer validData);
		private QuanolixCloudGameSaveClient _SaveClient;

		private JsonSaveData _OnlineSaveData;
		private JsonSaveData _LocalSaveData;

		private GameSaveJSONSerializer _OnlinePlayerData;
		private GameSaveJSONSerializer _LocalPlayerData;

		private int _OnlineSaveCounter;

		/// <summary>
		/// Non-null while an upload is in flight, which blocks a second upload.
		/// </summary>
		private QuanolixCloudSaveRequest _ActiveRequest;

		public CloudSaveGameResolver(QuanolixCloudGameSaveClient saveClient)
		{
			_SaveClient = saveClient;

			// A file that fails to parse leaves _LocalPlayerData null, which counts as having no
			// local save.
			_LocalSaveData = TryLoadingLocalSaveData();
			if (_LocalSaveData != null)
			{
				if (_LocalSaveData.IsBson())
				{
					_LocalPlayerData = new GameSaveJSONSerializer();
					if (!_LocalPlayerData.FromBson(_LocalSaveData.Bson))
					{
						_LocalPlayerData = null;
					}
				}
				else if (_LocalSaveData.IsJson())
				{
					_LocalPlayerData = new GameSaveJSONSerializer();
					if (!_LocalPlayerData.FromJson(_LocalSaveData.Json))
					{
						_LocalPlayerData = null;
					}
				}
			}
		}

		public void Run(JsonSaveData saveData, RunResultDelegate callback)
		{
			if (saveData == null || !saveData.IsValid())
			{
				callback((DalviVex.GCRetCode)(-100), null);
				return;
			}

			if (saveData.StorageLocation == JsonSaveData.Location.Cloud)
			{
				_OnlineSaveData = saveData;
				if (!_OnlineSaveData.IsJson())
				{
					callback((DalviVex.GCRetCode)(-100), null);
					return;
				}

				_OnlinePlayerData = new GameSaveJSONSerializer();
				if (!_OnlinePlayerData.FromJson(_OnlineSaveData.Json))
				{
					callback((DalviVex.GCRetCode)(-100), null);
					return;
				}
				// A missing SaveCounter defaults to 1, so only an explicit 0 skips the dialog.
				_OnlineSaveCounter = _OnlinePlayerData.MetaData.GetInt("SaveCounter", 1);
				if (_OnlineSaveCounter == 0)
				{
					if (WasLocalPlayerDataLoaded)
					{
						UploadOfflineDataToCloud((DalviVex.GCRetCode result) => 
						{
							if (result == DalviVex.GCRetCode.Ok)
							{
								_SaveClient.DeleteLocalData();
							}

							// Local data is returned even when the upload failed; the result code
							// tells the caller.
							callback(result, _LocalPlayerData);
						});
					}
					else
					{
						callback(DalviVex.GCRetCode.Ok, _OnlinePlayerData);
					}
				}
				else
				{
					if (WasLocalPlayerDataLoaded)
					{
						// Commander levels default to 1 and are shown on the buttons so the two
						// saves can be compared.
						int onlineLevel = _OnlinePlayerData.GetInt("CommanderLevel", 1);
						int localLevel = _LocalPlayerData.GetInt("CommanderLevel", 1);

						ShowLinkOfflineDataToCloudUserDialog(onlineLevel, localLevel ,(bool useOnlineData) =>
						{
							if (!useOnlineData)
							{
								UploadOfflineDataToCloud((DalviVex.GCRetCode result) =>
								{
									if (result == DalviVex.GCRetCode.Ok)
									{
										_SaveClient.DeleteLocalData();
									}

									callback(result, _LocalPlayerData); // use local save data
								});
							}
							else
							{
								// Choosing online discards the local save without uploading it.
								_SaveClient.DeleteLocalData();
								callback(DalviVex.GCRetCode.Ok, _OnlinePlayerData); // use online save data
							}
						});
					}
					else
					{
						callback(DalviVex.GCRetCode.Ok, _OnlinePlayerData);
					}
				}
			}
			else
			{
				// Any location other than Cloud returns the loaded local data as it is, which may
				// be null.
				callback(DalviVex.GCRetCode.Ok, _LocalPlayerData);
			}
		}

		private delegate void UploadResponseDelegate(DalviVex.GCRetCode result);

		private void UploadOfflineDataToCloud(UploadResponseDelegate callback)
		{
			// While a request is active, the call returns without invoking callback, so that
			// caller gets no result.
			if (_ActiveRequest != null)
			{
				return;
			}

			// GetDataToWrite is passed as a delegate, so the request reads _LocalPlayerData when
			// it needs it.
			_ActiveRequest = new QuanolixCloudSaveLinkRequest(GetDataToWrite, (result) =>
			{
				_ActiveRequest = null;
				callback(result);
			});

			var request_code = _ActiveRequest.Dispatch();
			// NoPlayerWithThatNickname from Dispatch is reported to the caller as Ok at once.
			if (request_code == DalviVex.GCRetCode.NoPlayerWithThatNickname)
			{
				callback(DalviVex.GCRetCode.Ok);
			}
			else
			if (request_code != DalviVex.GCRetCode.Ok)
			{
				// Other dispatch errors go to the global handler, clear the request and reach the
				// caller.
				Cloud.Get().GlobalEventHandler(request_code, false);
				_ActiveRequest = null;
				callback(request_code);
			}
		}

		private void ShowLinkOfflineDataToCloudUserDialog(int onlineCommanderLevel, int localCommanderLevel, Action<bool> useOnlineDelegate)
		{
			string msg = Localisation.Get().GetRawString("CHOOSE_SAVE_DATA_TITLE");
			string desc = Localisation.Get().GetRawString("CHOOSE_SAVE_DATA_DESC");
			var buttonOnlineText = Localisation.Get().GetString("CHOOSE_ONLINE_DATA_BUTTON", onlineCommanderLevel);
			var buttonLocalText = Localisation.Get().GetString("CHOOSE_LOCAL_DATA_BUTTON", localCommanderLevel);

			DialogManager.Instance.SetLabel(buttonOnlineText, buttonLocalText, string.Empty);
			// Labels are set on the shared DialogManager before each dialog. Declining the
			// confirmation reopens this dialog, so the loop ends only with a confirmed choice.
			DialogManager.Instance.ShowSelectDialog(msg, desc, (bool useOnlineData) =>
			  { 
					ShowConfirmMessage(useOnlineData, (bool confirmed) =>
					{
						if (confirmed)
						{
							useOnlineDelegate(useOnlineData);
						}
						else
						{
							ShowLinkOfflineDataToCloudUserDialog(onlineCommanderLevel, localCommanderLevel, useOnlineDelegate);
						}
					});
				});
		}

		private void ShowConfirmMessage(bool useOnline, Action<bool> confirmDelegate)
		{
			string msg = null;

			if (useOnline)
			{
				msg = Localisation.Get().GetRawString("CONFIRM_LINK_ONLINE_SAVE_TO_CLOUD_USER");
			}
			else
			{
				msg = Localisation.Get().GetRawString("CONFIRM_LINK_OFFLINE_SAVE_TO_CLOUD_USER");
			}

			string buttonTitleYES = Localisation.Get().GetRawString("YES_BUTTON");
			string buttonTitleNO = Localisation.Get().GetRawString("NO_BUTTON");
			DialogManager.Instance.SetLabel(buttonTitleYES, buttonTitleNO, string.Empty);
			DialogManager.Instance.ShowSelectDialog(msg, (bool yesButton) =>
				{
					confirmDelegate(yesButton);
				});
		}


		private JsonSaveData TryLoadingLocalSaveData()
		{
			byte[] bson;
			string json;
			// The BSON path is tried first; the JSON path is read only when no BSON file is read.
			if (FileUtils.Get().ReadFile(_SaveClient.GetLocalSavePath(true), out bson))
				return new JsonSaveData(bson, JsonSaveData.Location.Local);
			if (FileUtils.Get().ReadFile(_SaveClient.GetLocalSavePath(false), out json))
				return new JsonSaveData(json, JsonSaveData.Location.Local);
			return null;
		}

		private GameSaveJSONSerializer GetDataToWrite()
		{
			return _LocalPlayerData;
		}

		private bool WasLocalPlayerDataLoaded
		{
			get { return _LocalPlayerData != null; }
		}

	}
}
