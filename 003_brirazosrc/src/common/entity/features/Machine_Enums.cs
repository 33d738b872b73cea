/*
 * Names a machine's selectable parts and states: material variants, a flat texture index,
 * display-bar frames, control actions, machine types, and trigger events and issues. Most material
 * enums count from zero. Gems, glass and stone instead carry explicit values in the disjoint
 * ranges 51 to 60, 101 to 112 and 151 to 174. Enums whose first member is none or unknown get that
 * member as their default, since it is numbered zero.
 */
namespace brirazo.src.common.entity.features
{
    /// <summary>
    /// After basic, members are numbered 0 to 11 in alphabetical order, which is not the order of
    /// the cloth block in EMachineTextureVariant. For example, red is 9 here, while cloth_red is
    /// 37, one past cloth_basic at 36.
    /// </summary>
    public enum EMachineClothVariant
    {
        basic,
        black,
        blue,
        brown,
        gray,
        green,
        orange,
        pink,
        purple,
        red,
        white,
        yellow
    }

    /// <summary>
    /// screenbarnotcharging takes 0, so each charging member sits one above the number in its name:
    /// screenbarcharging16 is 17. In EMachineDisplayScreenVariant, each of the 17 bars equals its
    /// suffix, 0 to 16.
    /// </summary>
    public enum EMachineDisplayScreenRechargeVariant
    {
        screenbarnotcharging,
        screenbarcharging0,
        screenbarcharging1,
        screenbarcharging2,
        screenbarcharging3,
        screenbarcharging4,
        screenbarcharging5,
        screenbarcharging6,
        screenbarcharging7,
        screenbarcharging8,
        screenbarcharging9,
        screenbarcharging10,
        screenbarcharging11,
        screenbarcharging12,
        screenbarcharging13,
        screenbarcharging14,
        screenbarcharging15,
        screenbarcharging16
    }

    public enum EMachineDisplayScreenVariant
    {
        screenbar0,
        screenbar1,
        screenbar2,
        screenbar3,
        screenbar4,
        screenbar5,
        screenbar6,
        screenbar7,
        screenbar8,
        screenbar9,
        screenbar10,
        screenbar11,
        screenbar12,
        screenbar13,
        screenbar14,
        screenbar15,
        screenbar16
    }

    /// <summary>
    /// There are eleven actions, numbered 0 to 10, and each is passed with an on flag to
    /// OnMachineEntityAction handlers.
    /// </summary>
    public enum EMachineEntityAction
    {
        Forward,
        Backward,
        Left,
        Right,
        Upward,
        Downward,
        Sprint,
        Dismount,
        Ability1,
        LeftMouseDown,
        RightMouseDown
    }

    /// <summary>
    /// The order matches the gem block of EMachineTextureVariant, so adding 9 gives the texture
    /// value: rocksalt 51 becomes gem_rocksalt 60, and uranium 60 becomes gem_uranium 69.
    /// </summary>
    public enum EMachineGemVariant
    {
        rocksalt = 51,
        corundum = 52,
        fluorite = 53,
        malachite = 54,
        olivine = 55,
        quartz = 56,
        lapislazuli = 57,
        diamond = 58,
        emerald = 59,
        uranium = 60
    }

    /// <summary>
    /// Gray is second here but near the end of the texture glass block. The offset of 31 from
    /// vintage 101 to glass_vintage 70 therefore holds only for vintage: red 103 minus 31 is 72,
    /// which is glass_orange.
    /// </summary>
    public enum EMachineGlassVariant
    {
        vintage = 101,
        gray = 102,
        red = 103,
        orange = 104,
        yellow = 105,
        green = 106,
        blue = 107,
        purple = 108,
        pink = 109,
        brown = 110,
        white = 111,
        black = 112
    }

    /// <summary>
    /// Adding 13 matches the texture metal block only up to iron, which goes from 8 to 21. Lead is
    /// 10 here but metal_lead is 22. Rhodium has no texture entry, while metal_cupronickel has no
    /// entry here.
    /// </summary>
    public enum EMachineMetalVariant
    {
        basic,
        bismuth,
        bismuthbronze,
        blackbronze,
        brass,
        chromium,
        copper,
        gold,
        iron,
        meteoriciron,
        lead,
        molybdochalkos,
        platinum,
        rhodium,
        silver,
        stainlesssteel,
        steel,
        tin,
        tinbronze,
        titanium,
        uranium,
        zinc,
        meteoriteiron
    }

    public enum EMachineModelVariant
    {
        none,
        flying_holiday_easter,
        flying_holiday_halloween,
        flying_holiday_christmas
    }

    /// <summary>
    /// The order matches the plank block of EMachineTextureVariant, which also starts at 0, so each
    /// value equals its plank texture value: ebony 10 is plank_ebony 10.
    /// </summary>
    public enum EMachinePanelVariant
    {
        basic,
        birch,
        oak,
        maple,
        pine,
        acacia,
        kapok,
        baldcypress,
        larch,
        redwood,
        ebony,
        walnut,
        purpleheart
    }

