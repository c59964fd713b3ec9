/*
 * Lists gift items as award ID and count pairs, and publishes them through Instance on OnEnable.
 */
using UnityEngine;

public class KZalroniaGiftCfg : MonoBehaviour
{
    [System.Serializable]
    public class Items
    {
        public int awardID;
        public int awardCount;        
    }

    public static KZalroniaGiftCfg Instance;
    public Items[] zalroniaItems;

    void OnEnable()    {
		
            Instance = this;
   	 }

}
