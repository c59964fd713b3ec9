/*
 * Base mini-game component whose player setup and end hooks do nothing unless overridden.
 */
using UnityEngine;

public class KIMiniGame : MonoBehaviour
{
	public virtual void SetPlayer(KPlayer kPlayer)
	{
		
	}

	public virtual void EndGame()
	{
		
	}

}