    /// <summary>
    /// The order matches the stone block of EMachineTextureVariant, so subtracting 69 maps between
    /// them: andesite 151 becomes stone_andesite 82, and whitemarble 174 becomes stone_whitemarble
    /// 105.
    /// </summary>
    public enum EMachineStoneVariant
    {
        andesite = 151,
        basalt = 152,
        bauxite = 153,
        chalk = 154,
        chert = 155,
        claystone = 156,
        conglomerate = 157,
        granite = 158,
        greenmarble = 159,
        halite = 160,
        kimberlite = 161,
        limestone = 162,
        obsidian = 163,
        peridotite = 164,
        phyllite = 165,
        redmarble = 166,
        sandstone = 167, 
        scoria = 168, 
        shale = 169,
        slate = 170, 
        suevite = 171,
        sulfur = 172,
        tuff = 173, 
        whitemarble = 174
    }

    /// <summary>
    /// Values run from 0 to 119 without gaps, one block after another. Because every value is
    /// written out, a new member needs a number past 119, or the later values must be renumbered to
    /// keep them distinct.
    /// </summary>
    public enum EMachineTextureVariant
    {
        plank_basic = 0,
        plank_birch = 1,
        plank_oak = 2,
        plank_maple = 3,
        plank_pine = 4,
        plank_acacia = 5,
        plank_kapok = 6,
        plank_baldcypress = 7,
        plank_larch = 8,
        plank_redwood = 9,
        plank_ebony = 10,
        plank_walnut = 11,
        plank_purpleheart = 12,

        metal_basic = 13,
        metal_bismuth = 14,
        metal_bismuthbronze = 15,
        metal_blackbronze = 16,
        metal_brass = 17,
        metal_chromium = 18,
        metal_copper = 19,
        metal_gold = 20,
        metal_iron = 21,
        metal_lead = 22,
        metal_meteoriciron = 23,
        metal_meteoriteiron = 24,
        metal_molybdochalkos = 25,
        metal_platinum = 26,
        metal_cupronickel = 27,
        metal_silver = 28,
        metal_stainlesssteel = 29,
        metal_steel = 30,
        metal_tin = 31,
        metal_tinbronze = 32,
        metal_titanium = 33,
        metal_uranium = 34,
        metal_zinc = 35,

        cloth_basic = 36,
        cloth_red = 37,
        cloth_orange = 38,
        cloth_yellow = 39,
        cloth_green = 40,
        cloth_blue = 41,
        cloth_purple = 42,
        cloth_pink = 43,
        cloth_brown = 44,
        cloth_white = 45,
        cloth_gray = 46,
        cloth_black = 47,

        frame_basic = 48,
        frame_red = 49,
        frame_orange = 50,
        frame_yellow = 51,
        frame_green = 52,
        frame_blue = 53,
        frame_purple = 54,
        frame_pink = 55,
        frame_brown = 56,
        frame_white = 57,
        frame_gray = 58,
        frame_black = 59,

        gem_rocksalt = 60,
        gem_corundum = 61,
        gem_fluorite = 62,
        gem_malachite = 63,
        gem_olivine = 64,
        gem_quartz = 65,
        gem_lapislazuli = 66,
        gem_diamond = 67,
        gem_emerald = 68,
        gem_uranium = 69,

        glass_vintage = 70,
        glass_red = 71,
        glass_orange = 72,
        glass_yellow = 73,
        glass_green = 74,
        glass_blue = 75,
        glass_purple = 76,
        glass_pink = 77,
        glass_brown = 78,
        glass_white = 79,
        glass_gray = 80,
        glass_black = 81,

        stone_andesite = 82,
        stone_basalt = 83,
        stone_bauxite = 84,
        stone_chalk = 85,
        stone_chert = 86,
        stone_claystone = 87,
        stone_conglomerate = 88,
        stone_granite = 89,
        stone_greenmarble = 90,
        stone_halite = 91,
        stone_kimberlite = 92,
        stone_limestone = 93,
        stone_obsidian = 94,
        stone_peridotite = 95,
        stone_phyllite = 96,
        stone_redmarble = 97,
        stone_sandstone = 98,
        stone_scoria = 99,
        stone_shale = 100,
        stone_slate = 101,
        stone_suevite = 102,
        stone_sulfur = 103,
        stone_tuff = 104,
        stone_whitemarble = 105,

        holiday_newyears1 = 106,
        holiday_saintpatricksday1 = 107,
        holiday_easter1 = 108,
        holiday_easter2 = 109,
        holiday_easter3 = 110,
        holiday_halloween1 = 111,
        holiday_halloween2 = 112,
        holiday_halloween3 = 113,
        holiday_halloween4 = 114,
        holiday_thanksgiving1 = 115,
        holiday_christmas1 = 116,
        holiday_christmas2 = 117,
        holiday_christmas3 = 118,
        holiday_christmas4 = 119
    }

    /// <summary>
    /// After unknown, values 1 to 13 run basic, then the sea, ground, flying and underwater groups,
    /// each ordered darter, carrier, hauler. So groundcarrier is 6 and underwaterhauler is 13.
    /// </summary>
    public enum EMachineType
    {
        /* pelviriomachine types */
        unknown,
        basic,
        seadarter,
        seacarrier,
        seahauler,
        grounddarter,
        groundcarrier,
        groundhauler,
        flyingdarter,
        flyingcarrier,
        flyinghauler,
        underwaterdarter,
        underwatercarrier,
        underwaterhauler
    }
    public enum ETriggerEvents
    {
        none,
        firstspawned,
        broken,
        patch,
        construct,
        restoredurability,
        restoreenergy,
        adminmaxupgrade,
    }
    /// <summary>
    /// There are four levels numbered 0 to 3 in declared order, from none through major.
    /// </summary>
    public enum ETriggerIssues
    {
        none,
        kickback,
        minor,
        major
    }
}
