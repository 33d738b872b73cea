/*
 * Keeps the mod's tunable machine settings in one object and stores it as a JSON file through the
 * game API's mod-config calls. Load reads the file named by the static filename. If the result is
 * null, or its fileversion is not "2.0.2", Load builds a default instance from the field
 * initializers, stores it with Save and returns that instead. Each setting is a public field with
 * its default in the initializer, and most sit beside a string field with readable help text.
 * Separator and heading strings group the settings into general, fuel, battery and four
 * per-environment blocks. Nothing here checks a value against the limits those texts mention.
 */
using System;
using Vintagestory.API.Common;

namespace brirazo.src
{
    /// <summary>
    /// An instance is both the live settings and the object handed to LoadModConfig and
    /// StoreModConfig, so its fields are what gets read from and written to the file.
    /// </summary>
    public class VMModConfig
    {
        /// <summary>
        /// Load compares this against the literal "2.0.2". A new instance always carries that
        /// value, so a file written by Save passes the check on the next load. If this initializer
        /// and the literal in Load stop matching, every load will throw the stored file away and
        /// rewrite the defaults.
        /// </summary>
        public string fileversion = "2.0.2";

        /// <summary>
        /// Returns the loaded config when it exists and has the current version. Otherwise it
        /// returns a default instance that has just been stored under filename. On a version
        /// mismatch all values are replaced rather than merged, so any edits in an older file are
        /// lost.
        /// </summary>
        public static VMModConfig Load(ICoreAPI api)
        {
            VMModConfig config = null;
            // Reads the file named by the static filename into a VMModConfig, overwriting the null
            // set on the line above.
            config = api.LoadModConfig<VMModConfig>(filename);
            // A null result is treated as having no config yet. Defaults are created and saved so
            // the file exists and can be edited for the next load.
            if (config == null)
            {
                // The parameterless constructor gives every field its initializer value, including
                // fileversion "2.0.2".
                config = new VMModConfig();
                Save(api, config);
                VMReferences.Logger("<<<================================>>>");
                VMReferences.Logger(" Config created. (PelviRio Machines) ");
                VMReferences.Logger("<<<================================>>>");
            }
            else if(!config.fileversion.Equals("2.0.2"))
            {
                // On a stale version the stored object is discarded as a whole, not patched, and
                // the default instance overwrites the same file.
                config = new VMModConfig();
                Save(api, config);
                VMReferences.Logger("<<<================================>>>");
                VMReferences.Logger("  Reset config. (PelviRio Machines)  ");
                VMReferences.Logger("<<<================================>>>");
            }
            // All three paths reach this banner. After a create or reset, the log shows two
            // banners, and the second one always reports a load.
            VMReferences.Logger("<<<================================>>>");
            VMReferences.Logger("  Loaded config. (PelviRio Machines) ");
            VMReferences.Logger("<<<================================>>>");
            // In the create and reset paths the caller gets the same object that was just written,
            // so the file and the returned values match.
            return config;
        }

        

        /// <summary>
        /// Writes the whole object under the shared static filename. Load calls this with a fresh
        /// default instance, which is also how the file first appears.
        /// </summary>
        public static void Save(ICoreAPI api, VMModConfig config)
        {
            api.StoreModConfig<VMModConfig>(config, filename);
        }

        public static void ApplyConfigs(ICoreAPI api, VMModConfig config)
        {
        }

        /// <summary>
        /// S01 through S05 and S05A hold only a separator string, and nothing in this class reads
        /// them. Like the description and heading strings, they are ordinary fields beside the
        /// settings in the same object.
        /// </summary>
        public string S01 = "================================";
        /// <summary>
        /// This is static, so it is one value for the whole process, and Load and Save both locate
        /// the file through it. Changing it at run time redirects both methods.
        /// </summary>
        public static string filename = "BriraZoConfig.json";

