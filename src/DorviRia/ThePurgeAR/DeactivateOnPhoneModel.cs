using UnityEngine;
namespace DorviRia.ThePurgeAR
{
    public class DeactivateOnPhoneModel : MonoBehaviour
    {

        public string phoneModel;

        void Awake()
        {

            if (phoneModel != string.Empty)
            {
                if (SystemInfo.deviceModel.ToLower().Contains(phoneModel.ToLower()))
                {
                    gameObject.SetActive(false);
                }
            }

        }

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }

}
