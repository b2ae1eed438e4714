using UnityEngine;
using Sirenix.OdinInspector;

namespace LansaRen.ThePurgeAR
{
    [System.Serializable]
    public class PurgeProperties
    {
        [Tooltip("The first purge is 1, not 0.")]
        public int purgeNumber;     //The purge number - this is a fixed number and will need to be entered when designing each purge

        public int attackPoints;    //Number of points for a purge attack

        [Tooltip("The minimum number of attack points for this purge after all inspiration points are applied.")]
        public int minRoundAttackPoints; //Adjust AP based on accumulated inspiration points. No AP value to go below this floor

        public int numberDefenses;         //Total Number of defenses that can be built at this round (equal to or less than number in Home Def Grid)
        public int minActiveDefenses;       //The minimum number of active defenses at this purge

        [Tooltip("Purge time in seconds.")]
        public int purgeTime;

        [Tooltip("The max attack points that can be applied to a single active defense item. Prevents all attacks piling onto a single item.")]
        public int maxAttackPoints = 6;
    }
}
