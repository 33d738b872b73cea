// ************************************************************************
// This is the VMReferences file, it controls the references aspect of the mod.
// ************************************************************************

namespace brirazo.src
{
    /// <summary>
    /// Shared keys and tuning values for the mod. Each is a const, so its value is copied into
    /// every caller at compile time, and a change only takes effect in code rebuilt against it.
    /// </summary>
    public class VMReferences
    {
        // The MOD_ID variable, simplified and easier to typecast, simply associates itself with the unqiue modid
        public const string MOD_ID = "brirazo";
        /// <summary>
        /// Prefix that puts a bare key into this mod's domain. For example, "brirazo:" +
        /// "msg-detailingkit-success" gives the lang key "brirazo:msg-detailingkit-success".
        /// </summary>
        public const string MOD_ID_WITH_COLON = "brirazo:";
        /// <summary>
        /// Client and server each register a channel under this name, so both sides must be built
        /// with the same value or their packets never meet.
        /// </summary>
        public const string NETWORK_CHANNEL = "brirazo-networkchannel";
        /// <summary>
        /// Domain prefix for base-game codes, in the same form as MOD_ID_WITH_COLON.
        /// </summary>
        public const string GAME_ID_WITH_COLON = "game:";

        // ***************** GLOBAL SETTINGS ***************** \\

        // LOGGER : 
        // Prints debugging messages to the debug output.
        public static void Logger(string stringIn)
        {
            // Debug.Print is compiled only when DEBUG is defined, so release builds drop both the
            // message and the string concatenation that builds it.
            System.Diagnostics.Debug.Print("[PelviRio Machines] : " + stringIn);
        }

        // CURRENT FILE VERSION : 
        // The current save data structure version
        public const string FILE_VERSION = "2.0.2";

        // REQUIRED TO STAY AT TOP, THIS IS A MINIMUM :
        // These are determining factors that stop the tick events in their tracks if the conditions are unmet, make adjustments
        // depending on the machine fuel, battery, armour consumption rates
        public const bool MACHINE_PLAYERDAMAGEDURABILITY = true;
        public const bool MACHINE_ENGINERUNNINGSOUNDS = true;
        public const bool MACHINE_LOCKEDBACKSEAT_NONOWNERMOUNTABLE = true;
        /// <summary>
        /// These three share the value 30 but are read under separate names, so each can be tuned
        /// on its own.
        /// </summary>
        public const int MACHINE_NOPLAYERDRIVINGTURNOFF = 30;
        public const int MACHINE_FUELAMOUNT = 30;
        public const int MACHINE_FUELTICKTIME = 30;

        // BASIC ROBOT : 
        // Changes the following variables when making a basic robot
        // The amount of durability this machine has. Durability can be repaired with Machine Armour plates
        public const int MACHINE_BASIC_MAXDURABILITY = 20;
        /// <summary>
        /// Battery tiers run 600, then 1800 (3x), 3600 (2x basic), then 14400 (4x advanced). Every
        /// movement type below caps at 3600, the advanced tier.
        /// </summary>
        public const int MACHINE_NOBATTERY_MAXBATTERYCAPACITY = 600;
        public const int MACHINE_BASIC_MAXBATTERYCAPACITY = 1800;
        public const int MACHINE_ADVANCED_MAXBATTERYCAPACITY = 3600;
        public const int MACHINE_MASTERCRAFT_MAXBATTERYCAPACITY = 14400;


        // FLYING TYPE : 
        // Change the following variables when making a flying machine
        // The amount of durability this machine has. Durability can be repaired with Machine Armour plates
        public const int MACHINE_FLYING_DARTER_MAXDURABILITY = 20;
        // The amount of power this machine can hold.
        public const int MACHINE_FLYING_DARTER_MAXBATTERYCAPACITY = 3600;
        // The max horizontal speed
        public const float MACHINE_FLYING_DARTER_MAXSPEEDHORIZONTAL = 2f;
        // The Max angular speed
        public const float MACHINE_FLYING_DARTER_MAXSPEEDANGULAR = 0.5f;
        // The Max vertical speed
        public const float MACHINE_FLYING_DARTER_MAXSPEEDVERTICAL = 1f;

