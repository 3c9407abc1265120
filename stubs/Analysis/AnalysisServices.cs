// Stand-in for the maker's analytics service: it sends nothing and only writes a trace line.
using System.Diagnostics;

namespace GoogleAnalysis.Shared
{
    /// <summary>
    /// The distribution channels that the program is packaged for.
    /// </summary>
    public enum DataServicesPlatform
    {
        Official = 1,
        Qihu360 = 2,
        Tencent = 3,
        Lenovo = 4,
        Put = 5,
        Onlinedown = 6,
        Kingsoft = 7,
        CNET = 8,
        DuoTe = 9,
        Huawei = 16,
    }

    public static class AnalysisServices
    {
        public static void SendDataBuriedPoint(string eventName) => Trace.WriteLine("analytics: " + eventName);

        public static void SendExceptionTrack(string log) => Trace.WriteLine("analytics exception: " + log);
    }
}
