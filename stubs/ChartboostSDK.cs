// Stand-in for the Chartboost ad service (ChartboostSDK): a plain stand-in that shows no ad. It writes a line
// when an interstitial shows.
using System;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");
        private readonly string name;

        private CBLocation(string name) { this.name = name; }

        public override string ToString() { return name; }
    }

    public static class Chartboost
    {
        public static void showInterstitial(CBLocation location) { Console.WriteLine("Chartboost: interstitial shown at " + location); }
    }
}
