/*
 * Holds only compile-time string constants, with no state, methods or required call order. Every
 * attribute key is an alias of a VMReferences constant, so renaming one there moves both names
 * together. Every hover-text key is the mod domain prefix joined to a lowercase key, and each
 * needs an entry with that exact text in the mod's lang files.
 */
namespace brirazo.src.common.entity.features
{
    /// <summary>
    /// Short names for the watched-attribute keys and hover-text lang keys that the display and
    /// appearance systems read. Each attribute key equals the literal the other files use, most of
    /// them through VMReferences, so a value is never split across two keys.
    /// </summary>
    public static class Variables
    {
        // Detailing textures : the four looks of a machine (chassis only use the first three)
        public const string s_activeDetailingKit_PanelTexture = VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTUREPANEL;
        /// <summary>
        /// The metal, cloth and frame keys alias VMReferences in the same way as the panel key, so
        /// whatever writes a texture through VMReferences is read back here under the same name.
        /// </summary>
        public const string s_activeDetailingKit_MetalTexture = VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTUREMETAL;
        public const string s_activeDetailingKit_ClothTexture = VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTURECLOTH;
        public const string s_activeDetailingKit_FrameTexture = VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTUREFRAME;

        // Battery and charger state
        public const string s_vCFuel_batterycharge = VMReferences.FUEL_WATCHEDATTRIBUTE_BATTERYCHARGE;
        /// <summary>
        /// Two separate recharge keys are kept: one for recharging from a charger and one for when
        /// that charger is too weak.
        /// </summary>
        public const string s_vCFuel_batteryRechargeFromCharger = VMReferences.WATCHEDATTRIBUTE_SYSTEMFUEL_BATTERY_RECHARGEFROMCHARGER;
        public const string s_vCFuel_batteryRechargeFromCharger_TooWeak = VMReferences.WATCHEDATTRIBUTE_SYSTEMFUEL_BATTERY_RECHARGEFROMCHARGER_TOOWEAK;

        // The screen gauge variant (screenbar0..16, screenbarcharging..., screenbarnotcharging)
        public const string s_vCDisplay_screenbartexture = VMReferences.WATCHEDATTRIBUTE_SYSTEMFUEL_BATTERY_DISPLAYSCREENBAR;

        // Durability
        public const string s_vCTimer_healthCurrent = VMReferences.WATCHEDATTRIBUTE_SYSTEMDURABILITY_HEALTHCURRENT;

        // Machine status
        public const string s_vCStatus_powered = VMReferences.WATCHEDATTRIBUTE_MACHINE_STATUS_POWERED;
        /// <summary>
        /// The owner, locked and broken status keys, like the powered key, are read from the same
        /// watched attributes the machine's systems write through VMReferences.
        /// </summary>
        public const string s_vCStatus_Owner = VMReferences.WATCHEDATTRIBUTE_MACHINE_STATUS_OWNER;
        public const string s_vCStatus_Locked = VMReferences.WATCHEDATTRIBUTE_MACHINE_STATUS_LOCKED;
        public const string s_vCStatus_broken = VMReferences.WATCHEDATTRIBUTE_MACHINE_STATUS_BROKEN;

        // Hover text : lang keys, passed straight to Lang.Get, so they carry the mod domain
        public const string s_belongsto_Offline = VMReferences.MOD_ID_WITH_COLON + "overheaddisplay-belongsto-offline";

