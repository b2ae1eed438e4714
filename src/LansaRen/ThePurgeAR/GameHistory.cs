/*
 * Keeps the player's progress in one static GameData object and writes it to a binary file under
 * Application.persistentDataPath. LoadGameData must run first, since every other method reads
 * currentGameData; it creates fresh data when no file exists. The progress methods only change
 * memory, so SaveGameData must be called to keep their changes. Item damage is stored by position
 * in a DefenseItemSet. UpdateItemStats records it, and GetItemStats reapplies it only when
 * VerifyCorrectItemSet finds the saved names in the same order as the set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace LansaRen.ThePurgeAR
{
    [System.Serializable]
    public class GameData
    {
        /// <summary>
        /// Starts at 1, so a new save is on its first purge with none survived.
        /// </summary>
        public int currentPurge = 1;
        public int highestSurvivedPurge;
        public int unlockIndex;

        /// <summary>
        /// One entry per item, in the same order as the DefenseItemSet it was taken from.
        /// </summary>
        public List<ItemSaveData> itemData = new List<ItemSaveData>();
    }

    [System.Serializable]
    public class ItemSaveData
    {
        public string displayName;
        public string name;
        /// <summary>
        /// Health lost, as naturalDefensePoints minus current health; it stays 0 for items without
        /// ActiveDefenseProperties.
        /// </summary>
        public int itemDamage;
    }

    public class GameHistory
    {
        /// <summary>
        /// Begins with a slash because it is appended directly to persistentDataPath.
        /// </summary>
        static string fileNameString = "/PurgeGameData.dat";

        public static GameData currentGameData;

        /// <summary>
        /// Limits deserialization to the save types and their list and array forms; any other type
        /// named in the file throws SerializationException, so the load fails rather than creating
        /// that type.
        /// </summary>
        sealed class GameDataBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);

                if (type == typeof(GameData) || type == typeof(ItemSaveData) || type == typeof(List<ItemSaveData>) || type == typeof(ItemSaveData[]))
                {
                    return type;
                }

                throw new SerializationException("Unexpected type in saved game data: " + typeName);
            }
        }

        public static void SaveGameData()
        {
            BinaryFormatter bf = new BinaryFormatter();
            // File.Create truncates an existing save, so each call rewrites the whole file.
            FileStream file = File.Create(Application.persistentDataPath + fileNameString);

            bf.Serialize(file, currentGameData);
            file.Close();

            Debug.Log("Game data saved.");
        }

        public static void LoadGameData()
        {
            if (File.Exists(Application.persistentDataPath + fileNameString))
            {
                BinaryFormatter bf = new BinaryFormatter { Binder = new GameDataBinder() };
                using FileStream file = File.Open(Application.persistentDataPath + fileNameString, FileMode.Open);
                // Replaces the in-memory data entirely; nothing from the previous object is kept.
                currentGameData = (GameData)bf.Deserialize(file);
                file.Close();
            }
            else
            {
                currentGameData = new GameData();
                Debug.Log("No saved game data found.");
            }
        }

        public static void DeleteGameData()
        {
            // Leaves currentGameData null, so LoadGameData must run again before other calls, as
            // StartupManager.DeleteGameSaves does.
            currentGameData = null;

            if (File.Exists(Application.persistentDataPath + fileNameString))
            {
                File.Delete(Application.persistentDataPath + fileNameString);
                Debug.Log("Game data deleted.");
            }
            else
            {
                Debug.Log("Game data deletion attempted, no saved data found.");
            }
        }

        public static void ClearItemDamage()
        {
            currentGameData.itemData.Clear();
        }

        /// <summary>
        /// currentPurge advances before the comparison: from 3 with highest 2, it becomes 4, then 2
        /// &lt; 4 - 1 sets highest to 3 and returns true.
        /// </summary>
        public static bool UpdatePurgeCounts(int purgeSetCount)
        {
            bool newHighscore = false;

            currentGameData.currentPurge++;

            if (currentGameData.highestSurvivedPurge < currentGameData.currentPurge - 1)
            {
                currentGameData.highestSurvivedPurge = currentGameData.currentPurge - 1;
                newHighscore = true;
            }

            return newHighscore;
        }

        public static void SetCurrentPurge(int purgeNum)
        {
            currentGameData.currentPurge = purgeNum;
            // Marks every purge before purgeNum as survived: 5 gives highest 4, and 1 gives 0.
            currentGameData.highestSurvivedPurge = Mathf.Clamp(purgeNum - 1, 0, purgeNum);
        }

        public static void ClearPurgeCount()
        {
            // Leaves highestSurvivedPurge and the item damage untouched.
            currentGameData.currentPurge = 1;            
        }

        public static void UpdateUnlockIndex(int index)
        {
            currentGameData.unlockIndex = index;            
        }

        public static void UpdateItemStats(DefenseItemSet set)
        {
            // Rebuilt from scratch so the saved list always matches the set's count and order.
            currentGameData.itemData.Clear();
            int count = 0;
            foreach (DefenseItem item in set.items)
            {
                // name and displayName are the fields VerifyCorrectItemSet later compares against
                // the set.
                ItemSaveData data = new ItemSaveData() { name = set.items[count].name, displayName = set.items[count].properties.displayName };
                currentGameData.itemData.Add(data);

                if (item.properties is ActiveDefenseProperties)
                {
                    ActiveDefenseProperties activeItem = (ActiveDefenseProperties)item.properties;
                    // For example, 100 natural points at 70 health stores 30.
                    data.itemDamage = activeItem.naturalDefensePoints - activeItem.CurrentHealth();
                }

                count++;
            }
        }

        public static void GetItemStats(DefenseItemSet set)
        {
            // A save that does not match is discarded, and the items keep their present health.
            if (!VerifyCorrectItemSet(set))
            {
                currentGameData.itemData.Clear();
                return;
            }


            int count = 0;
            foreach (DefenseItem item in set.items)
            {
                if (item.properties is ActiveDefenseProperties)
                {
                    ActiveDefenseProperties activeItem = (ActiveDefenseProperties)item.properties;
                    // Repairing first applies the saved damage to full health, not on top of
                    // damage already taken, so 30 saved damage on 100 points gives 70 again.
                    activeItem.RepairDefense();
                    activeItem.DamageDefense(currentGameData.itemData[count].itemDamage);
                }
                count++;
            }
        }

        static bool VerifyCorrectItemSet(DefenseItemSet set)
        {
            Debug.Log("Verifying item set.");
            bool saveSetIsCorrect = true;
            
            // Make sure damages and items count matches.
            if(currentGameData.itemData.Count == 0 || currentGameData.itemData.Count != set.items.Count)
            {
                // An empty saved list counts as a mismatch even when the set is also empty.
                Debug.Log("Saved item set does not exist or is the wrong size.  Size = " + currentGameData.itemData.Count);
                if (currentGameData.itemData.Count > 0)
                {
                    Debug.Log("CURRENT GAME DATA ITEMS:");
                    foreach (ItemSaveData data in currentGameData.itemData)
                    {
                        Debug.Log(data.displayName);
                    }
                }

                saveSetIsCorrect = false;
                return saveSetIsCorrect;
            }

            // Check out against every item
            int count = 0;
            // Every item is checked even after a mismatch; one differing name or displayName fails
            // the whole set.
            foreach (DefenseItem item in set.items)
            {
                if (item.properties.displayName != currentGameData.itemData[count].displayName)
                {
                    saveSetIsCorrect = false;
                }

                if (item.name != currentGameData.itemData[count].name)
                {
                    saveSetIsCorrect = false;
                }
                
                count++;
            }

            return saveSetIsCorrect;
        }
    } 
}