        //General Config
        public string General_Settings = "General settings.";
        /// <summary>
        /// The help strings are never parsed. Editing the default or limit written in one changes
        /// nothing, and the Min and Max figures they quote are not enforced by Load.
        /// </summary>
        public string Machine_PlayerDamageDurability_Description = "Should player attacks damage machine's durability? [Default: true]";
        public bool Machine_PlayerDamageDurability = true;
        public string Machine_EngineRunningSounds_Description = "Should machine engine sounds play while running? [Default: true]";
        public bool Machine_EngineRunningSounds = true;
        public string Machine_LockedBackSeat_NonOwnerMountable_Description = "Should non-owner players be able to sit in the back seat of locked machines? [Default: true]";
        public bool Machine_LockedBackSeat_NonOwnerMountable = true;
        public string Machine_NoPlayerDrivingTurnOff_Description = "Amount of time it takes for empty machines to turn off in seconds? [Default: 30, Min:1]";
        /// <summary>
        /// This is an int, so the idle shutdown time is held in whole seconds only.
        /// </summary>
        public int Machine_NoPlayerDrivingTurnOff = 30;

        public string Description_MACHINE_FUELAMOUNT = "Amount of fuel machine pellets and chargers item, in seconds. . [Default: 30, Min:1]";
        /// <summary>
        /// Both fuel values are ints that default to 30. By default, a pellet's fuel amount and the
        /// time to convert one pellet are therefore the same number of seconds.
        /// </summary>
        public int MACHINE_FUELAMOUNT = 30;
        public string Description_MACHINE_FUELTICKTIME = "Amount of time it takes to convert a machine pellet to fuel, in seconds. [Default: 30, Min:1]";
        public int MACHINE_FUELTICKTIME = 30;

        public string Machine_Basic_MaxDurability_Description = "Max durability of basic machines. (int)[Default: 20, Min: 1]";
        /// <summary>
        /// The default of 20 matches every per-type MaxDurability below, but they are separate
        /// fields, so changing this one leaves those untouched.
        /// </summary>
        public int Machine_Basic_MaxDurability = 20;

        public string S05A = "================================";
        public string Description_MACHINE_NOBATTERY_MAXBATTERYCAPACITY = "Max stored energy of all machines without extra batteries. [Default: 600, Min: 1, Max: ???]";
        /// <summary>
        /// The four battery tiers default to 600, 1800, 3600 and 14400. Each step multiplies by 3,
        /// then 2, then 4, so a mastercraft battery holds 24 times the no-battery capacity.
        /// </summary>
        public int MACHINE_NOBATTERY_MAXBATTERYCAPACITY = 600;

        public string Description_MACHINE_BASIC_MAXBATTERYCAPACITY = "Max stored energy of all machines with a basic battery. [Default: 1800, Min: 1, Max: ???]";
        public int MACHINE_BASIC_MAXBATTERYCAPACITY = 1800;

        public string Description_MACHINE_ADVANCED_MAXBATTERYCAPACITY = "Max stored energy of all machines with an advanced battery. [Default: 3600, Min: 1, Max: ???]";
        public int MACHINE_ADVANCED_MAXBATTERYCAPACITY = 3600;

        public string Description_MACHINE_MASTERCRAFT_MAXBATTERYCAPACITY = "Max stored energy of all machines with a mastercraft battery. [Default: 14400, Min: 1, Max: ???]";
        /// <summary>
        /// The per-type MaxBatteryCapacity fields below also default to 3600, the same as the
        /// advanced tier. They are independent fields and do not refer to this one.
        /// </summary>
        public int MACHINE_MASTERCRAFT_MAXBATTERYCAPACITY = 14400;

