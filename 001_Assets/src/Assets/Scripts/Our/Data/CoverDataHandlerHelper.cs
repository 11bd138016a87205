/*
 * Builds, on first access, a fixed array of the three cover data handlers taken from GameData, and
 * keeps it in a static field. Later calls return that same array, so GameData must already be
 * available the first time it is read.
 */
using UnityEngine;

namespace Our
{
    public static class CoverDataHandlerHelper
    {
        private const string TAG = "CoverDataHandlerHelper: ";

        private static CoverDataHandlerBase[] _CoverDataHandlerList;

        public static CoverDataHandlerBase[] CoverDataHandlerList
        {
            get
            {
                if (CoverDataHandlerHelper._CoverDataHandlerList == null)
                {
                    GameData instance = GameData.Get();
                    CoverDataHandlerHelper._CoverDataHandlerList = new CoverDataHandlerBase[]
					{
						instance.Cover1x1DataHandler, 
						instance.Cover1x2DataHandler,
						instance.Cover1x3DataHandler
					};
                }
                return CoverDataHandlerHelper._CoverDataHandlerList;
            }
        }
    }
}
