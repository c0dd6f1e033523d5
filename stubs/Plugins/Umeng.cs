// Stand-in for the Umeng analytics SDK: starting it does nothing, as no analytics service is rebuilt.
namespace Umeng
{
	public class Analytics
	{
		public static void StartWithAppKeyAndChannelId(string appKey, string channelId) { }
	}
}
