using UnityEngine;


/// <summary>
/// 起始动画效果
/// 
/// 起始动态效果，因为障碍物都要进行滑动，这个滑动只有在起始时才用到，
/// 所以做了分类，当起始是。
/// 当调用起始动画时，展示的是开始动画。
/// </summary>
public class KStartAnim : MonoBehaviour
{

    private KItemObstacle[] kItemObstacles; // 障碍物集合

    private KItemObstacle kitemObstacle; // 障碍物对象

    public static KStartAnim I;


    public float delayStart = 0.1f;

    /// <summary>
    /// Starts true so Update stays idle until startAnim clears it.
    /// </summary>
    private bool isAnimStarted = true;

	void Awake() {
		I = this;
    }

    public void Update() {

        if (!isAnimStarted)
        {
            delayStart = delayStart - Time.deltaTime;
            if (delayStart < 0)
            {

                Debug.Log("快跑啦");
                isAnimStarted = true;
                //获得障碍物集合
                kItemObstacles = this.gameObject.GetComponentsInChildren<KItemObstacle>();
                int index = kItemObstacles.Length;
                //遍历每个障碍物
                while (index-- > 0)
                {
                    //获得障碍物
                    kitemObstacle = kItemObstacles[index];

                    // Detaching first keeps each obstacle alive when the holder is destroyed
                    // below.
                    kitemObstacle.transform.parent = null;
                    kitemObstacle.OnHit();
                }
                KItemObstacle.isMoveAble = true;
                Destroy(this.gameObject);
            }
        
        }
    
    }

	public void startAnim(){
        Debug.Log("调用开始");
        isAnimStarted = false;
	}

}
