/*
 * Server-side handlers for the mod's network messages, plus the small serialized message classes
 * that several of them carry. Each server handler either looks up its target by entity id in the
 * sender's world or works on the stack in the sender's right hand. It returns silently when the
 * target is missing or of the wrong type, then writes string or bool watched attributes. Several
 * finish with a chat notice through SendServerToPlayerMessage. The client handlers have empty
 * bodies and exist so the channel can register the same types on both sides.
 */
using brirazo.src.common.entity;
using brirazo.src.common.entity.thrown;
using brirazo.src.common.item;
using Vintagestory.API.Common;
using Vintagestory.API.Config;
using Vintagestory.API.Server;

namespace brirazo.src.system
{
    public class NetworkMessage
    {   
        // Start of machine controls
        public static void ServerPacketToggleMachinePower(IPlayer fromPlayer, NetworkMessageMachinePower networkMessage)
        {
            // GetEntityById gives null for an unknown id, and the as-cast turns any entity that is
            // not an EntityMountable into null too, so both cases end at the next check.
            EntityMountable machine = fromPlayer.Entity.World.GetEntityById(networkMessage.inputEntityID) as EntityMountable;
            if (machine == null)
            {
                return;
            }
            // togglepower is written as the new state, not flipped, so sending true twice leaves
            // the machine powered.
            machine.WatchedAttributes.SetBool(VMReferences.WATCHEDATTRIBUTE_MACHINE_STATUS_POWERED, networkMessage.togglepower);
            // Marking the path dirty queues this watched attribute for sync, so clients watching
            // the machine receive the new power state.
            machine.WatchedAttributes.MarkPathDirty(VMReferences.WATCHEDATTRIBUTE_MACHINE_STATUS_POWERED);
        }
        public static void ClientPacketToggleMachinePower(NetworkMessageMachinePower networkMessage)
        {
            // ignore message on client
        }
        // End of machine controls

        // Start of machine controls
        public static void ServerPacketToggleMachineLocked(IPlayer fromPlayer, NetworkMessageMachineLocked networkMessage)
        {
            // When no owner attribute is set, the owner string falls back to "noowner", and the
            // check below compares it to the sender's PlayerUID with an exact, case-sensitive
            // Equals.
            EntityMountable machine = fromPlayer.Entity.World.GetEntityById(networkMessage.inputEntityID) as EntityMountable;
            // Only the machine's owner may lock or unlock it.
            if (machine == null || !machine.WatchedAttributes.GetString(VMReferences.WATCHEDATTRIBUTE_MACHINE_STATUS_OWNER, "noowner").Equals(fromPlayer.PlayerUID))
            {
                return;
            }
            // togglelocked is likewise the requested state, stored as sent.
            machine.WatchedAttributes.SetBool(VMReferences.WATCHEDATTRIBUTE_MACHINE_STATUS_LOCKED, networkMessage.togglelocked);
        }
        public static void ClientPacketToggleMachineLocked(NetworkMessageMachineLocked networkMessage)
        {
            // ignore message on client
        }
        // End of machine controls

        // Start smack machine controls
        public static void ServerPacketMachineConvertToItem(IPlayer fromPlayer, NetworkMessageMachineConvertToItem networkMessage)
        {
            EntityMountable mountable = fromPlayer.Entity.World.GetEntityById(networkMessage.inputEntityID) as EntityMountable;
            // This second cast narrows further: a mountable that is not an EntityMachineComplete
            // becomes null and gets the same silent return as an unknown id.
            EntityMachineComplete machine = mountable as EntityMachineComplete;
            // Only the machine's owner may pack it into an item.
            if (machine == null || !machine.WatchedAttributes.GetString(VMReferences.WATCHEDATTRIBUTE_MACHINE_STATUS_OWNER, "noowner").Equals(fromPlayer.PlayerUID))
            {
                return;
            }
            // The packing work itself happens inside the machine's ConvertMachineToItem; this
            // handler only decides who may trigger it.
            machine.ConvertMachineToItem();
        }
        public static void ClientPacketMachineConvertToItem(NetworkMessageMachineConvertToItem networkMessage)
        {
            // ignore message on client
        }
        // End smack machine controls

