using System.Collections.Generic;
using UnityEngine;

namespace Our
{
   /// <summary>
   /// Asset that holds the filters and panel toggles. Log changes these fields at runtime through
   /// its menu checkboxes.
   /// </summary>
   public class LogOptions : ScriptableObject
   {
       [UnityEngine.SerializeField]
       private List<Log.Filter> _FilterList = null;
       
       [HideInInspector]
       public bool _UnityLogActive;
       
       /// <summary>
       /// Log visible or invisible de-or-activate its drawing.
       /// </summary>
       [HideInInspector]
       public bool _IsLogVisible = false;

       /// <summary>
       /// Display short messages in game content mode
       /// </summary>
       [HideInInspector]
       public bool _DisplayOverlayLog = true;

       public List<Log.Filter> FilterList { get { return _FilterList; } }
   }
}