        /// <summary>
        /// Within each movement type, darter, carrier and hauler differ only in horizontal speed,
        /// each 0.5 slower than the last. Flying runs 2, 1.5, 1; ground 4, 3.5, 3; sea and
        /// underwater 6, 5.5, 5. Durability, battery, angular and vertical limits are shared within
        /// a type.
        /// </summary>
        public const int MACHINE_FLYING_CARRIER_MAXDURABILITY = 20;
        public const int MACHINE_FLYING_CARRIER_MAXBATTERYCAPACITY = 3600;
        public const float MACHINE_FLYING_CARRIER_MAXSPEEDHORIZONTAL = 1.5f;
        public const float MACHINE_FLYING_CARRIER_MAXSPEEDANGULAR = 0.5f;
        public const float MACHINE_FLYING_CARRIER_MAXSPEEDVERTICAL = 1f;

        public const int MACHINE_FLYING_HAULER_MAXDURABILITY = 20;
        public const int MACHINE_FLYING_HAULER_MAXBATTERYCAPACITY = 3600;
        public const float MACHINE_FLYING_HAULER_MAXSPEEDHORIZONTAL = 1f;
        public const float MACHINE_FLYING_HAULER_MAXSPEEDANGULAR = 0.5f;
        public const float MACHINE_FLYING_HAULER_MAXSPEEDVERTICAL = 1f;

        // GROUND TYPE : 
        // Change the following variables when making a ground machine
        // The amount of durability this machine has. Durability can be repaired with Machine Armour plates
        public const int MACHINE_GROUND_DARTER_MAXDURABILITY = 20;
        // The amount of power this machine can hold.
        public const int MACHINE_GROUND_DARTER_MAXBATTERYCAPACITY = 3600;
        // The max horizontal speed
        public const float MACHINE_GROUND_DARTER_MAXSPEEDHORIZONTAL = 4f;
        // The Max angular speed
        public const float MACHINE_GROUND_DARTER_MAXSPEEDANGULAR = 1.5f;
        // The Max vertical speed
        public const float MACHINE_GROUND_DARTER_MAXSPEEDVERTICAL = 1.5f; // dont make this too high

        public const int MACHINE_GROUND_CARRIER_MAXDURABILITY = 20;
        public const int MACHINE_GROUND_CARRIER_MAXBATTERYCAPACITY = 3600;
        public const float MACHINE_GROUND_CARRIER_MAXSPEEDHORIZONTAL = 3.5f;
        public const float MACHINE_GROUND_CARRIER_MAXSPEEDANGULAR = 1.5f;
        public const float MACHINE_GROUND_CARRIER_MAXSPEEDVERTICAL = 1.5f;

        public const int MACHINE_GROUND_HAULER_MAXDURABILITY = 20;
        public const int MACHINE_GROUND_HAULER_MAXBATTERYCAPACITY = 3600;
        public const float MACHINE_GROUND_HAULER_MAXSPEEDHORIZONTAL = 3;
        public const float MACHINE_GROUND_HAULER_MAXSPEEDANGULAR = 1.5f;
        public const float MACHINE_GROUND_HAULER_MAXSPEEDVERTICAL = 1.5f;

        // SEA TYPE : 
        // Change the following variables when making a sea machine
        // The amount of durability this machine has. Durability can be repaired with Machine Armour plates
        public const int MACHINE_SEA_DARTER_MAXDURABILITY = 20;
        // The amount of power this machine can hold.
        public const int MACHINE_SEA_DARTER_MAXBATTERYCAPACITY = 3600;
        // The max horizontal speed
        public const float MACHINE_SEA_DARTER_MAXSPEEDHORIZONTAL = 6f;
        // The Max angular speed
        public const float MACHINE_SEA_DARTER_MAXSPEEDANGULAR = 2.5f;
        // The Max vertical speed
        public const float MACHINE_SEA_DARTER_MAXSPEEDVERTICAL = 1f; // dont make this too high

        public const int MACHINE_SEA_CARRIER_MAXDURABILITY = 20;
        public const int MACHINE_SEA_CARRIER_MAXBATTERYCAPACITY = 3600;
        public const float MACHINE_SEA_CARRIER_MAXSPEEDHORIZONTAL = 5.5f;
        public const float MACHINE_SEA_CARRIER_MAXSPEEDANGULAR = 2.5f;
        public const float MACHINE_SEA_CARRIER_MAXSPEEDVERTICAL = 1f;

