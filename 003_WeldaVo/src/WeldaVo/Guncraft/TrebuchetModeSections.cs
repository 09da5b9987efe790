/*
 * The block positions of each team's trebuchet in Siege mode, one list per section, so a broken
 * block can be told apart as part of a trebuchet (the client's TrebuchetSpawnZones.IsInSlot).
 */
using System.Collections.Generic;
using WeldaVo.Guncraft.model;

namespace WeldaVo.Guncraft
{
    internal sealed class TrebuchetModeSections
    {
        internal readonly Dictionary<Team, List<List<Vector3uint>>> TeamSections = new Dictionary<Team, List<List<Vector3uint>>>
        {
            { Team.XYZ_Red, new List<List<Vector3uint>>() },
            { Team.XYZ_Blue, new List<List<Vector3uint>>() }
        };

        internal bool IsTrebuchetBlockLocation(Vector3uint position, Team team)
        {
            foreach (List<Vector3uint> section in TeamSections[team])
            {
                if (section.Contains(position))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
