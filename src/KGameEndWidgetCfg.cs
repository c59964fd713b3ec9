/*
 * Draws weighted random treasure boxes, each with a weighted random reward amount, and credits
 * drawn rewards to the evolution-material counters in KGameState. Awake sums both weight tables
 * once, so the totals match the tables as they stood at Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class KGameEndWidgetCfg : MonoBehaviour
{
    [System.Serializable]
    public class TreasureBox{    
        public int boxIndex;    
        public int boxWeight;
        public string boxIcon;
    }

    [System.Serializable]
    public class BoxReward{
        public int rewardNum;
        public int rewardWeight;
    }

    [System.Serializable]
    public class Box
    {
        public int boxIndex;
        public int reward;
		public string boxIcon;
    }

    public static KGameEndWidgetCfg Instance;
    
	public TreasureBox[] boxs;
	public BoxReward[] boxRewards;
	
    private int _boxWeight;
    private int _rewardWeight;
    
    void Awake()
    {
        Instance = this;
		
		for (int i = 0; i < boxs.Length; i++) {
			_boxWeight += boxs[i].boxWeight;
		}
		
		for (int i = 0; i < boxRewards.Length; i++) {
			_rewardWeight += boxRewards[i].rewardWeight;
		}
    }

    /// <summary>
    /// Returns null for a non-positive count, otherwise one Box per draw. Each draw picks r in [0,
    /// total) and walks the table, subtracting weights until r falls below one. With weights 5, 3,
    /// 2 and r = 6, the first weight leaves 1, and 1 &lt; 3 picks the second box. The reward is
    /// chosen the same way from boxRewards.
    /// </summary>
    public Box[] SelectBox(int boxNum)
    {
        if (boxNum <= 0)
        {
            return null;
        }
        
        Box[] boxes = new Box[boxNum];
        
		List<Box> boxList = new List<Box>();
		
		for (int i = 0; i < boxNum; i++) {
			int rand_postion = Random.Range(0, _boxWeight);
			
			for (int j = 0; j < boxs.Length; j++) {
				int box_weight = boxs[j].boxWeight;
				if (rand_postion < boxs[j].boxWeight) {
					
	                int rewardPosition = Random.Range(0, _rewardWeight);
					for (int k = 0; k < boxRewards.Length; k ++) {
	                    int value = boxRewards[k].rewardWeight;;
	                    if (rewardPosition < value)
	                    {
	                        Box b = new Box();
	                        b.boxIndex = boxs[j].boxIndex;
	                        b.reward = boxRewards[k].rewardNum;
							b.boxIcon = boxs[j].boxIcon;
	                        boxList.Add(b);
	                        break;
	                    }
	                    else
	                    {
	                        rewardPosition -= value;
	                    }
	                }
					// Stops the box walk once a box is chosen, whether or not a reward was found
					// for it.
					break;
				} else {
					rand_postion -= box_weight;
				}
			}
		}
		
		boxes = boxList.ToArray();
        return boxes;
    }

    /// <summary>
    /// Box indices 1 to 4 map to the four material levels. Any other index is ignored, as is a null
    /// or empty array.
    /// </summary>
    public void AddEvolutionMaterial(Box[] box)
    {
        if (box == null || box.Length == 0)
        {
            return;
        }
        for (int i = 0; i < box.Length; i++)
        {
            switch (box[i].boxIndex)
            {
                case 1:
                    KGameState.EvolutionMatLv1 += box[i].reward;
                    break;
                case 2:
                    KGameState.EvolutionMatLv2 += box[i].reward;
                    break;
                case 3:
                    KGameState.EvolutionMatLv3 += box[i].reward;
                    break;
                case 4:
                    KGameState.EvolutionMatLv4 += box[i].reward;
                    break;
            }
        }
    }
}
