using System;
using System.Collections.Generic;

namespace Engine
{
	/// <summary>
	/// Hooks a machine calls around each spin: before it, after it, and after resources are
	/// granted.
	/// </summary>
	public interface ISlotFeature {
		/// <summary>
		/// Called on preparing a spin.
		/// </summary>
		void PreSpinUpdate(MachineSymbols visibleSymbols, User user);

		/// <summary>
		///  Called when a spin is done.
		/// </summary>
		void PostSpinUpdate(SpinResult spin, User user);

		/// <summary>
		/// Called after a spin has resolved, the player has been compensated and the resources dispersed. 
		/// </summary>
		void PostResourceGrantedUpdate(SpinResult spin, User user);
	}

	/// <summary>
	/// A slot machine: its config, spin checks and spins, winnings for a stop, and attached
	/// features.
	/// </summary>
	public interface ISlotMachine {
		SlotConfig Config { get; }
		string GetBetResourceName();
		bool CanSpin(double bet, User user);
		Spin Spin(double bet, User user, SpinOptions options);
		/// <summary>
		/// Takes one final stop position per entry in the list.
		/// </summary>
		Winning[] GetWinningsForStop(System.Collections.Generic.List<int> finalPosition);
		String GetMachineIdentifier();
		String GetSubmachineName();

		// Features
		T GetFeature<T>() where T : ISlotFeature;
		void AddFeature(ISlotFeature feature);
		bool ShouldAutoSpinInTransition();
	};
}