        //Flying
        public string S02 = "================================";
        /// <summary>
        /// This is heading text only. The flying, ground, sea and underwater blocks each repeat the
        /// same five settings for darter, carrier and hauler, giving 4 x 3 x 5 = 60 per-type
        /// values.
        /// </summary>
        public string Flying_Machine_Type_Settings = "Flying Machine settings.";
        public string Machine_Flying_Darter_MaxDurability_Description = "Max durability of flying darter machines. (int)[Default: 20, Min: 1]";
        /// <summary>
        /// All twelve per-type MaxDurability defaults across the four blocks are 20, and all twelve
        /// MaxBatteryCapacity defaults are 3600.
        /// </summary>
        public int Machine_Flying_Darter_MaxDurability = 20;
        public string Machine_Flying_Darter_MaxBatteryCapacity_Description = "Max durability of flying darter machines. (int)[Default: 3600, Min: 1]";
        public int Machine_Flying_Darter_MaxBatteryCapacity = 3600;
        public string Machine_Flying_Darter_MaxSpeedHorizontal_Description = "Forward/Backward speeds of flying darter machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        /// <summary>
        /// Flying horizontal speed drops by 0.5 per kind: darter 2, carrier 1.5, hauler 1. The
        /// ground, sea and underwater blocks use the same 0.5 step down from their own darter
        /// value.
        /// </summary>
        public float Machine_Flying_Darter_MaxSpeedHorizontal = 2f;
        public string Machine_Flying_Darter_MaxSpeedAngular_Description = "Turning speeds of flying darter machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        /// <summary>
        /// All three flying kinds share angular 0.5 and vertical 1.0. Within this block, only
        /// horizontal speed sets them apart by default.
        /// </summary>
        public float Machine_Flying_Darter_MaxSpeedAngular = 0.5f;
        public string Machine_Flying_Darter_MaxSpeedVertical_Description = "Up/Down speeds of flying darter machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        public float Machine_Flying_Darter_MaxSpeedVertical = 1.0f;

        public string Machine_Flying_Carrier_MaxDurability_Description = "Max durability of flying carrier machines. (int)[Default: 20, Min: 1]";
        public int Machine_Flying_Carrier_MaxDurability = 20;
        public string Machine_Flying_Carrier_MaxBatteryCapacity_Description = "Max durability of flying carrier machines. (int)[Default: 3600, Min: 1]";
        public int Machine_Flying_Carrier_MaxBatteryCapacity = 3600;
        public string Machine_Flying_Carrier_MaxSpeedHorizontal_Description = "Forward/Backward speeds of flying carrier machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        public float Machine_Flying_Carrier_MaxSpeedHorizontal = 1.5f;
        public string Machine_Flying_Carrier_MaxSpeedAngular_Description = "Turning speeds of flying carrier machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        public float Machine_Flying_Carrier_MaxSpeedAngular = 0.5f;
        public string Machine_Flying_Carrier_MaxSpeedVertical_Description = "Up/Down speeds of flying carrier machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        public float Machine_Flying_Carrier_MaxSpeedVertical = 1.0f;

        public string Machine_Flying_Hauler_MaxDurability_Description = "Max durability of flying hauler machines. (int)[Default: 20, Min: 1]";
        public int Machine_Flying_Hauler_MaxDurability = 20;
        public string Machine_Flying_Hauler_MaxBatteryCapacity_Description = "Max durability of flying hauler machines. (int)[Default: 3600, Min: 1]";
        public int Machine_Flying_Hauler_MaxBatteryCapacity = 3600;
        public string Machine_Flying_Hauler_MaxSpeedHorizontal_Description = "Forward/Backward speeds of flying hauler machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        /// <summary>
        /// Hauler has the lowest horizontal default in every block: 1 flying, 3 ground, 5 sea and 5
        /// underwater.
        /// </summary>
        public float Machine_Flying_Hauler_MaxSpeedHorizontal = 1f;
        public string Machine_Flying_Hauler_MaxSpeedAngular_Description = "Turning speeds of flying hauler machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        public float Machine_Flying_Hauler_MaxSpeedAngular = 0.5f;
        public string Machine_Flying_Hauler_MaxSpeedVertical_Description = "Up/Down speeds of flying hauler machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        public float Machine_Flying_Hauler_MaxSpeedVertical = 1.0f;

