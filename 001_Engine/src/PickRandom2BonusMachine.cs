using Engine.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
  /// <summary>
  /// Pick bonus whose outcome is built by BuildWinnings. Spin only charges the cost and returns
  /// null.
  /// </summary>
  public class PickRandom2BonusMachine : BonusMachine
  {
    public  PickRandom2Config Config
    {
      get { return _config; }
    }

    private PickRandom2Config _config;

    public PickRandom2BonusMachine(PickRandom2Config pickConfig)
      : base(pickConfig)
    {
      _config = pickConfig;
    }

    public override bool CanSpin(Double bet, User user)
    {
      return user.GetResource(_config.BetResource).Count > 0;
    }

    public override Spin Spin(Double bet, User user, SpinOptions options)
    {
      user.GetResource(_config.BetResource).Count--;

      return null;
    }

    /// <summary>
    /// Determines the sub-machine associated with this one.
    /// </summary>
    /// <returns>The submachine name.</returns>
    public override String GetSubmachineName()
    {
      return _config.SubmachineName;
    }

    /// <summary>
    /// Draws without replacement until enough end picks, a continue pick, or the finish goal is
    /// reached. Whatever remains in the pool is returned as unpicked.
    /// </summary>
    public Queue<Resource> BuildWinnings(Double betAmount, out Queue<Resource> unpickedResources, LCG prng = null)
    {
      Queue<Resource> wonResourcesList = new Queue<Resource>();
      unpickedResources = new Queue<Resource>();

      List<PickRandomResult> Pool = _config.PossibleResults.ToList();

      Int32 end = 0;
      Int32 wins = 0;

      Int32 resultIndex;
      PickRandomResult result;

      //Loop until fail state is tripped
      while (true)
      {
        resultIndex = PickRandomIndex(Pool, prng);
        result = Pool[resultIndex];

        // Until MinimumPicks credit wins exist, draws are redrawn if they would be a continue, or
        // the end pick that ends the bonus. The pool must still hold some other result or this
        // loops forever.
        while (wins < _config.MinimumPicks)
        {
          if (ResultIsEnd(result) && end + 1 == _config.NumberFailPicksEndBonus)
          {
            resultIndex = PickRandomIndex(Pool, prng);
            result = Pool[resultIndex];
            continue;
          }

          if (ResultIsContinue(result))
          {
            resultIndex = PickRandomIndex(Pool, prng);
            result = Pool[resultIndex];
            continue;
          }

          break;
        }

        //Calculate winning resources
        double win = result.ScaleResult ? result.UnscaledWin.Count * betAmount : result.UnscaledWin.Count;
        Resource wonResource = new Resource {Name = result.UnscaledWin.Name, Count = win};

        //Store the winning resources
        wonResourcesList.Enqueue(wonResource);

        //Remove the won result from the pool; the whole set of results should be draw, winning or not
        Pool.Remove(result);

        //If this was an end, increment the fail count
        if (ResultIsEnd(result))
        {
          ++end;
        }

        //If this was a credit pick, increment the win count
        if (ResultIsCredits(result))
        {
          ++wins;
        }

        //If this is the finish condition, award the total won credits and exit
        if (_config.FinishGoal > 0 && _config.FinishGoal <= wins)
        {
          //Calculate the total won so far
          Double totalWon = 0;
          foreach (Resource r in wonResourcesList)
          {
            if (Util.EqualsIgnoreCase(r.Name, "Credits"))
            {
              totalWon += r.Count;
            }
          }

          // Awards the extra FinishReward-1 times the credits so far. For example, 200 credits at
          // FinishReward 3 adds 400.
          Resource bonusReward = new Resource {Name = result.UnscaledWin.Name + " - Finish", Count = totalWon * (_config.FinishReward - 1)};
          wonResourcesList.Enqueue(bonusReward);
          break;
        }

        if (end >= _config.NumberFailPicksEndBonus || ResultIsContinue(result))
        {
          break;
        }
      }        

      foreach (PickRandomResult possibleResult in Pool)
      {
        unpickedResources.Enqueue(new Resource
        {
          Name = possibleResult.UnscaledWin.Name,
          Count = possibleResult.ScaleResult ? possibleResult.UnscaledWin.Count * betAmount : possibleResult.UnscaledWin.Count
        });
      }
        
      return wonResourcesList;
    }

    private bool ResultIsEnd(PickRandomResult result) {
      return Util.EqualsIgnoreCase(result.UnscaledWin.Name, _config.EndResource);
    }

    private bool ResultIsCredits(PickRandomResult result) {
      return Util.EqualsIgnoreCase(result.UnscaledWin.Name, "Credits");
    }

    private bool ResultIsContinue(PickRandomResult result) {
      return Util.EqualsIgnoreCase(result.UnscaledWin.Name, _config.ContinueResource);
    }

    private Int32 PickRandomIndex(List<PickRandomResult> pool, LCG rng) {
      // This is cumulative weight selection: with weights 1,3 and draw 0.5*4=2, index 1 is
      // returned. A draw of exactly 0 always picks index 0.
      var sum = pool.Sum(x => x.Weight);
      var rand = (float) NextDouble(rng) * sum;

      for (var i = 0; i < pool.Count; i++) {
        rand -= pool[i].Weight;
        if (rand <= 0) {
          return i;
        }
      }

      // This shouldn't happen, but just in case, we don't want to be stuck!
      return pool.Count - 1;
    }
  }
}