        public const int MACHINE_SEA_HAULER_MAXDURABILITY = 20;
        public const int MACHINE_SEA_HAULER_MAXBATTERYCAPACITY = 3600;
        public const float MACHINE_SEA_HAULER_MAXSPEEDHORIZONTAL = 5f;
        public const float MACHINE_SEA_HAULER_MAXSPEEDANGULAR = 2.5f;
        public const float MACHINE_SEA_HAULER_MAXSPEEDVERTICAL = 1f;

        // UNDERWATER TYPE : 
        // Change the following variables when making a underwater machine
        // The amount of durability this machine has. Durability can be repaired with Machine Armour plates
        public const int MACHINE_UNDERWATER_DARTER_MAXDURABILITY = 20;
        // The amount of power this machine can hold.
        public const int MACHINE_UNDERWATER_DARTER_MAXBATTERYCAPACITY = 3600;
        // The max horizontal speed
        public const float MACHINE_UNDERWATER_DARTER_MAXSPEEDHORIZONTAL = 6f;
        // The Max angular speed
        public const float MACHINE_UNDERWATER_DARTER_MAXSPEEDANGULAR = 1.5f;
        // The Max vertical speed
        public const float MACHINE_UNDERWATER_DARTER_MAXSPEEDVERTICAL = 2f; // dont make this too high

        public const int MACHINE_UNDERWATER_CARRIER_MAXDURABILITY = 20;
        public const int MACHINE_UNDERWATER_CARRIER_MAXBATTERYCAPACITY = 3600;
        public const float MACHINE_UNDERWATER_CARRIER_MAXSPEEDHORIZONTAL = 5.5f;
        public const float MACHINE_UNDERWATER_CARRIER_MAXSPEEDANGULAR = 1.5f;
        public const float MACHINE_UNDERWATER_CARRIER_MAXSPEEDVERTICAL = 2f;

        public const int MACHINE_UNDERWATER_HAULER_MAXDURABILITY = 20;
        public const int MACHINE_UNDERWATER_HAULER_MAXBATTERYCAPACITY = 3600;
        public const float MACHINE_UNDERWATER_HAULER_MAXSPEEDHORIZONTAL = 5f;
        public const float MACHINE_UNDERWATER_HAULER_MAXSPEEDANGULAR = 1.5f;
        public const float MACHINE_UNDERWATER_HAULER_MAXSPEEDVERTICAL = 2f;

        // Input Hotkey : 
        // Points to the machine input controls that are usable or visible to the player, do not alter - all are defined and should be enough for most mods
        public const string HOTKEY_MACHINE_MOVEFORWARD = "hotkey-moveforward_vcm";
        /// <summary>
        /// Each hotkey code carries the _vcm suffix and must match the code the hotkey is
        /// registered and queried under.
        /// </summary>
        public const string HOTKEY_MACHINE_MOVEBACKWARD = "hotkey-movebackward_vcm";
        public const string HOTKEY_MACHINE_MOVETURNLEFT = "hotkey-moveturnleft_vcm";
        public const string HOTKEY_MACHINE_MOVETURNRIGHT = "hotkey-moveturnright_vcm";
        public const string HOTKEY_MACHINE_MOVEUP = "hotkey-moveup_vcm";
        public const string HOTKEY_MACHINE_MOVEDOWN = "hotkey-movedown_vcm";
        public const string HOTKEY_MACHINE_SPRINT = "hotkey-sprint_vcm";
        public const string HOTKEY_MACHINE_DISMOUNT = "hotkey-dismount_vcm";
        public const string HOTKEY_MACHINE_ABILITY = "hotkey-ability_vcm";
        public const string HOTKEY_MACHINE_OPENDIALOG = "hotkey-opendialog_vcm";

        // Input WatchedAttributes : 
        // Points to the attributes in which a client uses to communicate to the server with an idea of what it wants to do, or to store their
        // input state for movement and stuff, do not alter - all are defined and should be enough for most mods
        public const string INPUT_WATCHEDATTRIBUTE_FORWARD = "input-forward_vcm";
        /// <summary>
        /// Each input key holds one control's state in the entity's watched attributes. Client and
        /// server read the same key, so a rename must be made on both sides at once.
        /// </summary>
        public const string INPUT_WATCHEDATTRIBUTE_BACKWARD = "input-backward_vcm";
        public const string INPUT_WATCHEDATTRIBUTE_TURNLEFT = "input-turnleft_vcm";
        public const string INPUT_WATCHEDATTRIBUTE_TURNRIGHT = "input-turnright_vcm";
        public const string INPUT_WATCHEDATTRIBUTE_MOVEUP = "input-moveup_vcm";
        public const string INPUT_WATCHEDATTRIBUTE_MOVEDOWN = "input-movedown_vcm";
        public const string INPUT_WATCHEDATTRIBUTE_SPRINT = "input-sprint_vcm";
        public const string INPUT_WATCHEDATTRIBUTE_DISMOUNT = "input-dismount_vcm";
        public const string INPUT_WATCHEDATTRIBUTE_ABILITY = "input-ability_vcm";

