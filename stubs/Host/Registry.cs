// Stand-in of the game's host machinery, written from this project's calls: the class registries,
// and the item, block and entity types read from each domain's JSON type files.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Datastructures;

namespace Host
{
    public partial class ClassRegistry
    {
        public readonly Dictionary<string, Type> ItemClasses = new Dictionary<string, Type> { ["Item"] = typeof(Item) };
        public readonly Dictionary<string, Type> BlockClasses = new Dictionary<string, Type> { ["Block"] = typeof(Block) };
        public readonly Dictionary<string, Type> BlockEntityClasses = new Dictionary<string, Type>();
        public readonly Dictionary<string, Type> BlockEntityBehaviorClasses = new Dictionary<string, Type>();
        public readonly Dictionary<string, Type> EntityClasses = new Dictionary<string, Type> { ["EntityPlayer"] = typeof(EntityPlayer), ["Entity"] = typeof(Entity) };
        public readonly Dictionary<string, Type> EntityBehaviorClasses = new Dictionary<string, Type>();
        public readonly Dictionary<string, Type> EntityRendererClasses = new Dictionary<string, Type>();

        /// <summary>The type files of every domain, after patches: "itemtypes", "blocktypes", "entities".</summary>
        public readonly Dictionary<string, List<(string domain, JObject json)>> TypeFiles = new Dictionary<string, List<(string, JObject)>>();

        public readonly Dictionary<AssetLocation, EntityProperties> EntityTypes = new Dictionary<AssetLocation, EntityProperties>();

        public EntityBehavior CreateEntityBehavior(string code, Entity entity)
        {
            if (code == null || !EntityBehaviorClasses.TryGetValue(code, out var type)) return null;
            return (EntityBehavior)Activator.CreateInstance(type, entity);
        }

        public BlockEntityBehavior CreateBlockEntityBehavior(string name, BlockEntity be)
        {
            if (name == null || !BlockEntityBehaviorClasses.TryGetValue(name, out var type)) return null;
            return (BlockEntityBehavior)Activator.CreateInstance(type, be);
        }

        public Entity CreateEntity(EntityProperties type)
        {
            if (!EntityClasses.TryGetValue(type.Class ?? "Entity", out var cls)) throw new InvalidOperationException($"entity class {type.Class} of {type.Code} is not registered");
            var entity = (Entity)Activator.CreateInstance(cls);
            entity.Code = type.Code;
            return entity;
        }

        /// <summary>Each type file expanded by its variant groups: (code, variant states, the file).</summary>
        public IEnumerable<(AssetLocation code, Dictionary<string, string> variant, JObject json)> Expand(string category)
        {
            if (!TypeFiles.TryGetValue(category, out var files)) yield break;
            foreach (var (domain, json) in files)
            {
                string code = json["code"].ToString();
                var baseCode = code.Contains(':') ? new AssetLocation(code) : new AssetLocation(domain, code);
                var combos = new List<(string path, Dictionary<string, string> variant)> { (baseCode.Path, new Dictionary<string, string>()) };
                if (json["variantgroups"] is JArray groups)
                {
                    foreach (JObject group in groups)
                    {
                        string groupCode = group["code"].ToString();
                        // Every group multiplies the codes so far by its states. The game's other
                        // combine modes and its skipVariants and allowedVariants lists are not
                        // read here.
                        combos = combos.SelectMany(c => group["states"].Select(s => (c.path + "-" + s, new Dictionary<string, string>(c.variant) { [groupCode] = s.ToString() }))).ToList();
                    }
                }
                foreach (var (path, variant) in combos) yield return (new AssetLocation(baseCode.Domain, path), variant, json);
            }
        }

        /// <summary>Makes the side's items and blocks from the type files; ids count from 1 (block 0 is air).</summary>
        public void CreateCollectibles(SideApi side)
        {
            var air = new Block { Code = new AssetLocation("game:air"), Class = "Block", AllSidesOpaque = false, IsSolid = false };
            side.HostWorld.AddBlock(air);
            foreach (var (code, variant, json) in Expand("blocktypes"))
            {
                string cls = json["class"]?.ToString() ?? "Block";
                if (!BlockClasses.TryGetValue(cls, out var type)) throw new InvalidOperationException($"block class {cls} of {code} is not registered");
                var block = (Block)Activator.CreateInstance(type);
                Fill(block, code, variant, json, cls);
                block.EntityClass = json["entityClass"]?.ToString();
                if (json["entityBehaviors"] is JArray beb) block.BlockEntityBehaviors = beb.Select(t => new JsonObject(t)).ToList();
                if (json["sidesOpaque"] != null) block.AllSidesOpaque = (bool)json["sidesOpaque"];
                if (json["solid"] != null) block.IsSolid = (bool)json["solid"];
                side.HostWorld.AddBlock(block);
            }
            foreach (var (code, variant, json) in Expand("itemtypes"))
            {
                string cls = json["class"]?.ToString() ?? "Item";
                if (!ItemClasses.TryGetValue(cls, out var type)) throw new InvalidOperationException($"item class {cls} of {code} is not registered");
                var item = (Item)Activator.CreateInstance(type);
                Fill(item, code, variant, json, cls);
                side.HostWorld.AddItem(item);
            }
        }

        private static void Fill(CollectibleObject c, AssetLocation code, Dictionary<string, string> variant, JObject json, string cls)
        {
            c.Code = code;
            c.Class = cls;
            c.Variant = variant;
            c.Attributes = new JsonObject(json["attributes"]);
            // Only code, class, variant, attributes, maxstacksize and attackpower are taken from
            // the file. ByType forms and the other properties the game reads keep their defaults.
            if (json["maxstacksize"] != null) c.MaxStackSize = (int)json["maxstacksize"];
            if (json["attackpower"] != null) c.AttackPower = (float)json["attackpower"];
        }

        public void CreateEntityTypes()
        {
            EntityTypes.Clear();
            foreach (var (code, variant, json) in Expand("entities"))
            {
                var props = new EntityProperties
                {
                    Code = code,
                    Class = json["class"]?.ToString() ?? "Entity",
                    Attributes = new JsonObject(json["attributes"]),
                    Variant = variant,
                };
                // Of an entity file, only class, attributes, a top-level behaviors array,
                // hitboxSize, eyeHeight and the client renderer name are read. The other sections
                // the game reads leave the properties at their defaults.
                if (json["behaviors"] is JArray behaviors) props.BehaviorsAsJsonObj = behaviors.Select(b => new JsonObject(b)).ToList();
                if (json["hitboxSize"] is JObject hb) props.HitBoxSize = new Vec2f((float)hb["x"], (float)hb["y"]);
                if (json["eyeHeight"] != null) props.EyeHeight = (double)json["eyeHeight"];
                if (json["client"] is JObject client) props.Client.Renderer = client["renderer"]?.ToString();
                EntityTypes[code] = props;
            }
        }
    }
}