        //Grounded
        public string S03 = "================================";
        /// <summary>
        /// The ground block gives all three kinds angular 1.5 and vertical 1.5, so again only
        /// horizontal speed differs between them.
        /// </summary>
        public string Ground_Machine_Type_Settings = "Ground Machine settings.";
        public string Machine_Ground_Darter_MaxDurability_Description = "Max durability of ground darter machines. (int)[Default: 20, Min: 1]";
        public int Machine_Ground_Darter_MaxDurability = 20;
        public string Machine_Ground_Darter_MaxBatteryCapacity_Description = "Max durability of ground darter machines. (int)[Default: 3600, Min: 1]";
        public int Machine_Ground_Darter_MaxBatteryCapacity = 3600;
        public string Machine_Ground_Darter_MaxSpeedHorizontal_Description = "Forward/Backward speeds of ground darter machines. (float)[Default: 2.0f, Min: 0.01f]";
        /// <summary>
        /// A new or reset config gets its value from the initializer only. The bracketed default
        /// inside the description string is never read.
        /// </summary>
        public float Machine_Ground_Darter_MaxSpeedHorizontal = 4f;
        public string Machine_Ground_Darter_MaxSpeedAngular_Description = "Turning speeds of ground darter machines. (float)[Default: 0.5f, Min: 0.01f]";
        /// <summary>
        /// Ground angular speed of 1.5 is three times the flying value of 0.5 for each kind.
        /// </summary>
        public float Machine_Ground_Darter_MaxSpeedAngular = 1.5f;
        public string Machine_Ground_Darter_MaxSpeedVertical_Description = "Up/Down speeds of ground darter machines. (float)[Default: 1.5f, Min: 0.01f]";
        public float Machine_Ground_Darter_MaxSpeedVertical = 1.5f;

        public string Machine_Ground_Carrier_MaxDurability_Description = "Max durability of ground carrier machines. (int)[Default: 20, Min: 1]";
        public int Machine_Ground_Carrier_MaxDurability = 20;
        public string Machine_Ground_Carrier_MaxBatteryCapacity_Description = "Max durability of ground carrier machines. (int)[Default: 3600, Min: 1]";
        public int Machine_Ground_Carrier_MaxBatteryCapacity = 3600;
        public string Machine_Ground_Carrier_MaxSpeedHorizontal_Description = "Forward/Backward speeds of ground carrier machines. (float)[Default: 1.5f, Min: 0.01f]";
        /// <summary>
        /// With the 0.5 step, the ground carrier sits between darter 4 and hauler 3.
        /// </summary>
        public float Machine_Ground_Carrier_MaxSpeedHorizontal = 3.5f;
        public string Machine_Ground_Carrier_MaxSpeedAngular_Description = "Turning speeds of ground carrier machines. (float)[Default: 0.5f, Min: 0.01f]";
        public float Machine_Ground_Carrier_MaxSpeedAngular = 1.5f;
        public string Machine_Ground_Carrier_MaxSpeedVertical_Description = "Up/Down speeds of ground carrier machines. (float)[Default: 1.25f, Min: 0.01f]";
        public float Machine_Ground_Carrier_MaxSpeedVertical = 1.5f;

        public string Machine_Ground_Hauler_MaxDurability_Description = "Max durability of ground hauler machines. (int)[Default: 20, Min: 1]";
        public int Machine_Ground_Hauler_MaxDurability = 20;
        public string Machine_Ground_Hauler_MaxBatteryCapacity_Description = "Max durability of ground hauler machines. (int)[Default: 3600, Min: 1]";
        public int Machine_Ground_Hauler_MaxBatteryCapacity = 3600;
        public string Machine_Ground_Hauler_MaxSpeedHorizontal_Description = "Forward/Backward speeds of ground hauler machines. (float)[Default: 1.0f, Min: 0.01f]";
        /// <summary>
        /// The ground horizontal defaults of 4, 3.5 and 3 are each twice the matching flying value
        /// plus 1.
        /// </summary>
        public float Machine_Ground_Hauler_MaxSpeedHorizontal = 3f;
        public string Machine_Ground_Hauler_MaxSpeedAngular_Description = "Turning speeds of ground hauler machines. (float)[Default: 0.5f, Min: 0.01f]";
        public float Machine_Ground_Hauler_MaxSpeedAngular = 1.5f;
        public string Machine_Ground_Hauler_MaxSpeedVertical_Description = "Up/Down speeds of ground hauler machines. (float)[Default: 1.0f, Min: 0.01f]";
        public float Machine_Ground_Hauler_MaxSpeedVertical = 1.5f;