        // WatchedAttributes MACHINE STATES :
        // Recorded attributes that store the current state of the machine for various activities and states, modify conditions based
        // on their outcome
        public const string WATCHEDATTRIBUTE_MACHINE_STATUS_CURRENTTYPE = "wa-machine-status-currenttype_vcm";
        public const string WATCHEDATTRIBUTE_MACHINE_STATUS_CURRENTTYPECOUNTER = "wa-machine-status-currenttypecounter_vcm";
        /// <summary>
        /// Compared with the sender's PlayerUID before lock and convert-to-item requests are
        /// accepted. A machine without this attribute reads as "noowner" in those checks.
        /// </summary>
        public const string WATCHEDATTRIBUTE_MACHINE_STATUS_OWNER = "wa-machine-status-owner_vcm";
        public const string WATCHEDATTRIBUTE_MACHINE_STATUS_BROKEN = "wa-machine-status-broken_vcm";
        public const string WATCHEDATTRIBUTE_MACHINE_STATUS_VERYBROKEN = "wa-machine-status-verybroken_vcm";
        public const string WATCHEDATTRIBUTE_MACHINE_STATUS_VERYBROKENCOUNTER = "wa-machine-status-verybrokencounter_vcm";
        /// <summary>
        /// Written straight from the power packet's togglepower value, then marked dirty so clients
        /// receive it.
        /// </summary>
        public const string WATCHEDATTRIBUTE_MACHINE_STATUS_POWERED = "wa-machine-status-powered_vcm";

        /// <summary>
        /// Written by the lock packet, which first checks the sender against the stored owner.
        /// </summary>
        public const string WATCHEDATTRIBUTE_MACHINE_STATUS_LOCKED = "wa-machine-status-locked_vcm";

        // WatchedAttributes FUEL :
        // Recorded attribute that exposes the current amount of fuel within the system
        public const string WATCHEDATTRIBUTE_SYSTEMFUEL_BATTERY_DISPLAYSCREENBAR = "wa-systemfuel-battery-displayscreenbar_vcm";

        public const string FUEL_WATCHEDATTRIBUTE_BATTERYCHARGE = "fuel-batterycharge_vcm";
        public const string FUEL_WATCHEDATTRIBUTE_BATTERYCHARGETIMER = "fuel-batterychargetimer_vcm";

        public const string WATCHEDATTRIBUTE_SYSTEMFUEL_BATTERY_RECHARGEFROMCHARGER = "wa-systemfuel-battery-rechargefromcharger_vcm";
        public const string WATCHEDATTRIBUTE_SYSTEMFUEL_BATTERY_RECHARGEFROMCHARGER_TOOWEAK = "wa-systemfuel-battery-rechargefromcharger-tooweak_vcm";

        // WatchedAttritbutes DETAILING :
        // Recorded attribute that exposes the variant of textures within the system
        public const string ATTRIBUTE_DETAILINGKIT_TYPEPANEL = "a-detailingkit-typepanel_vcm";
        /// <summary>
        /// Type keys are written onto detailing kit itemstacks. Texture keys are written onto the
        /// kit stack and also onto chassis and machine entities under the same name.
        /// </summary>
        public const string ATTRIBUTE_DETAILINGKIT_TYPEMETAL = "a-detailingkit-typemetal_vcm";
        public const string ATTRIBUTE_DETAILINGKIT_TYPECLOTH = "a-detailingkit-typecloth_vcm";
        public const string ATTRIBUTE_DETAILINGKIT_TYPEFRAME = "a-detailingkit-typeframe_vcm";
        /// <summary>
        /// Texture keys also act as the selector in kit packets. The server compares
        /// inputWatchedAttribute with them by exact string equality, so client and server must use
        /// these values unchanged.
        /// </summary>
        public const string ATTRIBUTE_DETAILINGKIT_TEXTUREPANEL = "a-detailingkit-texturepanel_vcm";
        public const string ATTRIBUTE_DETAILINGKIT_TEXTUREMETAL = "a-detailingkit-texturemetal_vcm";
        public const string ATTRIBUTE_DETAILINGKIT_TEXTURECLOTH = "a-detailingkit-texturecloth_vcm";
        public const string ATTRIBUTE_DETAILINGKIT_TEXTUREFRAME = "a-detailingkit-textureframe_vcm";

