/*
 * Slot machine that keeps a position on a `Trail` across spins. A spin with no winnings grants the
 * current trail item's free spins and returns to the start. A spin with winnings multiplies its
 * credit wins by the multiplier of the item held before the spin, and advances the position. When
 * the position is nonzero and no free spins remain, the spin is flagged free. `CreditUpgrade` lets
 * non-Trail winnings advance the position by one step per spin at most.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine.Model.Common;

namespace Engine
{
  public class PersistentStateMachine : SlotMachine
  {
    private Int32 trailPosition;
    
    /// <summary>
    /// The setter clamps to the range 0 to `NumItems`−1. With 5 items, setting 7 gives 4 and
    /// setting −2 gives 0; with 0 items, the value first becomes −1 and then 0.
    /// </summary>
    public Int32 TrailPosition 
    {
      get { return trailPosition; }
      set 
      {
        if (value >= Trail.NumItems) 
        {
          trailPosition = Trail.NumItems - 1;
        }
        else 
        {
          trailPosition = value;
        }

        if(trailPosition < 0) 
        {
          trailPosition = 0;
        }
      }
    }

    public Trail Trail;

    /// <summary>
    /// Set by the first non-Trail winning in a spin so that later ones do not advance the position
    /// again; cleared after each winning spin.
    /// </summary>
    Boolean CreditUpgrade;

    public PersistentStateMachine(SlotConfig slotConfig, MachineResultCollection results = null, List<ISlotFeatureParams> featureParams = null)
      : base(slotConfig, results, featureParams)
    {
      // `Trail` must be assigned before `TrailPosition`, because the setter reads
      // `Trail.NumItems`.
      Trail = slotConfig.Trail;
      TrailPosition = 0;
      CreditUpgrade = false;
    }

    /// <summary>
    /// Moves the location back to the beginning of the location array.
    /// </summary>
    public void ResetTrailPosition()
    {
      TrailPosition = 0;
    }

    /// <summary>
    /// Performs a single spin on the Persistent State Machine.
    /// </summary>
    /// <param name="bet">The amount of credits for each payout line.</param>
    /// <returns>A PersistentState spin object.</returns>
    public override Spin Spin(double bet, User user, SpinOptions options) {
      // Read before the spin so that the check after winnings can tell whether free spins ran out
      // during this spin.
      Boolean freeSpinLeft = user.GetResource("FreeSpin").Count > 0;
      
      if (TrailPosition != 0 && !freeSpinLeft) {
        options.FreeSpin = true;
      }
      
      Spin spin = base.Spin(bet, user, options);
      
      // no items that changes the state found
      if(spin.Result.Winnings.Count == 0) 
      {
        // Read at the current position before `ResetTrailPosition` sets it back to 0.
        if (Trail.FreeSpinsPerItem[TrailPosition] != 0) {
          var fs = new Winning {
            Payout =
              new ResourceGrantPayout {
                Amount = Trail.FreeSpinsPerItem[TrailPosition],
                MachineCategory = Config.MachineCategory,
                RewardType = "FreeSpin",
                Type = "Scatter"
              }
          };
          spin.Result.Winnings.Add(fs);
        }

        // Only FreeSpin grants are applied to the user here.
        user.UpdateResources(spin.AllWinnings().Where(r => r.Name == "FreeSpin").ToList());
        ResetTrailPosition();
      }
      else 
      {
        // Captured so that the multipliers come from the item held before this spin's advances.
        Int32 prePosition = TrailPosition;
        Double creditsAwarded = spin.GetCreditsAwarded();

        // Apply the various winnings according to their special
        // "persistence" rules.
        foreach(Winning winning in spin.Result.Winnings) {
          // A multiplier above 1 is cut to 1 and then scaled by the trail item, so a winning with
          // multiplier 3 at an item with multiplier 2 ends at 2.
          if(winning.Multiplier > 1) {
            winning.Multiplier = 1;
          }

          if(winning.Payout.RewardType == "Credits") {
            winning.Multiplier *= Trail.MultiplierPerItem[prePosition];
          }

          if (winning is WinningScatter) {
            if (winning.Payout.RewardType.Contains("Trail")) {
              // Advances by the payout amount; for example, position 1 plus amount 2 gives 3,
              // clamped by the setter.
              TrailPosition += (Int32)winning.Payout.Amount;
            }
            else if (!CreditUpgrade) {
              CreditUpgrade = true;
              TrailPosition += 1;
            }
          }
          else if (!CreditUpgrade) {
            CreditUpgrade = true;
            TrailPosition += 1;
          }
        }

        // Pays the extra from the multiplier on top of the credits counted before the loop: 100
        // credits at a multiplier of 3 add 300 − 100 = 200.
        Int32 gainMult = Trail.MultiplierPerItem[prePosition];
        if(gainMult > 1) {
          user.UpdateResource(new Resource
          {
            Name = "Credits",
            Count = creditsAwarded * gainMult - creditsAwarded
          });
        }

        CreditUpgrade = false;
        
        // If free spins were present before the spin and none remain now, one more free spin is
        // granted and applied.
        if (freeSpinLeft && user.GetResource("FreeSpin").Count <= 0) {
          var fs = new Winning {
            Payout =
              new ResourceGrantPayout {
                Amount = 1,
                MachineCategory = Config.MachineCategory,
                RewardType = "FreeSpin",
                Type = "Scatter"
              }
          };
          spin.Result.Winnings.Add(fs);
          user.UpdateResources(spin.AllWinnings().Where(r => r.Name == "FreeSpin").ToList());
        }
      }
      
      return spin;
    }
  }
}
