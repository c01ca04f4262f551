// Stand-in for the billing library's store database (SIS.DBManager): a plain stand-in, no store or billing
// service behind it. Funds are kept per currency for the run, from 0. Nothing is purchased or selected: only a
// test's own call to SetPurchased or SetSelected sets one, and Clear puts the run's store back.
using System.Collections.Generic;

namespace SIS
{
    public class DBManager : UnityEngine.MonoBehaviour
    {
        private static readonly Dictionary<string, int> funds = new Dictionary<string, int>();
        private static readonly HashSet<string> purchased = new HashSet<string>();
        private static readonly HashSet<string> selected = new HashSet<string>();

        // The DBManager of the scene, else null.
        public static DBManager GetInstance() { return FindObjectOfType<DBManager>(); }

        public static bool isPurchased(string id) { return purchased.Contains(id); }

        public static bool isSelected(string id) { return selected.Contains(id); }

        public static int GetFunds(string currency)
        {
            int value;
            return funds.TryGetValue(currency, out value) ? value : 0;
        }

        public static void IncreaseFunds(string currency, int value) { funds[currency] = GetFunds(currency) + value; }

        public static void SetPurchased(string id) { purchased.Add(id); }

        public static void SetSelected(string id) { selected.Add(id); }

        public static void Clear()
        {
            funds.Clear();
            purchased.Clear();
            selected.Clear();
        }
    }
}
