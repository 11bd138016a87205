/*
 * Callback reporting the GCRetCode outcome of serializing save data.
 */
using DalviVex;

namespace Our {
    public delegate void OnSerializeSaveDataDelegate ( GCRetCode result );
}
