/*
 * Callback reporting the GCRetCode outcome of deserializing save data.
 */
using DalviVex;

namespace Our {
    public delegate void OnDeserializeSaveDataDelegate ( GCRetCode result );
}
