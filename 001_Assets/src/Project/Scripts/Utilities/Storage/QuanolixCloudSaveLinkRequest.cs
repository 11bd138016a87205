/*
 * Cloud save request that asks a data source for pending values and sends them as a MergeGameState
 * message. It reports the base class's final result to a single callback, and it differs from the
 * write request only in message type.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace Our
{
    public class QuanolixCloudSaveLinkRequest : QuanolixCloudSaveRequest
    {
        public delegate GameSaveJSONSerializer GetDataToSerializeDelegate();
        private GetDataToSerializeDelegate GetDataToSerialize;
        private OnSerializeSaveDataDelegate OnSerializeSaveData;

        public QuanolixCloudSaveLinkRequest(GetDataToSerializeDelegate getDataToSerialize, OnSerializeSaveDataDelegate onSerializeSaveData)
        {
            GetDataToSerialize = getDataToSerialize;
            OnSerializeSaveData = onSerializeSaveData;
        }

        protected override DalviVex.GCRetCode DispatchInternal()
        {
            if (IsRetrying)
                Debug.LogWarning("QuanolixCloudSaveWriteRequest: Retrying...");

            // Called on every dispatch, including scheduled retries, so the data source is asked
            // again each time.
            GameSaveJSONSerializer serializer = GetDataToSerialize();
            // A missing or empty payload is reported as GC_HTTP_STATUS_NOT_FOUND without sending
            // anything, and Dispatch then leaves the request not in progress.
            if (serializer == null || serializer.Count() == 0)
                return DalviVex.GCRetCode.GC_HTTP_STATUS_NOT_FOUND;

            JObject data = serializer.ToJObject();
            CloudGameMessage cgm = new CloudGameMessage(CloudGameMessage.Type.MergeGameState, data, GameMessageResponseHandler);
            cgm.Enqueue();

            CloudGameMessageQueue.Dispatch(null);

            return DalviVex.GCRetCode.GC_OK;
        }

        protected override void HandleResponse(DalviVex.GCRetCode result, object data)
        {
            OnSerializeSaveData(result);
        }
    }
}
