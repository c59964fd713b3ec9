/*
 * Base component holding an item's name, display name, ID and description, plus the
 * handleBehaviour options used by collectables.
 */
using UnityEngine;

public class KItem : MonoBehaviour {

	
	public string itemName;
	
	public string itemDisplayName;
	
	public string itemID;
	
	public string itemDescription;
	
	public enum handleBehaviour
	{
		None,
		Despawn,
		Destroy,
		Disable,
	}
	
	public virtual void Start()
	{

	}
	
	public virtual void Update()
	{
	}
	
}
