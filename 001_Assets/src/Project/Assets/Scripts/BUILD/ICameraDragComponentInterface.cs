using System;

namespace Maths
{
    /// <summary>
    /// A pressed component that decides whether the camera may take over the drag of its pointer.
    /// AllowCameraDragProcessing: 0 - the component keeps the drag, 1 - not decided yet (asked again),
    /// 2 - the camera drags.
    /// </summary>
    public interface ICameraDragComponentInterface
    {
        Int32 AllowCameraDragProcessing();
    }
}
