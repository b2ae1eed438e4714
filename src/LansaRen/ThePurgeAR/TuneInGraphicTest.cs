/*
 * Test helper that loads the dynamic image through DynamicTuneIn and shows it in a RawImage at the
 * texture's own pixel size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LansaRen.ThePurgeAR
{
    public class TuneInGraphicTest : MonoBehaviour
    {
        public RawImage image;

        public void TestLoadImage()
        {
            DynamicTuneIn.Load(OnLoaded);
        }


        void OnLoaded(Texture2D tex)
        {
            Debug.Log("we did it");
            image.texture = tex;
            image.SetNativeSize();
        }
    }
}
