// Stand-in for Xilium.CefGlue's process messages and values (CEF): values are kept by type, and
// setting a list past its end grows it with nulls, as CEF does; see README.md.
using System.Collections.Generic;
using System.Linq;

namespace Xilium.CefGlue
{
    public sealed class CefProcessMessage
    {
        private CefProcessMessage(string name) { Name = name; }

        public string Name { get; }

        public CefListValue Arguments { get; } = new CefListValue();

        public static CefProcessMessage Create(string name) => new CefProcessMessage(name);
    }

    public enum CefValueType
    {
        Invalid,
        Null,
        Bool,
        Int,
        Double,
        String,
        Binary,
        Dictionary,
        List
    }

    public sealed class CefValue
    {
        internal static readonly CefValue INVALID = new CefValue(CefValueType.Invalid, null);
        internal static readonly CefValue NULL = new CefValue(CefValueType.Null, null);

        private readonly CefValueType _type;
        private readonly object _value;

        internal CefValue(CefValueType type, object value)
        {
            _type = type;
            _value = value;
        }

        public CefValueType GetValueType() => _type;

        public bool GetBool() => _value as bool? ?? false;

        public int GetInt() => _value as int? ?? 0;

        public double GetDouble() => _value as double? ?? 0;

        public string GetString() => _value as string;

        public CefDictionaryValue GetDictionary() => _value as CefDictionaryValue;
    }

    /// <summary>What a list and a dictionary share: values kept by type under a key.</summary>
    public abstract class CefValueStore<TKey>
    {
        internal readonly Dictionary<TKey, CefValue> Values = new Dictionary<TKey, CefValue>();

        public CefValue GetValue(TKey key) => Values.TryGetValue(key, out var value) ? value : CefValue.INVALID;

        public bool GetBool(TKey key) => GetValue(key).GetBool();

        public int GetInt(TKey key) => GetValue(key).GetInt();

        public double GetDouble(TKey key) => GetValue(key).GetDouble();

        public string GetString(TKey key) => GetValue(key).GetString();

        public CefDictionaryValue GetDictionary(TKey key) => GetValue(key).GetDictionary();

        public bool SetNull(TKey key) => Set(key, CefValue.NULL);

        public bool SetBool(TKey key, bool value) => Set(key, new CefValue(CefValueType.Bool, value));

        public bool SetInt(TKey key, int value) => Set(key, new CefValue(CefValueType.Int, value));

        public bool SetDouble(TKey key, double value) => Set(key, new CefValue(CefValueType.Double, value));

        public bool SetString(TKey key, string value) => Set(key, new CefValue(CefValueType.String, value));

        public bool SetDictionary(TKey key, CefDictionaryValue value) => Set(key, new CefValue(CefValueType.Dictionary, value));

        /// <summary>
        /// Always true here, with no read-only check; CEF's setters return false on a read-only
        /// value, such as the arguments of a received process message.
        /// </summary>
        protected virtual bool Set(TKey key, CefValue value)
        {
            Values[key] = value;
            return true;
        }
    }

    public sealed class CefListValue : CefValueStore<int>
    {
        public int Count => Values.Count;

        protected override bool Set(int index, CefValue value)
        {
            for (var gap = Count; gap < index; gap++)
                Values[gap] = CefValue.NULL;
            return base.Set(index, value);
        }
    }

    public sealed class CefDictionaryValue : CefValueStore<string>
    {
        public static CefDictionaryValue Create() => new CefDictionaryValue();

        public string[] GetKeys() => Values.Keys.ToArray();
    }
}
