// Stand-in of the game's host machinery, written from this project's calls: assets by
// "domain:path" from each source's assets/<domain>/ folder, translations and JSON patches.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Vintagestory.API.Common;
using Vintagestory.API.Config;

namespace Host
{
    public class Asset : IAsset
    {
        public AssetLocation Location { get; set; }
        public string Name => Path.GetFileName(Location.Path);
        public byte[] Data { get; set; }
        public string ToText() => System.Text.Encoding.UTF8.GetString(Data);
        public T ToObject<T>() => JsonConvert.DeserializeObject<T>(ToText());
    }

    public class AssetManager : IAssetManager
    {
        private readonly Dictionary<AssetLocation, string> files = new Dictionary<AssetLocation, string>();
        private readonly Dictionary<AssetLocation, Asset> loaded = new Dictionary<AssetLocation, Asset>();
        /// <summary>Which asset a byte array came from, so a texture made from it can be named in the draw log.</summary>
        public readonly Dictionary<byte[], AssetLocation> SourceOfData = new Dictionary<byte[], AssetLocation>(ReferenceEqualityComparer.Instance);

        /// <summary>Adds every file under folder/assets/&lt;domain&gt;/.</summary>
        public void AddSource(string folder)
        {
            string assets = Path.Combine(folder, "assets");
            if (!Directory.Exists(assets)) return;
            foreach (var domainDir in Directory.GetDirectories(assets))
            {
                string domain = Path.GetFileName(domainDir).ToLowerInvariant();
                foreach (var file in Directory.GetFiles(domainDir, "*", SearchOption.AllDirectories))
                {
                    string rel = Path.GetRelativePath(domainDir, file).Replace('\\', '/');
                    files[new AssetLocation(domain, rel)] = file;
                }
            }
        }

        public bool Exists(AssetLocation location) => files.ContainsKey(location);

        public IAsset TryGet(AssetLocation location)
        {
            if (loaded.TryGetValue(location, out var asset)) return asset;
            if (!files.TryGetValue(location, out var file)) return null;
            asset = new Asset { Location = location, Data = File.ReadAllBytes(file) };
            loaded[location] = asset;
            SourceOfData[asset.Data] = location;
            return asset;
        }

        public IAsset Get(AssetLocation location) => TryGet(location) ?? throw new FileNotFoundException("asset not found: " + location);

        public List<IAsset> GetMany(string pathBegins, string domain = null)
        {
            return files.Keys
                .Where(l => l.Path.StartsWith(pathBegins) && (domain == null || l.Domain == domain))
                .OrderBy(l => l.ToString(), StringComparer.Ordinal)
                .Select(l => TryGet(l)).ToList();
        }

        /// <summary>Fills Lang from every domain's lang/en.json.</summary>
        public void LoadTranslations()
        {
            Lang.Entries.Clear();
            foreach (var asset in GetMany("lang/en.json"))
            {
                foreach (var kv in asset.ToObject<Dictionary<string, string>>())
                {
                    string key = kv.Key.Contains(':') ? kv.Key : asset.Location.Domain + ":" + kv.Key;
                    Lang.Entries[key] = kv.Value;
                }
            }
        }

        /// <summary>Reads the type files, applies every domain's patches ("add" only) and hands them to the registry.</summary>
        public void LoadTypes(ClassRegistry registry)
        {
            var byFile = new Dictionary<AssetLocation, JObject>();
            foreach (var category in new[] { "itemtypes", "blocktypes", "entities" })
            {
                foreach (var asset in GetMany(category + "/").Where(a => a.Location.Path.EndsWith(".json")))
                {
                    var json = JObject.Parse(asset.ToText());
                    // A type's code is in the domain of the mod whose file it is.
                    if (json["code"] != null && !json["code"].ToString().Contains(':')) json["code"] = asset.Location.Domain + ":" + json["code"];
                    byFile[asset.Location] = json;
                }
            }
            foreach (var asset in GetMany("patches/").Where(a => a.Location.Path.EndsWith(".json")))
            {
                foreach (JObject patch in JArray.Parse(asset.ToText()))
                {
                    var target = new AssetLocation(patch["file"].ToString());
                    // Only the op and file fields decide here whether a patch is applied; the game
                    // also reads a patch's side, condition, dependsOn and enabled fields before
                    // applying it.
                    if (patch["op"]?.ToString() != "add" || !byFile.TryGetValue(target, out var json)) continue;
                    Add(json, patch["path"].ToString(), patch["value"]);
                }
            }
            registry.TypeFiles.Clear();
            foreach (var kv in byFile)
            {
                string category = kv.Key.Path.Split('/')[0];
                if (!registry.TypeFiles.TryGetValue(category, out var list)) registry.TypeFiles[category] = list = new List<(string, JObject)>();
                list.Add((kv.Key.Domain, kv.Value));
            }
        }

        /// <summary>A JSON patch "add": a path like /entityBehaviors/- appends to that array, making it if missing.</summary>
        private static void Add(JObject root, string path, JToken value)
        {
            var parts = path.Trim('/').Split('/');
            JToken node = root;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                var next = node[parts[i]];
                if (next == null)
                {
                    next = parts[i + 1] == "-" ? new JArray() : new JObject();
                    ((JObject)node)[parts[i]] = next;
                }
                node = next;
            }
            string last = parts[^1];
            if (node is JArray array)
            {
                if (last == "-") array.Add(value.DeepClone());
                else array.Insert(int.Parse(last), value.DeepClone());
            }
            else ((JObject)node)[last] = value.DeepClone();
        }
    }
}