        // WatchedAttributes DURABILITY : 
        // Recorded attribute that exposes the current durability health of the machine
        public const string WATCHEDATTRIBUTE_SYSTEMDURABILITY_HEALTHCURRENT = "wa-systemdurability-healthcurrent_vcm";

        // WatchedAttributes STORAGE :
        // Recorded attribute that savestates the inventory of the machine
        public const string WATCHEDATTRIBUTE_SYSTEMSTORAGE_INVENTORY = "machineInventoryVCM";

        // WatchedAttributes ENERGY : 
        // Recorded attribute that exposes the current energy health of the machine
        public const string WATCHEDATTRIBUTE_SYSTEMENERGY_ENERGYCURRENT = "wa-systemenergy-energycurrent_vcm";
        public const string ENERGY_WATCHEDATTRIBUTE_TOTAL = "vcm-energy-total";
        /// <summary>
        /// A numeric cap, not an attribute key, despite its name.
        /// </summary>
        public const int ENERGY_WATCHEDATTRIBUTE_MAX = 250;

        // WatchedAttribute TURBO : 
        // Recorded attribute that exposes whether the turbo of the machine is active
        public const string TURBO_WATCHEDATTRIBUTE_ACTIVE = "vcm-turbo-active";

        // WatchedAttribute CURRENTEVENT : 
        // Recorded attribute that exposes the current event the machine is within
        public const string WATCHEDATTRIBUTE_EVENTTRIGGER_CURRENTEVENT = "wa-eventtrigger-currentevent_vcm";

        // Creative TRIGGERS : 
        // Recorded attribute that is dirty, forces the changes of machine states to go to the structure rather than simply existing in the code
        public const string ISSUE_WATCHEDATTRIBUTE_TRIGGER = "vcm-issue-trigger";
        // Checks to see if we stored a custom name from the player, if we spawn a machine we make it the name of this
        public const string STORED_NAME = "vcm-stored-name";
        // ThrownEntity : Checks if the frame spawned, so it doesn't spawn over itself from another world spawn, this tells the frame it spawned
        // and how to progress from there, if it has or hasn't yet - or if its like the spawn cage.
        public const string FRAME_TRIGGER_SPAWN = "vcm-frame-triggerspawn";

        // MACHINE ATTRIBUTES (WILDCARD):
        // For referencing the various attributes that the system has in Itemstacks
        public const string MACHINEATTRIBUTE_INVENTORY_SLOT0 = "vc-invslot0";
        public const string MACHINEATTRIBUTE_INVENTORY_SLOT0_NAME = "vc-nameslot0";

        // REFERENCES : ITEMCAGE
        // Checks if this item is alive and locked in a kenneling cage
        public const string ITEMLOCKKEY_ENTITYID = "vcm-itemlockedket-entityid";

        // GUI REFERENCES : MAIN DIALOG
        // Points to the gui.json file this GUI uses
        public const string GUI_MACHINEDIALOG_MAIN = "vc-machinedialog-main";
        /// <summary>
        /// Dialog keys must match the codes in the GUI json files. Prefixes differ between entries
        /// (vc- and vcm-), so copy each one exactly.
        /// </summary>
        public const string GUI_MACHINEDIALOG_NO_ASSEMBLY = "vc-machinedialog-noassembly";
        public const string GUI_MACHINEDIALOG_NO_ASSEMBLY_OVERLAY = "vc-machinedialog-noassembly-overlay";
        public const string GUI_MACHINEDIALOG_MAIN_OVERLAY = "vc-machinedialog-main-overlay";
        public const string GUI_MACHINEDIALOG_STORAGECRATES = "vcm-machinedialog-storagecrates";
        // Points to the storage crate id in gui.json file this GUI uses
        public const string GUI_MACHINEDIALOG_STORAGECRATES_INVENTORY = "vcm-machinedialog-storagecrates-inventory";
    }
}
