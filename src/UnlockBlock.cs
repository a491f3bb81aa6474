/*
 * While enabled, Initialize runs at each level initialization and after each new unlock reported
 * by UnlockController. It turns blockType into one slot index shared by unlockedPrefabs and
 * previews. Once that type is unlocked, the block swaps itself for the prefab in that slot under
 * the same parent. Otherwise it shows only the preview in that slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnlockBlock : MonoBehaviour 
{  
    public UnlockBlockType blockType;
    
    public List<GameObject> unlockedPrefabs;
    public List<GameObject> previews;
    
    // Methods
    //
    // Private Methods
    //
    private void Initialize()
    {
        // Types above value 11 fold back into the lower slots: value 13 gives 12, then 2; value 15
        // gives 14, which becomes 6.
        int index = (int)(blockType - 1);
        
        if (index > 10)
        {
            if (index == 14)
            {
                index = 6;
            }
            else
            {
                index -= 10;
            }
        }

        if (blockType != UnlockBlockType.None && UnlockController.me.HasUnlocked(blockType))
        {
            if (index >= unlockedPrefabs.Count || index < 0)
            {
                return;
            }
            Instantiate(unlockedPrefabs[index], base.transform.position, base.transform.rotation).transform.SetParent(base.transform.parent);
            Destroy(base.gameObject);
        }
        else
        {
            for (int i = 0; i < this.previews.Count; i++)
            {
                this.previews[i].SetActive(i == index);
            }
        }
    }

    private void OnEnable()
    {
        LevelController.OnInitializeLevel += Initialize;
        UnlockController.OnSwitch += Initialize;
    }

    private void OnDisable()
    {
        LevelController.OnInitializeLevel -= Initialize;
        UnlockController.OnSwitch -= Initialize;
    }
}