        //Sea
        public string S04 = "================================";
        /// <summary>
        /// The sea and underwater blocks share the horizontal defaults 6, 5.5 and 5. They differ in
        /// angular speed (2.5 versus 1.5) and vertical speed (1.0 versus 2.0).
        /// </summary>
        public string Sea_Machine_Type_Settings = "Sea Machine settings.";
        public string Machine_Sea_Darter_MaxDurability_Description = "Max durability of sea darter machines. (int)[Default: 20, Min: 1]";
        public int Machine_Sea_Darter_MaxDurability = 20;
        public string Machine_Sea_Darter_MaxBatteryCapacity_Description = "Max durability of sea darter machines. (int)[Default: 3600, Min: 1]";
        public int Machine_Sea_Darter_MaxBatteryCapacity = 3600;
        public string Machine_Sea_Darter_MaxSpeedHorizontal_Description = "Forward/Backward speeds of sea darter machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        /// <summary>
        /// The sea darter's 6 ties with the underwater darter for the highest horizontal default of
        /// all twelve kinds.
        /// </summary>
        public float Machine_Sea_Darter_MaxSpeedHorizontal = 6.0f;
        public string Machine_Sea_Darter_MaxSpeedAngular_Description = "Turning speeds of sea darter machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        /// <summary>
        /// A sea angular speed of 2.5 is the largest angular default of the four blocks, five times
        /// the flying value.
        /// </summary>
        public float Machine_Sea_Darter_MaxSpeedAngular = 2.5f;
        public string Machine_Sea_Darter_MaxSpeedVertical_Description = "Up/Down speeds of sea darter machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        public float Machine_Sea_Darter_MaxSpeedVertical = 1.0f;

        public string Machine_Sea_Carrier_MaxDurability_Description = "Max durability of sea carrier machines. (int)[Default: 20, Min: 1]";
        public int Machine_Sea_Carrier_MaxDurability = 20;
        public string Machine_Sea_Carrier_MaxBatteryCapacity_Description = "Max durability of sea carrier machines. (int)[Default: 3600, Min: 1]";
        public int Machine_Sea_Carrier_MaxBatteryCapacity = 3600;
        public string Machine_Sea_Carrier_MaxSpeedHorizontal_Description = "Forward/Backward speeds of sea carrier machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        /// <summary>
        /// The sea carrier follows the same 0.5 step below the darter as in every other block.
        /// </summary>
        public float Machine_Sea_Carrier_MaxSpeedHorizontal = 5.5f;
        public string Machine_Sea_Carrier_MaxSpeedAngular_Description = "Turning speeds of sea carrier machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        public float Machine_Sea_Carrier_MaxSpeedAngular = 2.5f;
        public string Machine_Sea_Carrier_MaxSpeedVertical_Description = "Up/Down speeds of sea carrier machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        public float Machine_Sea_Carrier_MaxSpeedVertical = 1.0f;

        public string Machine_Sea_Hauler_MaxDurability_Description = "Max durability of sea hauler machines. (int)[Default: 20, Min: 1]";
        public int Machine_Sea_Hauler_MaxDurability = 20;
        public string Machine_Sea_Hauler_MaxBatteryCapacity_Description = "Max durability of sea hauler machines. (int)[Default: 3600, Min: 1]";
        public int Machine_Sea_Hauler_MaxBatteryCapacity = 3600;
        public string Machine_Sea_Hauler_MaxSpeedHorizontal_Description = "Forward/Backward speeds of sea hauler machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        /// <summary>
        /// The sea hauler's 5 is the lowest sea horizontal default and matches the underwater
        /// hauler.
        /// </summary>
        public float Machine_Sea_Hauler_MaxSpeedHorizontal = 5f;
        public string Machine_Sea_Hauler_MaxSpeedAngular_Description = "Turning speeds of sea hauler machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        public float Machine_Sea_Hauler_MaxSpeedAngular = 2.5f;
        public string Machine_Sea_Hauler_MaxSpeedVertical_Description = "Up/Down speeds of sea hauler machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        public float Machine_Sea_Hauler_MaxSpeedVertical = 1.0f;

