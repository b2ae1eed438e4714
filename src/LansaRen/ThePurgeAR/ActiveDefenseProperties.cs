/*
 * Asset type for active defences that tracks accumulated damage against a base point value, with
 * repair clearing it and LoadDamage restoring a saved amount.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaRen.ThePurgeAR
{
    [CreateAssetMenu(fileName = "NewActiveDefenseItem", menuName = "Defense Properties/Active Defense Properties")]
    public class ActiveDefenseProperties : DefenseProperties
    {

        public int naturalDefensePoints;
        public float maxAnimationTime = 2f;

        public int damageRate = 2;
        public List<AudioClip> attackAudioClips = new List<AudioClip>();

        /// <summary>
        /// Held on the asset instance, so every user of the same asset shares it; health is not
        /// clamped, e.g. 10 points with damage 3 then 9 gives -2.
        /// </summary>
        int damage = 0;

        public void DamageDefense (int damageDone)
        {
            damage += damageDone;
        }

        public void RepairDefense ()
        {
            damage = 0;
        }

        public int CurrentHealth ()
        {
            return naturalDefensePoints - damage;
        }

        public void LoadDamage (int _damage)
        {
            damage = _damage;
        }
    }

}
