/*
 * Publishes the enabled component as Instance, with a mode type and description; disabling clears
 * it.
 */
using UnityEngine;
public class KGameMode : MonoBehaviour {
	public enum ModeType{
		None,
		
	}
	public  static KGameMode Instance;
	public ModeType  modeType;
	public string modeDescription;

	void OnEnable(){
		Instance=this;
	}
	void OnDisable(){
		Instance=null;
	}

}
