using RealSmoke.Config;
using Vintagestory.API.Common;
using Vintagestory.API.Server;

namespace RealSmoke;

/// <summary>
/// Mod entry: loads the config and registers the smoke entity and the entity and block entity
/// behaviours under the codes the JSON assets and patches use.
/// </summary>
public class RealSmokeModSystem : ModSystem
{
    private const string ConfigFileName = "realsmoke.json";

    public override void Start(ICoreAPI api)
    {
        // Without a file the defaults are used. Storing on every start writes the file with the
        // defaults at first start and adds settings a newer version brings.
        var config = api.LoadModConfig<RealSmokeConfig>(ConfigFileName) ?? new RealSmokeConfig();
        api.StoreModConfig(config, ConfigFileName);
        // Set on both sides, since the client tick of the smoke entity reads it too.
        RealSmokeConfig.Instance = config;

        api.RegisterEntity("EntitySmoke", typeof(EntitySmoke));

        // Codes as returned by each behaviour's PropertyName().
        api.RegisterEntityBehaviorClass("entitygasphysics", typeof(EntityBehaviorGasPhysics));
        api.RegisterEntityBehaviorClass("entityasphyxiate", typeof(EntityBehaviorAsphyxiate));

        api.RegisterBlockEntityBehaviorClass("RealSmokeEmitter", typeof(BlockEntityBehaviorRealSmokeEmitter));
        api.RegisterBlockEntityBehaviorClass("RealGasPump", typeof(BlockEntityBehaviorRealGasPump));
    }

    public override void StartServerSide(ICoreServerAPI api)
    {
        // The smoke entity counter is static, so it is reset for each world the server starts.
        SmokeUtils.Init();
    }
}
