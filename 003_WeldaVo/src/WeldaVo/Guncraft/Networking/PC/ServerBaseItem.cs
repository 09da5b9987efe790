/*
 * Server-side item base that holds packed network values for position and angles, plus the earlier
 * packed values. On request it records the current transform and hit zones into the shared zone
 * buffer.
 */
namespace WeldaVo.Guncraft.Networking.PC
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using WeldaVo.Guncraft.model.Items;

    abstract class ServerBaseItem : BaseItem
    {
        #region Serialized States

        //this stores compressed data of position and orientation
        internal ushort XPos;
        internal ushort YPos;
        internal ushort ZPos;
        internal byte PackedOrientation;
        internal byte PackedElevation;
        internal byte PackedRoll;
        #endregion
        
        protected ushort _previousXPos;
        protected ushort _previousYPos;
        protected ushort _previousZPos;
        protected byte _previousOrientation;
        protected byte _previousElevation;
        protected byte _previousRoll;
        
        protected ServerBaseItem()
            : base()
        {
        }

        internal void UpdateZoneBuffer(float time)
        {
            // The transform is read at call time, and WeaponHitZones is copied so later edits
            // leave the stored entry unchanged.
            _previousCollisions.Add(
                time,
                GetWorldTransform(),
                new List<Zone>(this.WeaponHitZones));
        }

        /// <summary>
        /// Always null unless a subclass overrides it.
        /// </summary>
        protected internal override List<Vector3> MuzzlePositions { get { return null; } }
    }
}
