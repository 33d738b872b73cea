/*
 * Stores the machine's look as four texture-variant names (panel, metal, cloth, frame) in the
 * owning complete machine's watched attributes, so the values live on that entity rather than in
 * this object. SetWatchedAttributes seeds each key with its basic variant, and the four getters
 * read the stored names back. The generic get and has methods pass any key straight through to the
 * same attribute tree.
 */
using System.Text;
using Vintagestory.API.Datastructures;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Common;
using Vintagestory.API.MathTools;
using Vintagestory.API.Config;
using Newtonsoft.Json.Linq;
using Vintagestory.API;
using System.Security.Cryptography;
using brirazo.src.common.entity.thrown;
using brirazo.src.common.item;
using Vintagestory.GameContent;

namespace brirazo.src.common.entity.features
{
    // Appearance system, which categorize 4 sections of how the machines appear
    // Panel, Metal, Cloth, Frame.
    public class AppearanceSystem : IWatchedAttributes
	{
        /// <summary>
        /// The entity whose watched attributes hold every value this class reads or writes; each
        /// method dereferences it directly.
        /// </summary>
        public EntityMachineComplete EntityMachineCore;
        public SetupMachine MachineVCM;
		public AppearanceSystem(EntityMachineComplete entityMachine, SetupMachine machineSystem)
        {
            this.EntityMachineCore = entityMachine;
            this.MachineVCM = machineSystem;
		}

        /// <summary>
        /// Writes a default only for keys that are absent, so calling it again keeps whatever
        /// variant is already stored, including one set by a detailing kit; each default is the
        /// enum member's name, e.g. plank_basic for the panel.
        /// </summary>
        public void SetWatchedAttributes()
        {
            if (!EntityMachineCore.WatchedAttributes.HasAttribute(Variables.s_activeDetailingKit_PanelTexture))
            {
                EntityMachineCore.WatchedAttributes.SetString(Variables.s_activeDetailingKit_PanelTexture, EMachineTextureVariant.plank_basic.ToString());
            }
            if (!EntityMachineCore.WatchedAttributes.HasAttribute(Variables.s_activeDetailingKit_MetalTexture))
            {
                EntityMachineCore.WatchedAttributes.SetString(Variables.s_activeDetailingKit_MetalTexture, EMachineTextureVariant.metal_basic.ToString());
            }
            if (!EntityMachineCore.WatchedAttributes.HasAttribute(Variables.s_activeDetailingKit_ClothTexture))
            {
                EntityMachineCore.WatchedAttributes.SetString(Variables.s_activeDetailingKit_ClothTexture, EMachineTextureVariant.cloth_basic.ToString());
            }
            if (!EntityMachineCore.WatchedAttributes.HasAttribute(Variables.s_activeDetailingKit_FrameTexture))
            {
                EntityMachineCore.WatchedAttributes.SetString(Variables.s_activeDetailingKit_FrameTexture, EMachineTextureVariant.frame_basic.ToString());
            }
        }

        public IAttribute GetWatchedAttribute(string keyIn)
        {
            return EntityMachineCore.WatchedAttributes.GetAttribute(keyIn);
        }

        public bool HasWatchedAttribute(string keyIn)
        {
            return EntityMachineCore.WatchedAttributes.HasAttribute(keyIn);
        }

        /// <summary>
        /// Returns whatever name is stored under the panel key; the other three getters do the same
        /// for metal, cloth and frame.
        /// </summary>
        public string GetPanelTextureString()
        {
            return EntityMachineCore.WatchedAttributes.GetString(Variables.s_activeDetailingKit_PanelTexture);
        }
        public string GetMetalTextureString()
        {
            return EntityMachineCore.WatchedAttributes.GetString(Variables.s_activeDetailingKit_MetalTexture);
        }
        public string GetClothTextureString()
        {
            return EntityMachineCore.WatchedAttributes.GetString(Variables.s_activeDetailingKit_ClothTexture);
        }
        public string GetFrameTextureString()
        {
            return EntityMachineCore.WatchedAttributes.GetString(Variables.s_activeDetailingKit_FrameTexture);
        }
    }
}
