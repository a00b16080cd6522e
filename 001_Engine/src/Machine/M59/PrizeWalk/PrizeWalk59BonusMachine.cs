/*
 * Runs a turn-based bonus session outside the normal spin path. `CanSpin` requires a positive bet
 * resource, and `Spin` zeroes that resource and returns no spin. `BeginSession` builds a fresh
 * grid, spinner and collector that all write to one event writer, which appends to `EventList`.
 * `TakeTurn` clears that list, runs one session turn and sums the credit events into
 * `LastWinAmount`. Calls must go `BeginSession`, then `TakeTurn` while `CanTakeTurn` holds, then
 * `EndSession`; the assertions throw `InvalidOperationException` when this order is broken.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine.Machine.M59.PrizeWalk {
  public class PrizeWalk59BonusMachine : BonusMachine {
    /// <summary>
    /// Shared sink that the per-session `PrizeWalk59ImmediateEventWriter` appends to. It is cleared
    /// at session start, at each turn and at session end, so it holds only the initialization
    /// events or the events of the latest turn.
    /// </summary>
    private readonly PrizeWalk59EventList EventList = new PrizeWalk59EventList();

    private PrizeWalk59Session Session;
    private IPrizeWalk59EventWriter EventWriter;

    public PrizeWalk59Config Config {
      get { return (PrizeWalk59Config) BonusConfig; }
    }

    public IEnumerable<PrizeWalk59Event> Events {
      // Returns a new list, so a caller's copy survives the next clear of `EventList`.
      get { return EventList.ToList(); }
    }

    /// <summary>
    /// Credits from the most recent `TakeTurn`, nested groups included. It is not reset by
    /// `BeginSession` or `EndSession`.
    /// </summary>
    public Double LastWinAmount;

    public PrizeWalk59BonusMachine(PrizeWalk59Config config) : base(config) {
    }

    public override Boolean CanSpin(Double bet, User user) {
      return user.GetResource(Config.BetResource).Count > 0;
    }

    public override Spin Spin(Double bet, User user, SpinOptions options) {
      // The whole bet resource is consumed whatever the bet is; play itself goes through the
      // session methods.
      user.GetResource(Config.BetResource).Count = 0;
      return null;
    }

    public void BeginSession(User user) {
      AssertSessionIsNull();

      EventList.Clear();
      Session = CreateSession(user);
      Session.Initialize();
    }

    public void EndSession() {
      AssertSessionIsNotNull();

      EventList.Clear();
      EventWriter.Reset();
      Session = null;
    }

    public Boolean CanTakeTurn() {
      // Unlike `TakeTurn`, this does not assert, so it must only be called after `BeginSession`.
      return Session.CanTakeTurn();
    }

    public void TakeTurn() {
      AssertSessionIsNotNull();

      if (!CanTakeTurn()) {
        throw new InvalidOperationException("Can't take another turn.");
      }

      // Clearing first makes `Events` and `LastWinAmount` describe this turn only.
      EventList.Clear();
      EventWriter.Reset();
      Session.TakeTurn();

      LastWinAmount = GetTotalWinAmountFrom(Events);
    }

    private PrizeWalk59Session CreateSession(User user) {
      // Each session gets its own writer bound to `EventList`; `EndSession` and `TakeTurn` use the
      // field, so they need a session to have been created.
      EventWriter = new PrizeWalk59ImmediateEventWriter(EventList);

      var context = new PrizeWalk59Context(
        eventWriter: EventWriter,
        user: user,
        betResourceName: Config.BetResource,
        livesCount: Config.InitialLivesCount,
        initialUpgradeMultiplier: Config.InitialUpgradeMultiplier,
        upgradeMultiplierIncrement: Config.UpgradeMultiplierIncrement,
        cursorPosition: Config.InitialCursorPosition,
        turnLimit: Config.TurnLimit,
        jackpotValue: Config.JackpotMultiplier * user.BetAmount
      );

      var tokenResolver = new PrizeWalk59TokenResolver();

      var elementFactory = new PrizeWalk59ElementFactory(EventWriter, context, tokenResolver);

      var tokenDispenser = new PrizeWalk59TokenDispenser(Config.TokenColumns, elementFactory);

      var gridAdvanced = new PrizeWalk59AdvancedGrid(
        eventWriter: EventWriter,
        dispenser: tokenDispenser,
        elementFactory: elementFactory,
        width: Config.Width,
        playHeight: Config.Height
      );

      // The factory and the grid each need the other, so the grid is injected after both exist.
      elementFactory.InjectGrid(gridAdvanced);

      // Each session is seeded afresh from `System.Random`.
      var randomNumberGenerator = new LCG((UInt32) new Random().Next());

      var spinner = new PrizeWalk59Spinner(EventWriter, Config.MoveTables, randomNumberGenerator);
      var tokenCollector = new PrizeWalk59TokenCollector(EventWriter, tokenResolver, gridAdvanced);
      return new PrizeWalk59Session(EventWriter, context, gridAdvanced, spinner, tokenCollector);
    }

    private Double GetTotalWinAmountFrom(IEnumerable<PrizeWalk59Event> events) {
      // Adds direct `WonCredits` amounts and recurses into groups. For example, 5 at the top level
      // plus a group holding 3 and a nested group holding 2 gives 10; other event types add
      // nothing.
      return events.OfType<PrizeWalk59WonCredits>().Sum(e => e.Amount) +
             events.OfType<PrizeWalk59EventGroup>().Sum(e => GetTotalWinAmountFrom(e.Events));
    }

    private void AssertSessionIsNull() {
      if (Session != null) {
        throw new InvalidOperationException("Session has already begun.");
      }
    }

    private void AssertSessionIsNotNull() {
      if (Session == null) {
        throw new InvalidOperationException("Session has not begun yet.");
      }
    }
  }
}
