// Stand-in for the maker's launch, purchase and exception reporting: it sends nothing and only
// writes a trace line.
using System;
using System.Diagnostics;
using GoogleAnalysis.Shared;
using NetPowAnalysis.MsgModels;

namespace NetPowAnalysis
{
    public static class NetPowAnalysisManager
    {
        public static void ReportAppLaunch(string packName, string version, DataServicesPlatform platform, long firstLaunchUnixTime, long lastLaunchUnixTime)
            => Trace.WriteLine($"report launch: {packName} {version} {platform} {firstLaunchUnixTime} {lastLaunchUnixTime}");

        public static void ReportException(Exception exception) => Trace.WriteLine("report exception: " + exception);

        public static void ReportPurchase(PurchaseEventParamModel.PurchaseCategory category, int amount, string unit, string channel, string orderNo, bool success)
            => Trace.WriteLine($"report purchase: {category} {amount} {unit} {channel} {orderNo} {success}");
    }
}

namespace NetPowAnalysis.MsgModels
{
    public class PurchaseEventParamModel
    {
        public enum PurchaseCategory
        {
            Unknown,
            DayVip,
            MonthVip,
            YearVip,
            ForeverVip,
        }
    }
}
