/*
 * Registers a "minimalcompass" chat command on the client and on the server, and writes each
 * subcommand's arguments into the settings held by the parent mod system. On the client, "set"
 * checks an option and its value, stores it in clientSettings and saves to disk, while "settings"
 * shows or resets those values. On the server, where commands need the controlserver privilege,
 * handlers edit serverSettings (the requiresItem flag and the required item list), and each
 * successful change is pushed to clients through parent.BroadcastConfig. After Create, call
 * StartClient or StartServer with the matching API before any command arrives.
 */
#nullable enable
using System.Linq;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Server;

namespace MinimalCompass {
  class CommandsManager {
    /// <summary>
    /// Static, so it is shared by every instance; while it is true, Create returns null instead of
    /// a new manager.
    /// </summary>
    static bool created = false;

    MinimalCompassModSystem parent;
    /// <summary>
    /// Only one of capi and sapi is assigned, depending on whether StartClient or StartServer ran.
    /// </summary>
    ICoreClientAPI? capi;
    ICoreServerAPI? sapi;

    public static CommandsManager? Create(Mod mod, MinimalCompassModSystem parent) {
      if (created) return null;

      return new CommandsManager{ parent = parent};
    }

    public void StartClient(ICoreClientAPI capi) {
      this.capi = capi;
      bool isDeveloper = capi.Settings.Bool["developerMode"];
      var parsers = capi.ChatCommands.Parsers;
      // Both subcommands use Word parsers, so each argument is a single token without spaces. The
      // value stays a string here and is parsed per option inside the handler.
      capi.ChatCommands.Create("minimalcompass")
        .BeginSubCommand("set")
        .WithDescription(
@"toggle different options of the compass with 'on' or 'off',
or some other values

directions, ordinalDirections,
waypoints, waypointName, centerLine
    show or hide each element

show
    show or hide the whole compass

backgroundTexture ['none' 'simple' 'solid']
    set background texture

horizontalMargin [size]
    set horizontal margin in pixels

verticalOffset [size]
    set vertical offset in pixels

textSize [size 16 to 24]
    set the size of the waypoint name text

wpShadowColor ['black' 'white']
    set colour of waypoint shadows

showUnpinned
    also show unpinned waypoints

pinnedAlwaysShow
    (if the maximum waypoint distance is set
     and show unpinned is on)
    pinned waypoints always show independent of
    the maximum distance

maxWpDistance [distance]
    sets the maxium distance for wayppoints to show up
    set this to 0 for no maximum distance

minWpDistance [distance]
    sets the minimum distance for wayppoints to show up
    (can't be less than 4)

iconSize [from 0.75 to 1.5]
    set the size of icons in the compass

sharedWaypointOwner
    (if you also have Cartographer mod installed)
    whether or not to show the waypoint owner
    besides the waypoint name

bypassHudCheck
    when set to 'on' this mod will
    ignore the check if some other mod controls the
    block info hud and show the compass anyway
    (may cause clashes)

ignoreHudWarnings
    don't show the warnings if another mod controls
    the info hud (if you know what you're doing)")
        .WithExamples(
          ".minimalcompass set directions off",
          ".minimalcompass set waypointName on",
          ".minimalcompass set wpShadowColor black"
        )
        .WithArgs(
          parsers.Word("option"),
          parsers.Word("value")
        )
        .HandleWith(ConfigCommandClient)
        .EndSubCommand()
        .BeginSubCommand("settings")
        .WithDescription(
@"    show or reset your current client settings

    show
        displays your client settings

    reset!
        rests your client settings to defaults"
        )
        .WithExamples(
          ".minimalcompass settings show",
          ".minimalcompass settings reset"
        )
        .WithArgs(
          parsers.Word("option")
        )
        .HandleWith(ConfigStuffClient)
        .EndSubCommand();
    }

    /// <summary>
    /// Walks a single switch on the option name. Any rejection returns an error before anything is
    /// saved, so a bad value leaves the settings unchanged.
    /// </summary>
    private TextCommandResult ConfigCommandClient(TextCommandCallingArgs args) {
      // .minimalcompass set [option] [value]
      if (args.Parsers[0].IsMissing)
        return TextCommandResult.Error("please provide an option");
      if (args.Parsers[1].IsMissing)
        return TextCommandResult.Error("provide a toggle: on/off");

      string option = (string) args.Parsers[0].GetValue();
      string choice = (string) args.Parsers[1].GetValue();
      bool value = false;
      bool validChoice = true;
      var valueInt = 0;
      var valueFloat = 0f;
      // The on/off parse runs for every option, but its result matters only for toggle options.
      // For "textSize 20", validChoice is false, yet textSize never reads it and parses the number
      // itself.
      switch (choice) {
        case "on": value = true; break;
        case "off": value = false; break;
        default: validChoice = false; break;
      }
      string onOffError = "toggle should be: 'on' or 'off'";
      // change option in settings
      switch (option) {
        case "directions":
          if (!validChoice) return TextCommandResult.Error(onOffError);
          parent.settingsManager.clientSettings.showDirections = value;
          break;
        case "ordinalDirections":
          if (!validChoice) return TextCommandResult.Error(onOffError);
          parent.settingsManager.clientSettings.showMoreDirections = value;
          break;
        case "waypoints":
          if (!validChoice) return TextCommandResult.Error(onOffError);
          parent.settingsManager.clientSettings.showWaypoints = value;
          // When waypoints are hidden, the waypoint text that was already drawn is cleared so it
          // does not stay on screen.
          if (!value) parent.text.Clear();
          break;
        case "waypointName":
          if (!validChoice) return TextCommandResult.Error(onOffError);
          parent.settingsManager.clientSettings.showText = value;
          if (!value) parent.text.Clear();
          break;
        case "show":
          if (!validChoice) return TextCommandResult.Error(onOffError);
          // The setting is stored inverted: "show on" sets hideCompass to false.
          parent.settingsManager.clientSettings.hideCompass = !value;
          if (!value) parent.text.Clear();
          break;
        case "centerLine":
          if (!validChoice) return TextCommandResult.Error(onOffError);
          parent.settingsManager.clientSettings.showCenterLine = value;
          break;
        case "bypassHudCheck":
          if (!validChoice) return TextCommandResult.Error(onOffError);
          parent.settingsManager.clientSettings.overrideHudCheck = value;
          break;
        case "ignoreHudWarnings":
          if (!validChoice) return TextCommandResult.Error(onOffError);
          parent.settingsManager.clientSettings.ignoreHudWarnings = value;
          break;
        case "sharedWaypointOwner":
          if (!validChoice) return TextCommandResult.Error(onOffError);
          parent.settingsManager.clientSettings.showSharedWpOwner = value;
          break;
        case "showUnpinned":
          if (!validChoice) return TextCommandResult.Error(onOffError);
          parent.settingsManager.clientSettings.showUnpinned = value;
          break;
        case "pinnedAlwaysShow":
          if (!validChoice) return TextCommandResult.Error(onOffError);
          parent.settingsManager.clientSettings.pinnedAlwaysShow = value;
          break;
        case "backgroundTexture":
          // For this option the raw value is checked against a fixed list and stored as given,
          // with no on/off parse.
          if (!(new []{"simple", "solid"}).Contains(choice))
            return TextCommandResult.Error("value must be 'simple', 'filled', or 'solid'");
          parent.settingsManager.clientSettings.backgroundTexture = choice;
          break;
        case "wpShadowColor":
          if (!(new []{"black", "white"}).Contains(choice))
            return TextCommandResult.Error("value must be 'black', or 'white'");
          parent.settingsManager.clientSettings.waypointShadowColor = choice;
          break;
        case "horizontalMargin":
          if (int.TryParse(choice, out valueInt)) {
            if (valueInt < 0)
              return TextCommandResult.Error("value can't be negative");
            parent.settingsManager.clientSettings.horizontalMargin = valueInt;
          }
          else 
            return TextCommandResult.Error("value must be an integer");
          break;
        case "verticalOffset":
          if (int.TryParse(choice, out valueInt)) {
            if (valueInt < 0)
              return TextCommandResult.Error("value can't be negative");
            parent.settingsManager.clientSettings.verticalOffset = valueInt;
            // These layout values change where text and the block info sit, so
            // parent.UpdateTextAndBlockInfo runs right after they are stored.
            parent.UpdateTextAndBlockInfo();
          }
          else 
            return TextCommandResult.Error("value must be an integer");
          break;
        case "textSize":
          if (int.TryParse(choice, out valueInt)) {
            if (valueInt < 16)
              return TextCommandResult.Error("minimum size is 16");
            if (valueInt > 24)
              return TextCommandResult.Error("maximum size is 24");
            parent.settingsManager.clientSettings.textSize = valueInt;
            parent.UpdateTextAndBlockInfo();
          }
          else
            return TextCommandResult.Error("value must be an integer");
          break;
        case "maxWpDistance":
          if (int.TryParse(choice, out valueInt)) {
            if (valueInt < 0)
              return TextCommandResult.Error("shoudn't be negative");
            // 0 means no maximum. With minWpDistance at 10: 5 fails the 1–9 check, 10 fails the
            // "not above min" check, and 11 is accepted.
            if (valueInt > 0 && valueInt < 10)
              return TextCommandResult.Error("other than 0, the minimum value is 10");
            if (valueInt > 256000)
              return TextCommandResult.Error("maximum value is 256000");
            if (valueInt > 0 && valueInt <= parent.settingsManager.clientSettings.minWpDistance)
              return TextCommandResult.Error("can't be smaller or the same as minWpDistance");
            parent.settingsManager.clientSettings.maxWpDistance = valueInt;
          }
          else
            return TextCommandResult.Error("value must be an integer");
          break;
        case "minWpDistance":
          if (int.TryParse(choice, out valueInt)) {
            if (valueInt < 0)
              return TextCommandResult.Error("shoudn't be negative");
            if (valueInt < 4)
              return TextCommandResult.Error("can't be smaller than 4");
            // The check against the maximum is skipped when maxWpDistance is 4 or less, which
            // covers 0 (no maximum). With max at 0, a min of 50 is accepted. With max at 100, a
            // min of 100 is rejected.
            if (parent.settingsManager.clientSettings.maxWpDistance > 4 && valueInt >= parent.settingsManager.clientSettings.maxWpDistance)
              return TextCommandResult.Error("can't be larger or equal to maximum distance");
            parent.settingsManager.clientSettings.minWpDistance = valueInt;
          }
          else
            return TextCommandResult.Error("value must be an integer");
          break;
        case "iconSize":
          // float.TryParse without a culture argument uses the current culture's decimal separator
          // to read the scale.
          if (float.TryParse(choice, out valueFloat)) {
            if (valueFloat < 0.75)
              return TextCommandResult.Error("minimum scale is 0.75");
            if (valueFloat > 1.5)
              return TextCommandResult.Error("maximum scale is 1.5");
            parent.settingsManager.clientSettings.iconScale = valueFloat;
            parent.UpdateTextAndBlockInfo();
          }
          else
            return TextCommandResult.Error("value must be a decimal value");
          break;
        default:
          return TextCommandResult.Error("unknown option");
      }

      // Reached only when the option was valid and stored. Every such change is written to disk
      // immediately.
      parent.settingsManager.SaveClientSettings();
      return TextCommandResult.Success($"{option} set to {choice}");
    }
    /// <summary>
    /// "reset!" must match exactly, including the bang, so a plain "reset" falls through to
    /// "unknown option".
    /// </summary>
    private TextCommandResult ConfigStuffClient(TextCommandCallingArgs args) {
      // minimalcompass settings [option]
      if (args.Parsers[0].IsMissing)
        return TextCommandResult.Error("please provide an option");

      string option = (string) args.Parsers[0].GetValue();
      switch (option) {
        case "show":
          return TextCommandResult.Success(parent.settingsManager.clientSettings.ToFancyString());
        case "reset!":
          // Replaces the whole settings object with defaults, refreshes the layout, clears the
          // drawn text, then saves, so the file matches what is shown.
          parent.settingsManager.clientSettings = new ClientSettings();
          parent.UpdateTextAndBlockInfo();
          parent.text.Clear();
          parent.settingsManager.SaveClientSettings();
          return TextCommandResult.Success("client settings have been reset");
        default:
          return TextCommandResult.Error("unknown option");
      }
    }
    /// <summary>
    /// The whole server command tree sits behind the controlserver privilege. Every handler below
    /// ends by broadcasting, except "settings save", which only writes the file.
    /// </summary>
    public void StartServer(ICoreServerAPI sapi) {
      this.sapi = sapi;
      var parsers = sapi.ChatCommands.Parsers;
      sapi.ChatCommands.Create("minimalcompass")
        .RequiresPrivilege(Privilege.controlserver)
        .BeginSubCommand("set")
        .WithDescription(
@"toggle different options of the compass with 'on' or 'off'

requiresItem
    if you need specific items in your hotbar to show the compass")
        .WithExamples(
          "/minimalcompass set requiresItem on"
        )
        .WithArgs(
          parsers.Word("option"),
          parsers.Word("toggle", new []{"on", "off"})
        )
        .HandleWith(ConfigCommandServer)
        .EndSubCommand()
        .BeginSubCommand("requiredItems")
        .WithDescription(
@"if 'requiresItem' is 'on' then you can use these to configure
which item you need to show the copmass,
there can be more than one

list
    list the items that when held enable the compass

addHeld
    add the currently held (seleced in the hotbar)
    item on the list of items needed to show the compass

add [code]
    adds an item code to the list of items needed to show
    the compass
    (use '.edi' to toggle showing item codes when hovering
    them on the inventory, they are in the 'modId:itemId' format)

remove [code]
    removes an item code from the list of items needed to
    show the compass

clear!
    clear the list of items needed to show the compass")
        .WithExamples(
          "/minimalcompass requiredItems addHeld",
          "/minimalcompass requiredItems addItem compass2:compass-magnetic"
        )
        .WithArgs(
          parsers.Word("option"),
          parsers.OptionalWord("code")
        )
        .HandleWith(ItemsCommand)
        .EndSubCommand()
        .BeginSubCommand("settings")
        .WithDescription(
@"save the world settings to a file (`ModConfig/minimalcompass.server.json`)

or load the settings from such fille (will ovewrite current settings)")
        .WithExamples(
          "/minimalcompass settings save"
        )
        .WithArgs(
          parsers.Word("option", new []{"save", "load"})
        )
        .HandleWith(SaveLoadCommand)
        .EndSubCommand(); 
    }
    private TextCommandResult ConfigCommandServer(TextCommandCallingArgs args) {
      // /minimalcompass set [option] [value]
      if (args.Parsers[0].IsMissing)
        return TextCommandResult.Error("please provide an option");
      if (args.Parsers[1].IsMissing)
        return TextCommandResult.Error("provide a toggle: on/off");

      string option = (string) args.Parsers[0].GetValue();
      string choice = (string) args.Parsers[1].GetValue();
      // Any choice other than "on" or "off" returns an error before any setting is touched.
      bool value;
      switch (choice) {
        case "on": value = true; break;
        case "off": value = false; break;
        default: return TextCommandResult.Error("toggle should be: 'on' or 'off'");
      }
      // change option in settings
      if (option == "requiresItem") {
        parent.settingsManager.serverSettings.requiresItem = value;
      }
      else
        return TextCommandResult.Error("unknown option");

      // Sends the changed server settings out so that clients apply the new requiresItem rule.
      parent.BroadcastConfig();
      return TextCommandResult.Success($"{option} set to {choice}");
    }
    /// <summary>
    /// Handles list, addHeld, add, remove and clear! on serverSettings.requiredItems. Every path
    /// that succeeds, including "list", ends in a broadcast.
    /// </summary>
    private TextCommandResult ItemsCommand(TextCommandCallingArgs args) {
      // minimalcompass requiredItems [option]
      if (args.Parsers[0].IsMissing)
        return TextCommandResult.Error("please provide an option");

      string option = (string) args.Parsers[0].GetValue();
      // The second argument is optional, so a missing code becomes "" and the add and remove
      // checks can reject it.
      string? code = (string?) args.Parsers[1].GetValue() ?? "";

      string message = "";
      switch (option) {
        case "list":
          message = string.Join(", ", parent.settingsManager.serverSettings.requiredItems);
          break;
        case "addHeld":
          // Reads the slot the calling player has selected. A null slot or an empty stack both hit
          // the error below.
          var slot = MinimalCompassModSystem.CurrentSlot(args.Caller.Player);
          // With nothing held there is no code to add.
          if (slot?.Itemstack == null) return TextCommandResult.Error("you need to hold an item");
          // The stored code comes from SlotItemTrueName, in the same form as the codes typed for
          // "add".
          string heldCode = MinimalCompassModSystem.SlotItemTrueName(slot);
          parent.settingsManager.serverSettings.requiredItems.Add(heldCode);
          message = $"added {heldCode} as an item required to show the compass hud";
          break;
        case "add":
          if (code == "") return TextCommandResult.Error("you need to give an item code");
          parent.settingsManager.serverSettings.requiredItems.Add(code);
          message = $"added {code} as an item required to show the compass hud";
          break;
        case "remove":
          if (code == "") return TextCommandResult.Error("you need to give an item code");
          // Removing a code is reported as done whether or not that code was in the list.
          parent.settingsManager.serverSettings.requiredItems.Remove(code);
          message = $"removed {code} as an item required to show the compass hud";
          break;
        case "clear!":
          parent.settingsManager.serverSettings.requiredItems.Clear();
          message = $"cleared the list of items required to show the compass";
          break;
        default:
          return TextCommandResult.Error("unknown option");
      }
      // Broadcasts the list after every successful edit so clients compare held items against the
      // current list.
      parent.BroadcastConfig();

      return TextCommandResult.Success(message);
    }
    private TextCommandResult SaveLoadCommand(TextCommandCallingArgs args) {
      // minimalcompass settings save
      string message = "";
      // The parser allows only "save" or "load", so the default branch runs only if that
      // restriction changes.
      switch ((string) args.Parsers[0].GetValue()) {
        case "save":
          parent.settingsManager.SaveServerSettings();
          message = "settings saved";
          break;
        case "load":
          // Loading overwrites the server settings held in memory, so they are broadcast to
          // clients right away.
          parent.settingsManager.LoadServerSettings();
          parent.BroadcastConfig();
          message = "settings loaded";
          break;
        default:
          return TextCommandResult.Error("unknown option");
      }
      return TextCommandResult.Success(message);
    }
  }
}
