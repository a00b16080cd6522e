/*
 * Plays one pick-match-three round. It takes one unit of the bet resource, draws a weighted
 * winning result, credits it and records its win and multiplier in the wheel resources. It then
 * builds a shuffled pick list: the winner appears twice, other results fill in with no asset more
 * than twice, and a third copy of the winner goes last. Results not drawn are reported with the
 * same bet scaling.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
  public class PickMatchThreeBonusMachine : BonusMachine
  {
    public PickMatchThreeBonusConfig Config { get { return config; } }

    private PickMatchThreeBonusConfig config;

    public PickMatchThreeBonusMachine(PickMatchThreeBonusConfig pickConfig)
      : base(pickConfig)
    {
      config = pickConfig;
    }

    public override bool CanSpin(Double bet, User user) {
      return user.GetResource(Config.BetResource).Count > 0;
    }

    public override Spin Spin(Double bet, User user, SpinOptions options) {
      user.GetResource(Config.BetResource).Count -= 1;
      Spin s = new Spin();

      List<Resource> wonResourcesList = new List<Resource>();
      List<Resource> unwonResourcesList = new List<Resource>();
      List<PickRandomResult> Pool = new List<PickRandomResult>();

      //Build the pool
      foreach(PickRandomResult p in Config.PossibleResults) {
        Pool.Add(p);
      }

      //Generate the winning result
      var resultTable = new WeightedTable<PickRandomResult>(r => (int)r.Weight, Pool);

      //Container for the value of the winning result
      PickRandomResult result = resultTable.Select(rnd.Next(resultTable.Sum));

      //Calculate the amount for the reels to land on. Control the results here.
      int numReels = (Config.PossibleResults.Count - 1) * 2;
      int totalVisible = rnd.Next(numReels - 3) + 3; // Make sure we always have at least 3 reels pick
      // Removes the winner, so it appears neither as a filler nor in the unwon list.
      Pool.Remove(result);

      //Calculate winning resources
      double win = result.ScaleResult ? result.UnscaledWin.Count * bet : result.UnscaledWin.Count;
      Resource wonResource = new Resource { Name = result.UnscaledWin.Name, Count = win };

      // Update Wheel Data
      user.SetResource(MegaWheelConfig.WHEEL_TOTAL_SPIN_RESOURCE_NAME, win);
      user.SetResource(MegaWheelConfig.WHEEL_MULTIPLIER_RESOURCE_NAME, result.Multiplier);
      wonResourcesList.Add(wonResource);
      user.UpdateResource(wonResource);

      //Build list of unwon results
      foreach (PickRandomResult possibleResult in Pool) {
        unwonResourcesList.Add(new Resource { Name = possibleResult.UnscaledWin.Name,
          Count = possibleResult.ScaleResult ? possibleResult.UnscaledWin.Count * bet : possibleResult.UnscaledWin.Count
        });
      }

      // Generate the symbols for the wheel.
      List<PickRandomResult> returnList = new List<PickRandomResult>();
      returnList.Add(result);
      returnList.Add(result);
      for (int i = 2; i < totalVisible; i++)
      {
        bool wasPicked = false;
        while(!wasPicked)
        {
          int pick = rnd.Next(Pool.Count);
          // Accepts a filler only if its asset is present fewer than twice. Any entry sharing the
          // winner's asset is refused, since that asset already appears twice.
          if(returnList.Count(r => r.Asset == Pool[pick].Asset) < 2) {
            wasPicked = true;
            returnList.Add(Pool[pick]);
          }
        }
      }

      // Shuffle
      List<PickRandomResult> finalList = returnList.OrderBy(x => rnd.Next()).ToList();
      // Appended after the shuffle, so the third copy of the winner is always last and the list
      // has `totalVisible`+1 picks.
      finalList.Add(result);

      s.Result.WinningResources = wonResourcesList;
      s.Result.NonWinningResources = unwonResourcesList;
      s.Result.TotalPicks = (from pick in finalList select (PickResult)pick).ToList();
      s.Result.WinningAssetName = result.Asset;

      return s;
    }
  }
}
