/*
 * Collects the small framework pieces that the game's services build on. A component created on
 * first use runs coroutines for plain classes. A static event per payload type carries messages
 * between publishers and subscribers. There are clock and ISO-week helpers, and the IProvider
 * lifecycle that every service follows. DataStore reads its JSON file on Awake, keeps edits in
 * memory and rewrites the file on Save, on Destroy or when a setter is passed save true. A lazily
 * created ContextManager holds the values for bound texts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace BrataRen.Framework.SceneAttach
{
    /// <summary>
    /// Runs coroutines for plain classes on a hidden object that lasts for the whole run.
    /// </summary>
    public class SceneAttachment : MonoBehaviour
    {
        private static SceneAttachment instance;

        private static SceneAttachment GetInstance()
        {
            // Unity's overloaded == also counts a destroyed component as null, so a new GameObject
            // and component are created; coroutines that ran on the destroyed one ended with it.
            if (instance == null)
            {
                instance = new GameObject("~SceneAttachment").AddComponent<SceneAttachment>();
            }
            return instance;
        }

        /// <summary>
        /// StartCoroutine runs the routine up to its first yield before returning; keep the
        /// returned handle, because DetachCoroutine needs it to stop the routine.
        /// </summary>
        public static Coroutine AttachCoroutine(IEnumerator routine)
        {
            return GetInstance().StartCoroutine(routine);
        }

        public static void DetachCoroutine(Coroutine routine)
        {
            GetInstance().StopCoroutine(routine);
        }
    }
}

namespace BrataRen.Framework.Bridge
{
    /// <summary>
    /// Each closed type, such as EventBridge&lt;int&gt; or EventBridge&lt;string&gt;, has its own
    /// static event, so publishers and subscribers are matched by payload type alone.
    /// </summary>
    public static class EventBridge<T>
    {
        public static event Action<T> OnEvent;

        public static void PublishEvent(T value)
        {
            // With no subscribers the event is null, and invoking it would throw; handlers run
            // synchronously, in the order they subscribed.
            if (OnEvent != null)
            {
                OnEvent(value);
            }
        }
    }
}

namespace BrataRen.Framework.Utils
{
    public static class TimeUtils
    {
        /// <summary>
        /// Seconds since the Unix epoch.
        /// </summary>
        public static int Now()
        {
            // ToUnixTimeSeconds returns a long; the unchecked cast is exact only while the count
            // stays at or below int.MaxValue, 2147483647, and wraps to a negative number after
            // that.
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }
}

namespace BrataRen.Framework.Util
{
    public static class WeekUtil
    {
        /// <summary>
        /// The ISO week of a date, such as "2026-W50"; weekOffset -1 gives the week before.
        /// </summary>
        public static string Key(int weekOffset = 0)
        {
            // The offset is whole weeks counted in UTC days, so the key changes at UTC midnight
            // rather than local midnight; weekOffset -1 moves back 7 days.
            DateTime day = DateTime.UtcNow.AddDays(7 * weekOffset);
            // ISOWeek.GetYear is used instead of day.Year because late December days can belong to
            // week 01 of the next ISO year. The "00" format pads week 5 to "05", so keys of one
            // year sort correctly as strings.
            return ISOWeek.GetYear(day) + "-W" + ISOWeek.GetWeekOfYear(day).ToString("00");
        }
    }
}

namespace BrataRen.Framework.Services
{
    /// <summary>
    /// GameServices.Initialize calls Awake on every provider before it calls Start on any, so a
    /// Start may rely on all providers having woken.
    /// </summary>
    public interface IProvider
    {
        void Awake();
        void Start();
        void Destroy();
    }
}

namespace BrataRen.Framework.Services.Database
{
    /// <summary>
    /// Keyed values kept in a JSON file under Application.persistentDataPath.
    /// </summary>
    public class DataStore : IProvider
    {
        /// <summary>
        /// Every value is held as text; GetInt and SetInt convert with the invariant culture.
        /// </summary>
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>
        /// The pairs as the file holds them: JsonUtility writes no dictionary.
        /// </summary>
        [Serializable]
        public class Pairs
        {
            /// <summary>
            /// keys and values are parallel lists: entry i of keys belongs to entry i of values.
            /// </summary>
            public List<string> keys;
            public List<string> values;
        }

        private string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "db.json"); }
        }

        public void Awake()
        {
            // When there is no file the store stays empty and every getter returns its default.
            if (File.Exists(FilePath))
            {
                Pairs pairs = JsonUtility.FromJson<Pairs>(File.ReadAllText(FilePath));
                // The loop is driven by keys.Count, so values must hold at least as many entries;
                // if a key repeats, the later pair wins.
                for (int i = 0; i < pairs.keys.Count; i++)
                {
                    values[pairs.keys[i]] = pairs.values[i];
                }
            }
        }

        public void Start()
        {
        }

        public void Destroy()
        {
            Save();
        }

        public int GetInt(string key, int defaultValue)
        {
            // int.Parse throws a FormatException if the stored text is not an integer, for example
            // a non-numeric value written with SetString under the same key.
            return values.ContainsKey(key) ? int.Parse(values[key], CultureInfo.InvariantCulture) : defaultValue;
        }

        public void SetInt(string key, int value, bool save = false)
        {
            SetString(key, value.ToString(CultureInfo.InvariantCulture), save);
        }

        public string GetString(string key, string defaultValue)
        {
            return values.ContainsKey(key) ? values[key] : defaultValue;
        }

        public void SetString(string key, string value, bool save = false)
        {
            values[key] = value;
            // With the default save false, the change lives only in memory until Save, Destroy or
            // a later call with save true.
            if (save)
            {
                Save();
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            // An unmodified Dictionary enumerates Keys and Values in the same order, so the two
            // lists stay aligned; the whole file is rewritten on each call.
            File.WriteAllText(FilePath, JsonUtility.ToJson(new Pairs { keys = new List<string>(values.Keys), values = new List<string>(values.Values) }));
        }
    }
}

namespace BrataRen.Framework.Services.StoreSystem
{
    public struct Product
    {
        public string id;
        public string localPrice;
        public string currencyText;
    }

    public enum StoreError
    {
        PRODUCTS_NOT_FETCHED,
        PRODUCT_NOT_AVAILABLE,
        PURCHASE_CANCELLED,
        ALREADY_OWNED,
        STORE_ERROR
    }

    public interface IStore
    {
        bool didFetchProducts { get; }
        Product[] products { get; }
        void FetchProducts(Action<bool> onComplete);
        void RestorePurchases(Action<bool, Product[]> onComplete);
        Product? GetProductWithID(string id);
        void PurchaseProductWithID(string id, Func<Product, bool> onSuccess, Action<StoreError> onFail);
    }
}

namespace BrataRen.Framework.Services.Advertising
{
    public enum BannerPosition
    {
        BottomCenter
    }
}

namespace BrataRen.Framework.Services.Analytics
{
    public enum Environment
    {
        Production
    }

    public static class AnalyticsServiceConstants
    {
        public const string CONTEXT_NAME = "Context_Analytics";
        public const string ENVIRONMENT = "environment";
        public const string APPLICATION_ID = "application_id";
        public const string ADJUST_APP_TOKEN = "adjust_app_token";
        public const string ADJUST_ATTRIBUTION_EVENT_TOKEN = "adjust_attribution_event_token";
        public const string ADJUST_REVENUE_EVENT_TOKEN = "adjust_revenue_event_token";
        public const string ADJUST_CUSTOM_EVENT_TOKEN_MAP = "adjust_custom_event_token_map";
    }
}

namespace BrataRen.DataBinding.Core
{
    /// <summary>
    /// The values that the scene's bound texts show, by key.
    /// </summary>
    public class ContextManager
    {
        private static ContextManager inst;

        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static ContextManager Inst
        {
            get { return inst ?? (inst = new ContextManager()); }
        }

        public void Init()
        {
            // Clears every value, so anything Set before Init is lost.
            values.Clear();
        }

        public void Set(string key, object value)
        {
            values[key] = value;
        }

        public object Get(string key)
        {
            object value;
            // A missing key and a key stored with null both give null.
            return values.TryGetValue(key, out value) ? value : null;
        }
    }
}