        // Application of construction kits on frames
        public static void ServerPacketApplyConstructionKit(IPlayer fromPlayer, NetworkMessageApplyConstructionKit networkMessage)
        {
            // Construction kits target a chassis rather than a finished machine; any other entity
            // type casts to null and the request is dropped with no message.
            EntityMachineChassis chassis = fromPlayer.Entity.World.GetEntityById(networkMessage.inputEntityID) as EntityMachineChassis;
            if (chassis == null)
            {
                return;
            }

            // These are separate ifs, but the three compared keys are distinct strings, so at most
            // one branch writes and at most one success notice is sent.
            if (networkMessage.inputWatchedAttribute == VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTUREPANEL)
            {
                chassis.WatchedAttributes.SetString(VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTUREPANEL, networkMessage.inputKitType);
                NetworkMessage.SendServerToPlayerMessage(fromPlayer, "msg-constructionkit-success");
            }
            if (networkMessage.inputWatchedAttribute == VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTUREMETAL)
            {
                chassis.WatchedAttributes.SetString(VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTUREMETAL, networkMessage.inputKitType);
                NetworkMessage.SendServerToPlayerMessage(fromPlayer, "msg-constructionkit-success");
            }
            if (networkMessage.inputWatchedAttribute == VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTURECLOTH)
            {
                chassis.WatchedAttributes.SetString(VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTURECLOTH, networkMessage.inputKitType);
                NetworkMessage.SendServerToPlayerMessage(fromPlayer, "msg-constructionkit-success");
            }
            // Any key outside panel, metal and cloth lands here, including the frame texture key
            // and null; it only produces the failure notice and writes nothing to the chassis.
            if (networkMessage.inputWatchedAttribute != VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTUREPANEL && networkMessage.inputWatchedAttribute != VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTUREMETAL && networkMessage.inputWatchedAttribute != VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTURECLOTH)
            {
                NetworkMessage.SendServerToPlayerMessage(fromPlayer, "msg-constructionkit-failure");
            }
        }
        public static void ClientPacketApplyConstructionKit(NetworkMessageApplyConstructionKit networkMessage)
        {
            // ignore message on client
        }

        // Start naming machines in the frames
        public static void ServerPacketItemNameChanger(IPlayer fromPlayer, NetworkMessageItemNameChanger networkMessage)
        {
            // With an empty hand the null-conditional skips the write and nothing is sent back;
            // with any held stack the name is stored under STORED_NAME in that stack's attributes.
            fromPlayer.Entity.RightHandItemSlot.Itemstack?.Attributes.SetString(VMReferences.STORED_NAME, networkMessage.inputMessage);
        }
        public static void ClientPacketItemNameChanger(NetworkMessageItemNameChanger networkMessage)
        {
            // ignore message on client
        }

        // Start saving detailing kit texture choices
        public static void ServerPacketItemDetailingKit(IPlayer fromPlayer, NetworkMessageItemDetailingKit networkMessage)
        {
            // With an empty hand heldKit is null, and null fails every is test below, so this
            // early return covers that case as well as non-kit items.
            Item heldKit = fromPlayer.Entity.RightHandItemSlot.Itemstack?.Item;
            if (!(heldKit is ItemPanelDetailingKit || heldKit is ItemMetalDetailingKit || heldKit is ItemClothDetailingKit || heldKit is ItemFrameDetailingKit))
            {
                return;
            }
            // Each kit class has its own type and texture key pair, so one message shape fills
            // whichever pair matches the held kit; for example, a held ItemMetalDetailingKit
            // stores inputMessageType under TYPEMETAL and inputMessageTexture under TEXTUREMETAL.
            if (fromPlayer.Entity.RightHandItemSlot.Itemstack.Item is ItemPanelDetailingKit)
            {
                fromPlayer.Entity.RightHandItemSlot.Itemstack.Attributes.SetString(VMReferences.ATTRIBUTE_DETAILINGKIT_TYPEPANEL, networkMessage.inputMessageType);
                fromPlayer.Entity.RightHandItemSlot.Itemstack.Attributes.SetString(VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTUREPANEL, networkMessage.inputMessageTexture);
            }
            if (fromPlayer.Entity.RightHandItemSlot.Itemstack.Item is ItemMetalDetailingKit)
            {
                fromPlayer.Entity.RightHandItemSlot.Itemstack.Attributes.SetString(VMReferences.ATTRIBUTE_DETAILINGKIT_TYPEMETAL, networkMessage.inputMessageType);
                fromPlayer.Entity.RightHandItemSlot.Itemstack.Attributes.SetString(VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTUREMETAL, networkMessage.inputMessageTexture);
            }
            if (fromPlayer.Entity.RightHandItemSlot.Itemstack.Item is ItemClothDetailingKit)
            {
                fromPlayer.Entity.RightHandItemSlot.Itemstack.Attributes.SetString(VMReferences.ATTRIBUTE_DETAILINGKIT_TYPECLOTH, networkMessage.inputMessageType);
                fromPlayer.Entity.RightHandItemSlot.Itemstack.Attributes.SetString(VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTURECLOTH, networkMessage.inputMessageTexture);
            }
            if (fromPlayer.Entity.RightHandItemSlot.Itemstack.Item is ItemFrameDetailingKit)
            {
                fromPlayer.Entity.RightHandItemSlot.Itemstack.Attributes.SetString(VMReferences.ATTRIBUTE_DETAILINGKIT_TYPEFRAME, networkMessage.inputMessageType);
                fromPlayer.Entity.RightHandItemSlot.Itemstack.Attributes.SetString(VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTUREFRAME, networkMessage.inputMessageTexture);
            }

            // This line is reached only after the guard proved the held item is one of the four
            // kit types, and the matching branch above has then written its pair.
            NetworkMessage.SendServerToPlayerMessage(fromPlayer, "msg-texturechoicehasbeensaved-success");
        }
        public static void ClientPacketItemDetailingKit(NetworkMessageItemDetailingKit networkMessage)
        {
            // ignore message on client
        }