        /// <summary>
        /// The held-values keys run from 2 to 12 with no 1. The number is part of each key, so
        /// adding a line needs both a new constant and a lang entry with the matching lowercase
        /// key.
        /// </summary>
        public const string s_overheaddisplay_Chassis_HeldValues2 = VMReferences.MOD_ID_WITH_COLON + "overheaddisplay-chassis-heldvalues2";
        public const string s_overheaddisplay_Chassis_HeldValues3 = VMReferences.MOD_ID_WITH_COLON + "overheaddisplay-chassis-heldvalues3";
        public const string s_overheaddisplay_Chassis_HeldValues4 = VMReferences.MOD_ID_WITH_COLON + "overheaddisplay-chassis-heldvalues4";
        public const string s_overheaddisplay_Chassis_HeldValues5 = VMReferences.MOD_ID_WITH_COLON + "overheaddisplay-chassis-heldvalues5";
        public const string s_overheaddisplay_Chassis_HeldValues6 = VMReferences.MOD_ID_WITH_COLON + "overheaddisplay-chassis-heldvalues6";
        public const string s_overheaddisplay_Chassis_HeldValues7 = VMReferences.MOD_ID_WITH_COLON + "overheaddisplay-chassis-heldvalues7";
        public const string s_overheaddisplay_Chassis_HeldValues8 = VMReferences.MOD_ID_WITH_COLON + "overheaddisplay-chassis-heldvalues8";
        public const string s_overheaddisplay_Chassis_HeldValues9 = VMReferences.MOD_ID_WITH_COLON + "overheaddisplay-chassis-heldvalues9";
        public const string s_overheaddisplay_Chassis_HeldValues10 = VMReferences.MOD_ID_WITH_COLON + "overheaddisplay-chassis-heldvalues10";
        public const string s_overheaddisplay_Chassis_HeldValues11 = VMReferences.MOD_ID_WITH_COLON + "overheaddisplay-chassis-heldvalues11";
        /// <summary>
        /// Twelve is the highest held-values key defined here.
        /// </summary>
        public const string s_overheaddisplay_Chassis_HeldValues12 = VMReferences.MOD_ID_WITH_COLON + "overheaddisplay-chassis-heldvalues12";

        /// <summary>
        /// The durability and battery keys share the completemachine prefix with the ownership,
        /// lock and broken keys below, which keeps them apart from the chassis texts above.
        /// </summary>
        public const string s_overheaddisplay_CompleteMachine_durability = VMReferences.MOD_ID_WITH_COLON + "overheaddisplay-completemachine-durability";
        public const string s_overheaddisplay_CompleteMachine_battery = VMReferences.MOD_ID_WITH_COLON + "overheaddisplay-completemachine-battery";
        /// <summary>
        /// The battery-charging texts come in three keys: charging, charging full and charging too
        /// weak.
        /// </summary>
        public const string s_overheaddisplay_CompleteMachine_batteryCharging = VMReferences.MOD_ID_WITH_COLON + "overheaddisplay-completemachine-batterycharging";
        public const string s_overheaddisplay_CompleteMachine_batteryChargingFull = VMReferences.MOD_ID_WITH_COLON + "overheaddisplay-completemachine-batterychargingfull";
        public const string s_overheaddisplay_CompleteMachine_batteryChargingTooWeak = VMReferences.MOD_ID_WITH_COLON + "overheaddisplay-completemachine-batterychargingtooweak";
        /// <summary>
        /// Belongs-to has two keys here, with and without an owner, besides the offline key above.
        /// </summary>
        public const string s_overheaddisplay_CompleteMachine_belongsto = VMReferences.MOD_ID_WITH_COLON + "overheaddisplay-completemachine-belongsto";
        public const string s_overheaddisplay_CompleteMachine_belongsto_NoOwner = VMReferences.MOD_ID_WITH_COLON + "overheaddisplay-completemachine-belongsto-noowner";
        /// <summary>
        /// Locked and unlocked each have their own key, not one key with a flag.
        /// </summary>
        public const string s_overheaddisplay_CompleteMachine_locked = VMReferences.MOD_ID_WITH_COLON + "overheaddisplay-completemachine-locked";
        public const string s_overheaddisplay_CompleteMachine_unlocked = VMReferences.MOD_ID_WITH_COLON + "overheaddisplay-completemachine-unlocked";
        /// <summary>
        /// The broken text is split over two keys, brokenlines1 and brokenlines2, one per line.
        /// </summary>
        public const string s_overheaddisplay_CompleteMachine_brokenLines1 = VMReferences.MOD_ID_WITH_COLON + "overheaddisplay-completemachine-brokenlines1";
        public const string s_overheaddisplay_CompleteMachine_brokenLines2 = VMReferences.MOD_ID_WITH_COLON + "overheaddisplay-completemachine-brokenlines2";
    }
}
