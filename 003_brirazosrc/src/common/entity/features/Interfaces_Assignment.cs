/*
 * Declares the contracts a machine entity can take on: broken, powered and airborne checks, model
 * and texture indices per part, watched-attribute setup, tick registration and fuel checks. It
 * also declares a delegate for reporting a control action with its on flag.
 */
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;

namespace brirazo.src.common.entity.features
{
	interface IMachine
	{
		bool IsBroken();

		bool IsPoweredOn();

		bool IsMachineInAir();

		void DieNoExplosion();
	}

	/// <summary>
	/// Because handled is passed by ref, a handler can change the handling result that the invoking
	/// code reads afterwards.
	/// </summary>
	public delegate void OnMachineEntityAction(EMachineEntityAction action, bool on, ref EnumHandling handled);

	interface IMachineVisual
	{
		int GetModelBase();
		int GetModelFrame();
		int GetModelEngine();
		int GetModelModule();

		int GetTextureBase();
		int GetTextureFrame();
		int GetTextureEngine();
		int GetTextureModule();

	}

	interface IWatchedAttributes
	{
		void SetWatchedAttributes();
		bool HasWatchedAttribute(string keyIn);
	}

	interface ITickingEntity
	{
		void InitializeGameTickListener(ICoreAPI api);
		int GetBaseTick();
	}

	interface IFuel
	{
		bool IsFuelNeeded();
		bool IsUsingBatteryCharge();
		bool IsItemFuel(ItemStack stack);
		int GetItemBurnTime(ItemStack stackIn);
		bool PoweredOnAndUsingBatteryCharge();
	}
}
