/*
 * The quality level the player picks in settings: 0 low, 1 medium, 2 high (the default). It is
 * kept through KGameState. Effects whose Level is above it are not created (KCreate), footsteps
 * need more than low, and scenery pieces marked high quality need high (KPiece).
 * spawnFrameRate is the share of the other scenery pieces that are spawned.
 */
using UnityEngine;

public class KQuality : MonoBehaviour
{
	public enum Level
	{
		Low,
		Medium,
		High
	}

	public static KQuality Instance;

	public float spawnFrameRate = 1.0f;

	private const string deviceLevelKey = "dev_lv";

	public static int DeviceLevel
	{
		get { return KGameState.GetInt(deviceLevelKey, (int)Level.High); }
	}

	public int deviceLevel
	{
		get { return DeviceLevel; }
		set { KGameState.SetInt(deviceLevelKey, value); }
	}

	public int _deviceLevel
	{
		get { return DeviceLevel; }
	}

	void Awake()
	{
		Instance = this;
	}
}
