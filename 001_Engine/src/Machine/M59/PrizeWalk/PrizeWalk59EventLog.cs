/*
 * Plain data records of what a prize-walk session did. Group types hold an ordered `Events` list,
 * so an initialization, a turn, a collapse or a token resolution can nest the events it caused.
 * Leaf events carry element ids, positions and amounts. The bonus machine reads these trees and
 * recursively sums `PrizeWalk59WonCredits` to get a turn's win.
 */
using System;
using System.Collections.Generic;

namespace Engine.Machine.M59.PrizeWalk {
  /// <summary>
  /// Has no members; consumers tell events apart by runtime type, as `OfType` does in the bonus
  /// machine.
  /// </summary>
  public class PrizeWalk59Event {}

  public class PrizeWalk59EventGroup : PrizeWalk59Event {
    /// <summary>
    /// Starts non-null, so writers can append at once and recursive walks never meet a null list.
    /// </summary>
    public List<PrizeWalk59Event> Events = new List<PrizeWalk59Event>();
  }

  public class PrizeWalk59Initialized : PrizeWalk59EventGroup {}

  public class PrizeWalk59TookTurn : PrizeWalk59EventGroup {
    /// <summary>
    /// Number of the turn that this group's child events belong to.
    /// </summary>
    public Int32 TurnNumber;
  }

  public class PrizeWalk59AddedElement : PrizeWalk59Event {
    public Int32 Id;
    public PrizeWalk59ElementType ElementType;
    public Point Position;
    public Double Value;
  }

  public class PrizeWalk59RemovedElement : PrizeWalk59Event {
    public Int32 Id;
    public PrizeWalk59ElementType ElementType;
    public Point Position;
  }

  public class PrizeWalk59MovedElement : PrizeWalk59Event {
    public Int32 Id;
    public PrizeWalk59ElementType ElementType;
    public Point FromPosition;
    public Point ToPosition;
  }

  public class PrizeWalk59PositionedCursor : PrizeWalk59Event {
    public Point Position;
  }

  public class PrizeWalk59MovedCursor : PrizeWalk59Event {
    public Int32 TurnNumber;
    public Point FromPosition;
    public Point ToPosition;
  }

  public class PrizeWalk59Collapsed : PrizeWalk59EventGroup {}

  public class PrizeWalk59CollectedTokens : PrizeWalk59EventGroup {}

  public class PrizeWalk59SpunSpinner : PrizeWalk59Event {
    /// <summary>
    /// Holds the moves the spinner chose from; `MoveIndex` indexes this list and `MoveVector` is
    /// the displacement that resulted.
    /// </summary>
    public List<PrizeWalk59WeightedMove> PossibleMoves;
    public Int32 MoveIndex;
    public Point MoveVector;
  }

  public class PrizeWalk59SetTokenCredits : PrizeWalk59Event {
    public Int32 Id;
    public Double Value;
  }

  public class PrizeWalk59WonCredits : PrizeWalk59Event {
    public Double Amount;
  }

  public class PrizeWalk59WonLives : PrizeWalk59Event {
    /// <summary>
    /// `Change` is the amount gained; `CurrentTotal` is the lives total after applying it.
    /// </summary>
    public Double Change;
    public Double CurrentTotal;
  }

  public class PrizeWalk59LostLives : PrizeWalk59Event {
    public Double Change;
    public Double CurrentTotal;
  }

  public class PrizeWalk59IncreasedUpgradeMultiplier : PrizeWalk59Event {
    public Double Change;
    public Double CurrentTotal;
  }

  public class PrizeWalk59ResolvedLifeToken : PrizeWalk59EventGroup {
    public Int32 Id;
  }

  public class PrizeWalk59ResolvedEndToken : PrizeWalk59EventGroup {
    public Int32 Id;
  }

  public class PrizeWalk59ResolvedCreditToken : PrizeWalk59EventGroup {
    public Int32 Id;
    /// <summary>
    /// This `Amount` is not counted by the machine's win sum; only `WonCredits` events nested in
    /// `Events` are.
    /// </summary>
    public Double Amount;
  }

  public class PrizeWalk59ResolvedUpgradeToken : PrizeWalk59EventGroup {
    public Int32 Id;
    public Double Amount;
  }

  public class PrizeWalk59ResolvedFireToken : PrizeWalk59EventGroup {
    public Int32 Id;
    /// <summary>
    /// Grid positions the fire token acted on.
    /// </summary>
    public List<Point> AffectedPositions;
  }

  /// <summary>
  /// Being a group, it adds to the turn's win only through `WonCredits` nested in `Events`, not
  /// through its own `Amount`.
  /// </summary>
  public class PrizeWalk59WonJackpot : PrizeWalk59EventGroup {
    public Double Amount;
  }
}
