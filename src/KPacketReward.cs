/*
 * Claims a reward of the chosen type and, on success, marks it claimed locally. The type is the
 * request code. Init supplies the mission id, which only the Achievement and Daily types send and
 * use.
 */
using UnityEngine;
using System.Collections;

public class KPacketReward : KNetPacket
{
	// reward type
	public enum RewardType : int {
		Achievement		= 50001,
		Daily			= 50002,
		DaySign			= 50003,
		Share			= 50004,
		Mile			= 50005
	}

	// reward id
	private int _rewardID;
	
	// reward type
	private RewardType _rewardType;

	// Gogo and callback
	public KPacketReward (RewardType rewardType, System.Action<int, string> callback) 
		: base(callback)
	{
		_rewardType = rewardType;
	}

	// Packet Pack
	public void Init (int id) {
		_rewardID = id;
	}
	
	// FIN
	public override int GetCode ()
	{
		return (int)_rewardType;
	}
		
	// set packet data
	public override void GenerateData ()
	{
		base.GenerateData ();
		if(_rewardType == RewardType.Achievement) {
			_dataTable["goal_id"] = _rewardID;
		}
		if(_rewardType == RewardType.Daily) {
			_dataTable["task_id"] = _rewardID;
		}
	}
	
	// handing data
	public override bool HandlingData (Hashtable data)
	{
		if (base.HandlingData(data)) {
			if(_rewardType == RewardType.Achievement) {
				// Finds the mission by the id given to Init rather than by any id in the reply.
				KMission mi = KMissionManager.Instance.GetAchievementByID(_rewardID);
				mi.rewarded = true;
			}else if(_rewardType == RewardType.Daily){
				KMission mi = KMissionManager.Instance.GetDailyByID(_rewardID);
				mi.rewarded = true;
			}else if(_rewardType == RewardType.DaySign){
				// Day sign has no id, so its status is set to 3 directly; Share and Mile only
				// trigger the callback.
				KDailySign.Instance.currStatus = 3;
			}
			SuccessCallBack();
			return true;
		}
		return false;
	}
}
