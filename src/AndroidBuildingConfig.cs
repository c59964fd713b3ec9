/*
 * Settings of the Android build. channelID is the store channel the build is made for; KConfig
 * reads it in Awake to pick the channel's payment settings.
 */
public static class AndroidBuildingConfig
{
	public const KConfig.ChannelName channelID = KConfig.ChannelName.channel_91;
}
