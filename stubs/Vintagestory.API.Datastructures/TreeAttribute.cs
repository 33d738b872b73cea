// Stand-in of the game's API (Vintagestory.API.Datastructures), written from this project's calls.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Vintagestory.API.Common;

namespace Vintagestory.API.Datastructures
{
    /// <summary>
    /// Keeps values as plain objects in a dictionary and writes them as UTF-8 JSON. The game's
    /// trees instead hold typed attribute classes, such as IntAttribute and FloatAttribute, and
    /// write a binary format.
    /// </summary>
    public interface IAttribute
    {
        object GetValue();
    }

    /// <summary>One value of a tree.</summary>
    public class ScalarAttribute : IAttribute
    {
        public object value;
        public ScalarAttribute(object value) { this.value = value; }
        public object GetValue() => value;
        public override string ToString() => value?.ToString() ?? "null";
    }

    public interface ITreeAttribute : IAttribute, IEnumerable<KeyValuePair<string, IAttribute>>
    {
        bool HasAttribute(string key);
        IAttribute GetAttribute(string key);
        void RemoveAttribute(string key);
        string GetString(string key, string defaultValue = null);
        void SetString(string key, string value);
        int GetInt(string key, int defaultValue = 0);
        void SetInt(string key, int value);
        bool GetBool(string key, bool defaultValue = false);
        void SetBool(string key, bool value);
        float GetFloat(string key, float defaultValue = 0);
        void SetFloat(string key, float value);
        double GetDouble(string key, double defaultValue = 0);
        void SetDouble(string key, double value);
        ItemStack GetItemstack(string key, ItemStack defaultValue = null);
        void SetItemstack(string key, ItemStack value);
        ITreeAttribute GetTreeAttribute(string key);
        void SetAttribute(string key, IAttribute value);
        ITreeAttribute Clone();
    }

    /// <summary>
    /// Typed key-value tree kept in a dictionary; numbers convert between int, float and double
    /// on read, as they do when the tree comes back from bytes.
    /// </summary>
    public class TreeAttribute : ITreeAttribute
    {
        protected readonly Dictionary<string, IAttribute> values = new Dictionary<string, IAttribute>();

        public IAttribute this[string key]
        {
            get => GetAttribute(key);
            set => SetAttribute(key, value);
        }

        public int Count => values.Count;
        public object GetValue() => this;
        public bool HasAttribute(string key) => values.ContainsKey(key);
        public IAttribute GetAttribute(string key) => values.TryGetValue(key, out var v) ? v : null;
        public virtual void RemoveAttribute(string key) { values.Remove(key); }
        public virtual void SetAttribute(string key, IAttribute value) { values[key] = value; }

        private object Get(string key) => values.TryGetValue(key, out var v) ? v.GetValue() : null;
        protected virtual void Set(string key, object value) => SetAttribute(key, new ScalarAttribute(value));

        public string GetString(string key, string defaultValue = null) => Get(key) as string ?? defaultValue;
        public void SetString(string key, string value) => Set(key, value);
        public int GetInt(string key, int defaultValue = 0) => Get(key) switch { int i => i, long l => (int)l, float f => (int)f, double d => (int)d, _ => defaultValue };
        public void SetInt(string key, int value) => Set(key, value);
        public bool GetBool(string key, bool defaultValue = false) => Get(key) is bool b ? b : defaultValue;
        public void SetBool(string key, bool value) => Set(key, value);
        public float GetFloat(string key, float defaultValue = 0) => Get(key) switch { float f => f, double d => (float)d, int i => i, long l => l, _ => defaultValue };
        public void SetFloat(string key, float value) => Set(key, value);
        public double GetDouble(string key, double defaultValue = 0) => Get(key) switch { double d => d, float f => f, int i => i, long l => l, _ => defaultValue };
        public void SetDouble(string key, double value) => Set(key, value);
        public ItemStack GetItemstack(string key, ItemStack defaultValue = null) => Get(key) as ItemStack ?? defaultValue;
        public void SetItemstack(string key, ItemStack value) => Set(key, value);
        public ITreeAttribute GetTreeAttribute(string key) => GetAttribute(key) as ITreeAttribute;

