/*
 * Independent-pick bonus. Each spin draws a weighted number of picks, then draws each pick from
 * the weighted results with replacement. Each pick's win is scaled by the bet when `ScaleResult`
 * is set. `Spin` draws the picks, converts them to resources, takes one unit of the bet resource
 * and credits every win. It returns the picks and the winnings.
 */
using Engine.Model.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
  public class PickIndependentBonusMachine : BonusMachine
  {
    public PickIndependentConfig Config
    {
      get { return (PickIndependentConfig) BonusConfig; }
    }

    public PickIndependentBonusMachine(PickIndependentConfig pickConfig)
      : base(pickConfig)
    {
    }

    public override Boolean CanSpin(Double bet, User user)
    {
      return user.GetResource(Config.BetResource).Count > 0;
    }

    public override Spin Spin(Double bet, User user, SpinOptions options)
    {
      // `ToList` runs the lazy draw once, so the winnings and `TotalPicks` describe the same
      // picks; enumerating the iterator twice would draw again.
      var pickResults = GeneratePickResults().ToList();
      var winnings = WinningsFrom(pickResults, bet);
      DeductCostFromUser(user);
      AwardWinningsToUser(user, winnings);

      var spin = new Spin();
      spin.Result.TotalPicks = (from pick in pickResults
                                select (PickResult)pick).ToList();
      spin.Result.WinningResources = winnings.ToList();
      return spin;
    }

    private IEnumerable<PickIndependentResult> GeneratePickResults()
    {
      // Weights are truncated to `Int32`, so a weight of 2.7 counts as 2.
      var numPicksTable = new WeightedTable<PickIndependentCount>(x => (Int32)x.Weight, Config.PossibleCounts);
      var resultsTable = new WeightedTable<PickIndependentResult>(x => (Int32)x.Weight, Config.PossibleResults);

      // The roll falls in 0 to `Sum`−1 and `Select` maps it to an entry; only that entry's `Count`
      // is used, as the number of picks.
      Int32 numPicks = numPicksTable.Select(rnd.Next(0, numPicksTable.Sum)).Count;
      for (Int32 pickCount = 0; pickCount < numPicks; ++pickCount)
      {
        yield return resultsTable.Select(rnd.Next(0, resultsTable.Sum));
      }
    }

    private List<Resource> WinningsFrom(IEnumerable<PickIndependentResult> pickResults, Double betAmount)
    {
      return (from pick in pickResults
              select new Resource
                {
                  Name =  pick.UnscaledWin.Name,
                  Count = pick.ScaleResult ? pick.UnscaledWin.Count * betAmount : pick.UnscaledWin.Count
                })
              .ToList();
    }

    private void DeductCostFromUser(User user)
    {
      // Takes exactly one unit, whatever the bet.
      user.GetResource(Config.BetResource).Count--;
    }

    private void AwardWinningsToUser(User user, IEnumerable<Resource> winnings)
    {
      foreach (Resource win in winnings)
      {
        user.UpdateResource(win);
      }
    }
  }
}
