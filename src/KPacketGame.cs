/*
 * Reports the start and end of a run to the server, with the game type doubling as the request
 * code (40000 or 40001). The In reply stores a game id in KUser.gameID, and the Out request sends
 * that id back with the run's totals, so In must complete before Out is generated. The Out reply
 * refreshes the month score, high score and level.
 */
using UnityEngine;
using System.Collections;

public class KPacketGame : KNetPacket
{
	// game type
	public enum GameType {
		In 		= 40000,
		Out 	= 40001
	}

	public const string gameCoinKey = "game_coin";
	public const string gameScoreKey = "game_socre";
	public const string gameExpKey = "game_exp";
	
	// game type
	private GameType _gameType;
	
	// game type and call back
	public KPacketGame (GameType gameType, System.Action<int, string> callback) 
		: base(callback)
	{
		_gameType = gameType;
	}
	
	// game code
	public override int GetCode ()
	{
		return (int)_gameType;
	}
	
	// set packet data
	public override void GenerateData ()
	{
		base.GenerateData ();
	
		// Only the end-of-run request adds fields; an In request sends just what the base class
		// fills.
		if(_gameType == GameType.Out) {
			_dataTable[gameIDKey] = KUser.gameID;
			_dataTable[gameCoinKey] = KGameManager.Instance.gameCoin;
			_dataTable[gameScoreKey] = KGameManager.Instance.gameScore;
			// Experience is computed at send time and truncated to an int.
			_dataTable[gameExpKey] = (int)KGameManager.Instance.GameExpCaculate();
			_dataTable[distKey] = KGameManager.Instance.gameDist;
			_dataTable["star"] = KGameManager.Instance.ReadOjbectNum(KGameManager.starKey);
			_dataTable["big_coin"] = KGameManager.Instance.ReadOjbectNum(KGameManager.bigCoinKey);
			_dataTable["passby"] = KGameManager.Instance.ReadOjbectNum(KGameManager.nearMissKey);
			// These numbered keys carry more KGameManager counters alongside the named ones above.
			_dataTable["351"] = KGameManager.Instance.ReadOjbectNum(KGameManager.starKey);
			_dataTable["352"] = KGameManager.Instance.ReadOjbectNum(KGameManager.magnetKey);
			_dataTable["353"] = KGameManager.Instance.ReadOjbectNum(KGameManager.speedupKey);
			_dataTable["354"] = KGameManager.Instance.ReadOjbectNum(KGameManager.giantKey);
			_dataTable["355"] = KGameManager.Instance.ReadOjbectNum(KGameManager.bonusStarKey);
		}
	}
	
	// handing data
	public override bool HandlingData (Hashtable data)
	{
		if (base.HandlingData(data)) {
			
			if(_gameType == GameType.In) {
				// This cast throws unless the In reply holds an int game id.
				KUser.gameID = (int)data[gameIDKey];
			}else if(_gameType == GameType.Out) {
				if(data.ContainsKey(scoreKey)) {
					KUser.monthScore = (int)data[scoreKey];
				}
				if(data.ContainsKey(hiScoreKey)) {
					KUser.highScore = (int)data[hiScoreKey];
				}
				// Starts at 0 so a reply with exp but no level still gives a value: exp 40 alone
				// gives 0.4. A reply with neither sets userLevel to 0.
				float lvBase = 0f;
				if(data.ContainsKey(levelKey)) {
					lvBase = (int)data[levelKey];
				}
				if(data.ContainsKey(expKey)) {
					float lvExp = (int)data[expKey];
					lvBase += (lvExp*0.01f);
				}
				KUser.userLevel = lvBase;
			}
			
			// Success is reported through Callback with code 0 and "true" instead of
			// SuccessCallBack.
			Callback(0, "true");
			return true;
		}
		return false;
	}
}
