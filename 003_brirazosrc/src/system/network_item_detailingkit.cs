/*
 * Three ProtoBuf contracts whose public fields are serialized implicitly, carrying two strings, an
 * entity id with two strings, and a single message string.
 */
using ProtoBuf;
namespace brirazo.src.system
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NetworkMessageItemDetailingKit
    {
        public string inputMessageType;
        public string inputMessageTexture;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NetworkMessageApplyDetailingKit
    {
        public long inputEntityID;
        public string inputWatchedAttribute;
        public string inputKit;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NetworkMessageSendMessgeToPlayer
    {
        public string inputMessage;
    }
}