        //Underwater
        public string S05 = "================================";
        /// <summary>
        /// The underwater block uses the same five settings per kind, with the same durability and
        /// battery defaults as the other blocks.
        /// </summary>
        public string Underwater_Machine_Type_Settings = "Underwater Machine settings.";
        public string Machine_Underwater_Darter_MaxDurability_Description = "Max durability of underwater darter machines. (int)[Default: 20, Min: 1]";
        public int Machine_Underwater_Darter_MaxDurability = 20;
        public string Machine_Underwater_Darter_MaxBatteryCapacity_Description = "Max durability of underwater darter machines. (int)[Default: 3600, Min: 1]";
        public int Machine_Underwater_Darter_MaxBatteryCapacity = 3600;
        public string Machine_Underwater_Darter_MaxSpeedHorizontal_Description = "Forward/Backward speeds of underwater darter machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        /// <summary>
        /// The underwater darter's horizontal default of 6 equals the sea darter's. Only the
        /// angular and vertical defaults differ between the two.
        /// </summary>
        public float Machine_Underwater_Darter_MaxSpeedHorizontal = 6f;
        public string Machine_Underwater_Darter_MaxSpeedAngular_Description = "Turning speeds of underwater darter machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        /// <summary>
        /// Underwater angular speed of 1.5 matches the ground block rather than the sea block's
        /// 2.5.
        /// </summary>
        public float Machine_Underwater_Darter_MaxSpeedAngular = 1.5f;
        public string Machine_Underwater_Darter_MaxSpeedVertical_Description = "Up/Down speeds of underwater darter machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        /// <summary>
        /// Underwater vertical speed of 2.0 is the largest vertical default of the four blocks,
        /// twice the flying and sea value of 1.0 and above ground's 1.5.
        /// </summary>
        public float Machine_Underwater_Darter_MaxSpeedVertical = 2.0f;

        public string Machine_Underwater_Carrier_MaxDurability_Description = "Max durability of underwater carrier machines. (int)[Default: 20, Min: 1]";
        public int Machine_Underwater_Carrier_MaxDurability = 20;
        public string Machine_Underwater_Carrier_MaxBatteryCapacity_Description = "Max durability of underwater carrier machines. (int)[Default: 3600, Min: 1]";
        public int Machine_Underwater_Carrier_MaxBatteryCapacity = 3600;
        public string Machine_Underwater_Carrier_MaxSpeedHorizontal_Description = "Forward/Backward speeds of underwater carrier machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        /// <summary>
        /// The carrier again sits 0.5 below the darter, at 5.5.
        /// </summary>
        public float Machine_Underwater_Carrier_MaxSpeedHorizontal = 5.5f;
        public string Machine_Underwater_Carrier_MaxSpeedAngular_Description = "Turning speeds of underwater carrier machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        public float Machine_Underwater_Carrier_MaxSpeedAngular = 1.5f;
        public string Machine_Underwater_Carrier_MaxSpeedVertical_Description = "Up/Down speeds of underwater carrier machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        public float Machine_Underwater_Carrier_MaxSpeedVertical = 2.0f;

        public string Machine_Underwater_Hauler_MaxDurability_Description = "Max durability of underwater hauler machines. (int)[Default: 20, Min: 1]";
        public int Machine_Underwater_Hauler_MaxDurability = 20;
        public string Machine_Underwater_Hauler_MaxBatteryCapacity_Description = "Max durability of underwater hauler machines. (int)[Default: 3600, Min: 1]";
        public int Machine_Underwater_Hauler_MaxBatteryCapacity = 3600;
        public string Machine_Underwater_Hauler_MaxSpeedHorizontal_Description = "Forward/Backward speeds of underwater hauler machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        /// <summary>
        /// The underwater hauler's 5 repeats the sea hauler's horizontal default.
        /// </summary>
        public float Machine_Underwater_Hauler_MaxSpeedHorizontal = 5f;
        public string Machine_Underwater_Hauler_MaxSpeedAngular_Description = "Turning speeds of underwater hauler machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        public float Machine_Underwater_Hauler_MaxSpeedAngular = 1.5f;
        public string Machine_Underwater_Hauler_MaxSpeedVertical_Description = "Up/Down speeds of underwater hauler machines. (float)[Default: f, Min: 0.01f, Max: 10.0f]";
        /// <summary>
        /// Any field added after this one gets its initializer value in a fresh instance. Load
        /// rewrites the file only when the load yields null or the version differs, so an existing
        /// file with the current version is not rewritten just because a field was added.
        /// </summary>
        public float Machine_Underwater_Hauler_MaxSpeedVertical = 2.0f;
    }
}
