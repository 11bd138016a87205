/*
 * Supplies the cannon turret's level table and shared settings but adds no cannon-specific values.
 * Each row is a TurretLevelData that carries only the common turret fields. The property, modifier
 * and update logic are inherited from TurretDataHandlerBase, which receives the shared settings
 * through the TurretBaseProperties override.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Our.TableEditor;
using UnityEngine;

#pragma warning disable CS0612 // Type or member is obsolete
namespace Our
{
    public class TurretCannonDataHandler : TurretDataHandlerBase
    {
        private const string TAG = "TurretCannonDataHandler: ";

        #region FIELDS
        #endregion


        #region PROPERTIES

        [JsonProperty]
        [SerializeField]
        protected TurretBasePropertiesData _TurretBaseProperties = new TurretBasePropertiesData();

        [SerializeField]
        [JsonProperty]
        private List<TurretLevelData> _TurretLevelData = new List<TurretLevelData>();

        #endregion // PROPERTIES 

        #region METHODS

        public TurretCannonDataHandler()
        {
        }

        #endregion // METHODS

        #region INITIALIZATION

        public override string GameDataTypeID { get { return "TurretCannon"; } }

        public override string EmplacementName { get { return Localisation.Get().GetString("TURRET_CANNON_NAME"); } }
        public override string EmplacementDescription { get { return Localisation.Get().GetString("TURRET_CANNON_DESCRIPTION"); } }

        public override void Initialize()
        {
            base.Initialize();
        }

        #endregion // INITIALIZATION

        #region GET DATA

        protected override TurretBasePropertiesData TurretBaseProperties { get { return _TurretBaseProperties; } }

        public override int MaxEmplacementLevel { get { return _TurretLevelData.Count; } }

        /// <summary>
        /// Level n reads index n - 1. MaxEmplacementLevel is the list's Count, so a level of 0 or
        /// one above it throws ArgumentOutOfRangeException.
        /// </summary>
        public override EmplacementDataHandlerBase.EmplacementLevelDataBase GetEmplacementLevelData(int level)
        {
            return _TurretLevelData[level - 1];
        }

        #endregion // GET DATA

        #region CLASSES AND STRUCTS

        /// <summary>
        /// Adds no fields to TurretLevelDataBase.
        /// </summary>
        [System.Serializable]
        public class TurretLevelData : TurretLevelDataBase
        {
        }

        #endregion
    }
}
