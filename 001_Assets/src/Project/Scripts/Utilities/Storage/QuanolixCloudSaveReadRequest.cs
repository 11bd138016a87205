/*
 * Cloud save request that sends a ReadGameState message and hands the reply to a read callback as
 * cloud-located JSON save data, or as null on failure.
 */
using UnityEngine;

namespace Our
{
    public class QuanolixCloudSaveReadRequest : QuanolixCloudSaveRequest
    {
        private OnReadSaveDataDelegate OnReadSaveData;

        public QuanolixCloudSaveReadRequest(OnReadSaveDataDelegate onReadSaveData)
        {
            OnReadSaveData = onReadSaveData;
        }

        protected override DalviVex.GCRetCode DispatchInternal()
        {
            if (IsRetrying)
                Debug.LogWarning("QuanolixCloudSaveReadRequest: Retrying...");

            CloudGameMessage cgm = new CloudGameMessage(CloudGameMessage.Type.ReadGameState, GameMessageResponseHandler);
            cgm.Enqueue();

            CloudGameMessageQueue.Dispatch(null);

            return DalviVex.GCRetCode.GC_OK;
        }

        protected override void HandleResponse(DalviVex.GCRetCode result, object data)
        {
            if (result == DalviVex.GCRetCode.GC_OK)
            {
                // The reply object is turned into text with ToString and wrapped with
                // Location.Cloud, so the caller can pass it on to Deserialize.
                JsonSaveData jsonSaveData = new JsonSaveData(data.ToString(), JsonSaveData.Location.Cloud);
                OnReadSaveData(result, jsonSaveData);
            }
            else
            {
                // On failure the base class passes GC_UNKOWN_ERROR, so the caller gets that code
                // rather than the server's code.
                OnReadSaveData(result, null);
            }
        }
    }
}
