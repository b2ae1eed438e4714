/*
 * Static helpers for toggling buttons, raycasting screen points against AR trackables and
 * shuffling lists in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.ARFoundation;
using Random = System.Random;
using UnityEngine.Experimental.XR;

namespace LansaRen.ThePurgeAR
{
   public class Utilities
    {
        public static void MakeButtonsInteractable(Button button, bool interactable)
        {
            
            // Wraps the single button in a list so both overloads share one loop.
            List<Button> buttons = new List<Button>();
            buttons.Add(button);

            MakeButtonsInteractable(buttons, interactable);
        }

        public static void MakeButtonsInteractable(List<Button> buttons, bool interactable)
        {
            foreach (Button button in buttons)
            {
                button.interactable = interactable;
            }
        }

        // SCREEN RAYCAST STUFF
        public static List<ARRaycastHit> CameraTrackablesHits(ARSessionOrigin _sessionOrigin, Vector2 _screenPoint, TrackableType trackableTypeMask = TrackableType.All)
        {
            // A new list is filled on every call, holding only hits of the types in
            // trackableTypeMask, which is all types by default.
            List<ARRaycastHit> arRaycastHits = new List<ARRaycastHit>();
            _sessionOrigin.Raycast(_screenPoint, arRaycastHits, trackableTypeMask);

            return arRaycastHits;
        }

        // LIST STUFF
        public static void ShuffleList<T>(List<T> list)
        {
            // Fisher-Yates shuffle: position i swaps with a random index from i to Count-1,
            // because Next's upper bound is exclusive. With 3 items, i=0 picks from 0..2 and i=1
            // from 1..2, so every order is equally likely.
            Random random = new Random();
            for (int i = 0; i < list.Count; i++)
            {
                SwapItems(list, i, random.Next(i, list.Count));
            }
        }

        public static void SwapItems<T>(List<T> items, int i, int j)
        {
            T t = items[i];
            items[i] = items[j];
            items[j] = t;
        }
    }
}
