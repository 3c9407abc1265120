using GoogleAnalysis.Shared;

namespace EasyPay
{
    /// <summary>
    /// The program's entry to the account: Initialize creates DefaultAccount for the channel.
    /// </summary>
    public static class UserAccountHelper
    {
        public static NationUserAccount DefaultAccount { get; private set; }

        /// <summary>
        /// The channel the program was packaged for.
        /// </summary>
        public static DataServicesPlatform CurrentPlatform { get; private set; }

        /// <summary>
        /// When true, closing the store dialog offers no leave window.
        /// </summary>
        public static bool IsDisplayAdvertisement { get; set; }

        public static void Initialize(string weixinAppId, string weixinAppSecret, string alipayAppId, string payAppId, string payAppSecret, string channelName, string version, string firstLaunchTime, DataServicesPlatform platform)
        {
            CurrentPlatform = platform;
            DefaultAccount = new NationUserAccount(channelName);
        }
    }
}
