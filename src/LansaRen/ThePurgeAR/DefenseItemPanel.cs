/*
 * Runs one entry in the defense selection list: it shows an item's icon, shows a lock or damage
 * badge, and passes taps on to the parent SelectionPanel. InitializeItemPanel must run before
 * SelectItem or FadeIcon. It stores the item, finds the parent panel and records the icon's
 * starting alpha, which FadeIcon uses. Every frame the entry moves sideways by an amount that
 * grows with its distance from the vertical centre of the screen, which gives the list a curved
 * look.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LansaRen.ThePurgeAR
{
    public class DefenseItemPanel : MonoBehaviour
    {
        public DefenseItem item;
        public Image itemIcon;
        public Image itemBackgroundEffect;
        public RectTransform statusIconPanel;
        public Image statusIcon;
        public Sprite lockSprite;
        public Sprite noDamageSprite;
        public Sprite medDamageSprite;
        public Sprite maxDamageSprite;

        private SelectionPanel selectionPanel;

        private float fullAlpha;
        private float fadeAlpha;

        // Make items in VerticalLayoutGroup slide away from center horizontally as they are placed vertically
        float offsetAmount;
        

        void Awake()
        {
            offsetAmount = Screen.width * 0.035f;
        }

        void Start()
        {
            
        }

        void Update()
        {
            float normalizedYPos = transform.position.y / Screen.height; // 0 = bottom of screen, 1 = top of screen
            normalizedYPos = (normalizedYPos*2f) - 1f; // Remap to -1 to 1
            normalizedYPos *= normalizedYPos; // Make it ease out
            normalizedYPos *= offsetAmount;
            
            // Only local x is replaced; y and z stay under the layout's control. For example, an
            // entry at the very top or bottom gives (±1)² = 1, so x is 3.5% of the screen width,
            // while one at mid-screen gives x = 0.
            transform.localPosition = new Vector3(normalizedYPos, transform.localPosition.y, transform.localPosition.z); 
        }

        public void InitializeItemPanel(DefenseItem _item)
        {
            item = _item;

            selectionPanel = GetComponentInParent<SelectionPanel>();
            
            itemIcon.sprite = item.properties.icon;
            itemIcon.preserveAspect = true;
            // The faded alpha is a quarter of the alpha found at setup; a starting alpha of 1.0
            // fades to 0.25.
            fullAlpha = itemIcon.color.a;
            fadeAlpha = 0.25f * fullAlpha;

            itemBackgroundEffect.sprite = item.properties.icon;
            itemBackgroundEffect.preserveAspect = true;
        }

        public void SelectItem()
        {
            // Ground items play their own placement sound; every other location plays the generic
            // click.
            if(item.properties.location == DefenseLocation.floor)
            {
                UIAudioManager.instance.PlaySound(UIClipType.placeObjectGround);
            }
            else
            {
                UIAudioManager.instance.PlaySound(UIClipType.buttonClick);
            }
            
            selectionPanel.ItemSelected(item);
        }

        public void ActivateLockIcon(bool activate)
        {
            // The lock sprite is assigned even when hiding, so it replaces any damage sprite set
            // earlier.
            statusIcon.sprite = lockSprite;
            statusIconPanel.gameObject.SetActive(activate);
            
            // A locked item also has its icon dimmed, and unlocking brings the icon back to full
            // alpha.
            FadeIcon(activate);
        }

        public void SetStatusIcon(int damageLevel)
        {
            bool showIcon = true;
            
            // Levels 0 to 2 choose a damage sprite. Any other value, such as -1 or 3, hides the
            // badge and leaves the sprite as it was.
            switch(damageLevel)
            {
                case 0:
                    statusIcon.sprite = noDamageSprite;
                    break;
                case 1:
                    statusIcon.sprite = medDamageSprite;
                    break;
                case 2:
                    statusIcon.sprite = maxDamageSprite;
                    break;
                default:
                    showIcon = false;
                    break;
            }
            
            statusIconPanel.gameObject.SetActive(showIcon);
        }

        public void FadeIcon(bool fade)
        {
            if(fade)
            {
                Color col = new Color(itemIcon.color.r, itemIcon.color.g, itemIcon.color.b, fadeAlpha);
                itemIcon.color = col;
            }
            else
            {
                Color col = new Color(itemIcon.color.r, itemIcon.color.g, itemIcon.color.b, fullAlpha);
                itemIcon.color = col;
            }
        }
    }
}
