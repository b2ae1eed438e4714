using UnityEngine;
using Sirenix.OdinInspector;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace LansaRen.ThePurgeAR
{
    [CreateAssetMenu(fileName = "NewInspirationalItem", menuName = "Defense Properties/Inspirational Properties")]
    public class InspirationalDefenseProperties : DefenseProperties
    {
        public int inspirationPoints;
    }
}