        public ITreeAttribute Clone()
        {
            var copy = new TreeAttribute();
            foreach (var kv in values)
                copy.values[kv.Key] = kv.Value is ITreeAttribute t ? t.Clone() : kv.Value is ScalarAttribute s && s.value is ItemStack st ? new ScalarAttribute(st.Clone()) : new ScalarAttribute(kv.Value.GetValue());
            return copy;
        }

        /// <summary>Copies every value of the other tree into this one, replacing what was there.</summary>
        public void CopyFrom(ITreeAttribute other)
        {
            values.Clear();
            foreach (var kv in other) values[kv.Key] = kv.Value;
        }

        public byte[] ToBytes()
        {
            return System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(ToPlain(), Settings));
        }

        public void FromBytes(byte[] data)
        {
            var plain = JsonConvert.DeserializeObject<Dictionary<string, object>>(System.Text.Encoding.UTF8.GetString(data), Settings);
            values.Clear();
            foreach (var kv in plain) values[kv.Key] = FromPlain(kv.Value);
        }

        public void ToBytes(BinaryWriter writer)
        {
            var bytes = ToBytes();
            writer.Write(bytes.Length);
            writer.Write(bytes);
        }

        public void FromBytes(BinaryReader reader)
        {
            FromBytes(reader.ReadBytes(reader.ReadInt32()));
        }

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

        private Dictionary<string, object> ToPlain()
        {
            var d = new Dictionary<string, object>();
            foreach (var kv in values) d[kv.Key] = kv.Value is TreeAttribute t ? t.ToPlain() : kv.Value.GetValue() is ItemStack st ? new StackRef(st) : kv.Value.GetValue();
            return d;
        }

        private static IAttribute FromPlain(object v)
        {
            if (v is Newtonsoft.Json.Linq.JObject jo)
            {
                var t = new TreeAttribute();
                foreach (var p in jo.Properties()) t.values[p.Name] = FromPlain(p.Value.Type == Newtonsoft.Json.Linq.JTokenType.Object ? p.Value : ((Newtonsoft.Json.Linq.JValue)p.Value).Value);
                return t;
            }
            if (v is Dictionary<string, object> dict)
            {
                var t = new TreeAttribute();
                foreach (var kv in dict) t.values[kv.Key] = FromPlain(kv.Value);
                return t;
            }
            if (v is StackRef sr) return new ScalarAttribute(sr.Resolve());
            if (v is long l) return new ScalarAttribute((int)l);
            // On load, every JSON whole number becomes an int and every fraction a float, so a
            // value set with SetDouble(0.1) comes back from bytes as a float. The game's binary
            // tree keeps it as a double.
            if (v is double d) return new ScalarAttribute((float)d);
            return new ScalarAttribute(v);
        }

        /// <summary>An item stack written into a tree's bytes by its code and size.</summary>
        private class StackRef
        {
            public string Code;
            public int Size;
            public byte[] Attributes;
            public StackRef() { }
            public StackRef(ItemStack st) { Code = st.Collectible.Code.ToString(); Size = st.StackSize; Attributes = (st.Attributes as TreeAttribute)?.ToBytes(); }
            public ItemStack Resolve()
            {
                var stack = Host.GameHost.ResolveStack(Code, Size);
                if (stack != null && Attributes != null) ((TreeAttribute)stack.Attributes).FromBytes(Attributes);
                return stack;
            }
        }

        public IEnumerator<KeyValuePair<string, IAttribute>> GetEnumerator() => values.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString()
        {
            var parts = new List<string>();
            foreach (var kv in values) parts.Add($"{kv.Key}={kv.Value}");
            return "{" + string.Join(", ", parts) + "}";
        }
    }

    /// <summary>
    /// The tree an entity shares with the other side; the host copies it to the client each tick.
    /// </summary>
    public class SyncedTreeAttribute : TreeAttribute
    {
        public readonly HashSet<string> DirtyPaths = new HashSet<string>();
        public bool AllDirty;

        /// <summary>
        /// Only records the path. The game's SyncedTreeAttribute also calls the listeners
        /// registered for that path when it is marked dirty.
        /// </summary>
        public void MarkPathDirty(string path) { DirtyPaths.Add(path); }
        public void MarkAllDirty() { AllDirty = true; }
    }
}