        // Start of send player a message using chat
        public static void ServerPacketSendMessgeToPlayer(IPlayer fromPlayer, NetworkMessageSendMessgeToPlayer networkMessage)
        {
            // The client-supplied text is used as a language key, not as literal chat text, and it
            // is sent back only to the same player.
            NetworkMessage.SendServerToPlayerMessage(fromPlayer, networkMessage.inputMessage);
        }
        public static void ClientPacketSendMessgeToPlayer(NetworkMessageSendMessgeToPlayer networkMessage)
        {
            // ignore message on client
        }

        // Application of detailing kits on machines
        public static void ServerPacketApplyDetailingKit(IPlayer fromPlayer, NetworkMessageApplyDetailingKit networkMessage)
        {
            // Unlike construction kits, detailing kits act on a completed machine and also accept
            // the frame texture key as a fourth target.
            EntityMachineComplete machine = fromPlayer.Entity.World.GetEntityById(networkMessage.inputEntityID) as EntityMachineComplete;
            if (machine == null)
            {
                return;
            }

            if (networkMessage.inputWatchedAttribute == VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTUREPANEL)
            {
                machine.WatchedAttributes.SetString(VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTUREPANEL, networkMessage.inputKit);
            }
            if (networkMessage.inputWatchedAttribute == VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTUREMETAL)
            {
                machine.WatchedAttributes.SetString(VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTUREMETAL, networkMessage.inputKit);
            }
            if (networkMessage.inputWatchedAttribute == VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTURECLOTH)
            {
                machine.WatchedAttributes.SetString(VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTURECLOTH, networkMessage.inputKit);
            }
            if (networkMessage.inputWatchedAttribute == VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTUREFRAME)
            {
                machine.WatchedAttributes.SetString(VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTUREFRAME, networkMessage.inputKit);
            }
            
            NetworkMessage.SendServerToPlayerMessage(fromPlayer, "msg-detailingkit-success");
        }
        public static void ClientPacketApplyDetailingKit(NetworkMessageApplyDetailingKit networkMessage)
        {
            // ignore message on client
        }

        // Local System Activities
        // Write messages to player's chat box.
        static void SendServerToPlayerMessage(IPlayer fromPlayerIn, string messageIn)
        {
            // Again, don't run the messages on client, they won't work... because they're on the server!
            if (fromPlayerIn.Entity.World.Side == EnumAppSide.Server)
            {
                // The player is looked up again by UID to obtain the server-side IServerPlayer,
                // the type that offers SendMessage.
                IServerPlayer fromPlayer = fromPlayerIn.Entity.World.PlayerByUid(fromPlayerIn.PlayerUID) as IServerPlayer;
                // Every key gets the mod domain prefix before translation, so
                // "msg-detailingkit-success" is looked up as "brirazo:msg-detailingkit-success"
                // and shown as a notification in the general chat group.
                fromPlayer.SendMessage(GlobalConstants.GeneralChatGroup, Lang.Get(VMReferences.MOD_ID_WITH_COLON + messageIn), EnumChatType.Notification);
            }
        }
    }

    // Start of machine controls
    [ProtoBuf.ProtoContract(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class NetworkMessageMachinePower
    {
        /// <summary>
        /// The long id is passed straight to GetEntityById on the server to find the machine.
        /// </summary>
        public long inputEntityID;
        /// <summary>
        /// This is the desired power state, not a request to flip it.
        /// </summary>
        public bool togglepower;
    }
    // End of machine controls

    // Start of machine controls
    [ProtoBuf.ProtoContract(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class NetworkMessageMachineLocked
    {
        /// <summary>
        /// Names the machine whose lock changes; the server acts only if that machine's owner is
        /// the sender.
        /// </summary>
        public long inputEntityID;
        /// <summary>
        /// This is the requested lock state, stored as sent.
        /// </summary>
        public bool togglelocked;
    }
    // End of machine controls

    // Start smack machine controls
    [ProtoBuf.ProtoContract(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class NetworkMessageMachineConvertToItem
    {
        /// <summary>
        /// The only payload is which machine to pack; ownership is checked on the server against
        /// the sender.
        /// </summary>
        public long inputEntityID;
    }

    // Start repair smacked machines
    [ProtoBuf.ProtoContract(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class NetworkMessageMachineRepairFromBroken
    {
        public long inputEntityID;
    }
    // End repair smacked machines
    // End smack machine controls

    // Construction kit application
    [ProtoBuf.ProtoContract(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class NetworkMessageApplyConstructionKit
    {
        /// <summary>
        /// Must resolve to an EntityMachineChassis, or the server ignores the request.
        /// </summary>
        public long inputEntityID;
        /// <summary>
        /// Selects the texture attribute to set and has to equal the panel, metal or cloth texture
        /// key from VMReferences for anything to be written.
        /// </summary>
        public string inputWatchedAttribute;
        /// <summary>
        /// Stored unchanged as the texture value under the chosen key.
        /// </summary>
        public string inputKitType;
    }

    // Change name of machine
    [ProtoBuf.ProtoContract(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class NetworkMessageItemNameChanger
    {
        /// <summary>
        /// The name text the server stores on the sender's held stack.
        /// </summary>
        public string inputMessage;
    }
}
