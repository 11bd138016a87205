/*
 * Callback for a save read, giving a GCRetCode result and the JsonSaveData read.
 */
using DalviVex;

namespace Our {
    public delegate void OnReadSaveDataDelegate(GCRetCode result, JsonSaveData data);
}
