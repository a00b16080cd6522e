using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Holoville.HOTween;
using ZallaTix;

/// <summary>
/// A script for the Red Black Gamble feature that is attached to the Red Black Gamble Object Prefab in Unity
/// </summary>
public class RedBlackGambleFeatureView : MonoBehaviour
{
  /// <summary>
  /// The game object that encompasses everything below
  /// </summary>
  public GameObject GambleContainer;

  // Tk2DButtons
  public tk2dUIItem PickBlackButton;

  public tk2dUIItem PickRedButton;

  public tk2dUIItem PickClubButton;

  public tk2dUIItem PickSpadeButton;

  public tk2dUIItem PickHeartButton;

  public tk2dUIItem PickDiamondButton;

  public tk2dUIItem PickWinningsButton;

  /// <summary>
  /// The list of buttons that are limited to one click per game, with PickWinningsButton as the last entry.
  /// </summary>
  private List<tk2dUIItem> ClickableButtons;

  public tk2dUIItem GambleButton;

  // TextMeshes
  public tk2dTextMesh ColorWinLabel;

  public tk2dTextMesh SuitWinLabel;

  public tk2dTextMesh AmountToRiskLabel;

  // Prefabs - Sprites
  public GameObject WinSprite;

  public GameObject LoseSprite;

  public GameObject lastClubSprite;

  public GameObject lastSpadeSprite;

  public GameObject lastHeartSprite;

  public GameObject lastDiamondSprite;

  public GameObject revealedClubSprite;

  public GameObject revealedSpadeSprite;

  public GameObject revealedHeartSprite;

  public GameObject revealedDiamondSprite;

  // Prefabs - Animation
  public GameObject CardFlipAnimation;

  public GameObject CardBack;

  // Card Suit Enum
  private enum CardSuit
  {
    NONE,
    CLUB,
    SPADE,
    HEART,
    DIAMOND
  }

  // Card Color Enum
  private enum CardColor
  {
    NONE,
    BLACK,
    RED
  }

  /// <summary>
  /// The slot machine that the Gamble Feature is attached to
  /// </summary>
  public SimpleMachineView AttachedMachine;

  /// <summary>
  /// A bool to determine if the rollup is sped up or slow for the animation
  /// </summary>
  /// <remarks> False = Normal rollup, matching the OutcomeDisplayController speed </remarks>
  public bool CreditsTrickle;

  /// <summary>
  /// A bool to determine whether the gamble button is on an anchor or is on the GambleContainer
  /// </summary>
  /// <remarks> True = the Gamble button is on an anchor on the Spin button.
  /// <para>False = The button is just placed in the root of the GambleContainer prefab</para>
  /// </remarks>
  public bool GambleButtonAnchored;

  /// <summary>
  /// A bool to determine what style the gamble's buttons glow
  /// </summary>
  /// <remarks> True = will cycle through and each  button will glow, combining each animated action into one.
  /// <para>False = static sprite for glow</para></remarks>
  [Header("Before checking this box, make sure assets named XXX_over, XXX_up, XXX_down")]
  public bool ButtonsCycleGlow;

  [Header("Gamble Button Anchor Visible")]
  public Vector3 GambleAnchorVisiblePos;

  [Header("Gamble Button Anchor Hidden")]
  public Vector3 GambleAnchorHiddenPos;

  // Sound vars
  [Header("SOUND SETTINGS")]
  public AudioMixerGroup mixer;

  [Header("Number of Win Sounds is number of max wins for gambling")]
  public List<AudioClip> WinSounds;

  public AudioClip ImmediateLoseSound;

  public AudioClip LoseSound;

  public AudioClip GambleMusic;

  public AudioClip CreditsRollup;

  /// <summary>
  /// The MultiplierBasedAudio script used by the base game
  /// </summary>
  public MultiplierBasedAudio MultiAudio;

  /// <summary>
  /// The audio source playing the looping gamble music
  /// </summary>
  private AudioSource MusicPlaySound;

  /// <summary>
  /// a float variable used to set the volume of the gamble music, used for testing
  /// </summary>
  public float MusicVolume = 0.8f;

  /// <summary>
  /// Will determine how quickly the buttons cycle if ButtonsCycleGlow is checked
  /// </summary>
  /// <remarks> This speed is to go through ALL buttons</remarks>
  [Header("Speed is determined by seconds glow per button")]
  public float ButtonCycleSpeed = 0.25f;

  /// <summary>
  /// Will determine how long it take for card's colors and suit to be revealed
  /// </summary>
  [Header("Speed is determined by seconds between card is shown and loss / win")]
  public float CardRevealSpeed = 3.0f;

  /// <summary>
  /// Will determine how long it take for card to start moving to left or right once revealed
  /// </summary>
  [Header("Time in seconds before card moves left or right")]
  public float TimeBeforeCardMoves = 1.0f;

  /// <summary>
  /// Will determine how long the entire card movement takes
  /// </summary>
  [Header("Card movement speed once revealed")]
  public float CardMovementSpeed = 1.0f;

  /// <summary>
  /// Will determine how long it takes to flip over the card
  /// </summary>
  [Header("How long it takes to flip over the card")]
  public float CardFlipSpeed = 1.5f;

  /// <summary>
  /// Will determine how long it takes before the card is destroyed after reaching it's destination
  /// </summary>
  [Header("Time before card disappears after moving left or right")]
  public float TimeBeforeCardIsDestroyed = 1.0f;

  /// <summary>
  /// Will determine the speed the loss or win card sprite takes to reach its end Y-pos
  /// </summary>
  [Header("How long it takes for the WIN text to appear on screen")]
  public float WinAppearSpeed = 0.2f;

  /// <summary>
  /// Will determine the speed the loss or win card sprite takes to reach its end Y-pos
  /// </summary>
  [Header("How long it takes for the LOSE text to appear on screen")]
  public float LoseAppearSpeed = 0.2f;

  /// <summary>
  /// Will determine how long the win sprite stays before it is destroyed
  /// </summary>
  [Header("How long it takes for the WIN text to stay until it disappears")]
  public float WinStayTime = 1f;

  /// <summary>
  /// Will determine how long the lose sprite stays before it is destroyed
  /// </summary>
  [Header("How long it takes for the LOSE text to stay until it disappears")]
  public float LoseStayTime = 1f;

  /// <summary>
  /// Controls the Y-pos for where the last five cards row will be
  /// </summary>
  [Header("Y-pos for row of last five cards queue")]
  public float LastFiveCardsYPos = -2.65f;

  /// <summary>
  /// Controls the leftmost X-pos for where the last five cards row will start
  /// </summary>
  [Header("Starting X-pos for row of last five cards queue")]
  public float LastFiveCardsXStart = -1.31f;

  /// <summary>
  /// If more cards in the queue, use this number to find the next x pos
  /// </summary>
  [Header("For each additional card, use XDif to add to row")]
  public float LastFiveCardsXDif = 1.23f;

  /// <summary>
  /// Position for last five cards on Z-axis
  /// </summary>
  [Header("For the Z-pos of the last card game objects")]
  public float LastFiveCardsZPos = -10f;

  /// <summary>
  /// Controls the Y-pos for where the last five cards row will be along with previous cards
  /// </summary>
  [Header("Y-pos for row of revealed cards")]
  public float RevealedCardYPos = 1.17f;

  /// <summary>
  /// Final x-pos for the card to go to when it is red
  /// </summary>
  [Header("Final left X-pos for revealed card animation")]
  public float LeftRevealedCardXPos = -8.4f;

  /// <summary>
  /// Middle x-pos for the card to go to when it is revealed again
  /// </summary>
  [Header("Center X-pos for revealed card animation")]
  public float CenterRevealedCardXPos = 0.27f;

  /// <summary>
  /// Final x-pos for the card to go to when it is black
  /// </summary>
  [Header("Final right X-pos for revealed card animation")]
  public float RightRevealedCardXPos = 8.8f;

  /// <summary>
  /// Position for revealed cards on Z-axis
  /// </summary>
  [Header("Z-pos for revealed card game objects")]
  public float RevealedCardZPos = -10f;

  /// <summary>
  /// Speed for Gamble Container to Appear
  /// </summary>
  [Header("Time for Gamble Container to Appear")]
  public float GambleContainerOpenSpeed = 0.5f;

  /// <summary>
  /// Time that it takes for the gamble container to close
  /// </summary>
  [Header("Time for Gamble Container to Close")]
  public float GambleContainerCloseSpeed = 0.5f;

  /// <summary>
  /// How far out of view the GambleContainer move
  /// </summary>
  [Header("Gamble Container Hidden Y-Value")]
  public float GambleContainerHiddenY = -20.0f;

  /// <summary>
  /// Gamble Container Visible Y-Value
  /// </summary>
  [Header("Gamble Container Visible Y-Value")]
  public float GambleContainerVisibleY = 1.5f;

  /// <summary>
  /// Gamble Container Z-Value
  /// </summary>
  [Header("Gamble Container Z-Value")]
  public float GambleContainerZ = -30f;

  /// <summary>
  /// Used for the position for Gamble Button to go to on game start or end
  /// </summary>
  [Header("Gamble Button Visible X-Value")]
  public float GambleButtonVisibleX = 11.44f;

  /// <summary>
  /// Used for the position for Gamble Button to go to on game start or end
  /// </summary>
  [Header("Gamble Button Visible Y-Value")]
  public float GambleButtonVisibleY = -5.6f;

  /// <summary>
  /// Used for the position for Gamble Button to go to on game start or end
  /// </summary>
  [Header("Gamble Button Visible Z-Value")]
  public float GambleButtonVisibleZ = -10f;

  /// <summary>
  /// Used for the position for Gamble Button Hidden at the start or at a gamble
  /// </summary>
  [Header("Gamble Button Hidden X-Value")]
  public float GambleButtonHiddenX = 11.44f;

  /// <summary>
  /// Used for the position for Gamble Button Hidden at the start or at a gamble
  /// </summary>
  [Header("Gamble Button Hidden Y-Value")]
  public float GambleButtonHiddenY = -9f;

  /// <summary>
  /// Used for the position for Gamble Button Hidden at the start or at a gamble
  /// </summary>
  [Header("Gamble Button Hidden Z-Value")]
  public float GambleButtonHiddenZ = -10f;

  /// <summary>
  /// Speed used to make the button transport from Hidden to Visible and vice-versa
  /// </summary>
  [Header("Gamble Button Movement Speed- in seconds to appear")]
  public float GambleButtonMovementSpeed = 0.5f;

  /// <summary>
  /// A bool that determines if OnEnable is starting the game.
  /// </summary>
  private bool FirstStart = true;

  /// <summary>
  /// A variable that checks that selected suit
  /// </summary>
  private CardSuit selectedSuit = CardSuit.NONE;

  /// <summary>
  /// A variable that checks the selected color
  /// </summary>
  private CardColor selectedColor = CardColor.NONE;

  /// <summary>
  /// A variable that checks the actual card's suit
  /// </summary>
  private CardSuit actualSuit = CardSuit.NONE;

  /// <summary>
  /// A variable that checks the actual card's color
  /// </summary>
  private CardColor actualColor = CardColor.NONE;

  /// <summary>
  /// A variable that save starting credits, useful for checking if user has won from spin
  /// </summary>
  private double StartCredits;

  /// <summary>
  /// A variable that saves the credits earned from round, useful for Collect Winnings button that is clicked
  /// </summary>
  private double CreditsEarned;

  /// <summary>
  /// A variable that checks the current winnings of Gamble in real time
  /// </summary>
  private double WonCredits;

  /// <summary>
  /// A queue that saves the last 5 cards,used for last five cards row
  /// </summary>
  private Queue<CardSuit> LastFiveCards;

  /// <summary>
  /// The maximum number of times the gamble can be played on this machine
  /// </summary>
  private int MaxGambles;

  /// <summary>
  /// Used to determine the number of sounds and the number of win sprites
  /// </summary>
  private int NumberOfWins;

  /// <summary>
  /// List of Last Five Card Game Objects for instantiation, used to destroy to make way for new row
  /// </summary>
  private List<GameObject> LastFiveCardsGameObjects;

  //used for glowing buttons
  private int cycleIndex;

  //used for glowing buttons
  private bool endCycle;

  /// <summary>
  /// At a basic level, this will determine what occurs to the game based upon whether the user has won or lost.
  /// <para>Starts By Hiding GambleContainer and Sets Up the LastFiveCards Queue</para>
  /// </summary>
  public void Start()
  {
    LastFiveCards = new Queue<CardSuit>();
    LastFiveCardsGameObjects = new List<GameObject>();

    // PickWinningsButton must stay last: CycleThroughButtons treats the last entry as the collect
    // button and leaves it out of the glow cycle.
    ClickableButtons = new List<tk2dUIItem> {PickHeartButton, PickDiamondButton, PickClubButton, PickSpadeButton, PickRedButton, PickBlackButton, PickWinningsButton};

    // If the map is missing or has neither this machine nor a "Default" key, MaxGambles stays 0
    // and CanGamble always returns false.
    if(RedBlackGambleFeatureConfigValues.MachineSpecificMaxGamble != null)
    {
      if(RedBlackGambleFeatureConfigValues.MachineSpecificMaxGamble.ContainsKey(Util.GetMachineName()))
      {
        MaxGambles = RedBlackGambleFeatureConfigValues.MachineSpecificMaxGamble[Util.GetMachineName()];
      }
      else if(RedBlackGambleFeatureConfigValues.MachineSpecificMaxGamble.ContainsKey("Default"))
      {
        // The "Default" key only acts as a switch: the limit itself comes from DefaultMaxGamble,
        // not from the map entry.
        MaxGambles = RedBlackGambleFeatureConfigValues.DefaultMaxGamble;
      }
    }

    // Daily Collecting Check
    Engine.User TheUser = UserManager.Instance.User;
    // Once DailyBonusMinuteDuration minutes have passed since the user's last collection, this
    // machine's gamble count goes back to zero.
    if(TheUser != null && DateTime.Now - TheUser.LastCollection >= TimeSpan.FromMinutes(TheUser.DailyBonusMinuteDuration))
    {
      TheUser.SetResource(Util.GetMachineName() + "_Gamble", 0);
    }

    if(AttachedMachine == null)
    {
      AttachedMachine = transform.parent.GetComponent<SimpleMachineView>();
    }

    if(AttachedMachine != null)
    {
      AttachedMachine.OnSpinStoppedReceiver += OnSpinStopped;
      AttachedMachine.OnSpinStartReceiver += OnSpinStart;
    }

    if(GambleButtonAnchored)
    {
      // Uses AttachedMachine with no null check, so an anchored button requires a machine to be
      // found first.
      GameObject GambleAnchor = Util.InstantiateOnParent(new GameObject("GambleChild"), AttachedMachine.Root.UI.CurrentSlotMachineUI.BottomUIOverride.SpinButton.transform);

      //Parenting only works this way, and not with parent
      GambleButton.transform.parent = GambleAnchor.transform;
    }

    // Instantiate Pick Button Delegates
    PickBlackButton.OnClickUIItem += ClickBetButton;
    PickRedButton.OnClickUIItem += ClickBetButton;
    PickClubButton.OnClickUIItem += ClickBetButton;
    PickSpadeButton.OnClickUIItem += ClickBetButton;
    PickHeartButton.OnClickUIItem += ClickBetButton;
    PickDiamondButton.OnClickUIItem += ClickBetButton;

    // Gamble Button Open Gamble Game Delegate
    GambleButton.OnClickUIItem += OpenRedBlackGambleGame;

    // Collect Winnings Button
    PickWinningsButton.OnClickUIItem += PickWinningsClick;

    // The button starts hidden and only appears after a winning spin.
    StartCoroutine(HideGambleButton());

    GambleContainer.SetActive(false);
  }

  // Used to reshow the gamble button if spinning after gamble has begun
  public void OnEnable()
  {
    // OnEnable runs before Start the first time, when MaxGambles isn't loaded yet, so that first
    // call is skipped.
    if(!FirstStart)
    {
      if(CanGamble())
      {
        ShowGambleButton();
      }
    }

    FirstStart = false;
  }

  /// <summary>
  /// Determined what happens when a player clicks on any of the betting buttons, either the color or suit
  /// </summary>
  public void ClickBetButton(tk2dUIItem button)
  {
    // Both picks are cleared so a colour-only bet never keeps the suit from the round before.
    selectedColor = CardColor.NONE;
    selectedSuit = CardSuit.NONE;

    // Disabling first makes one bet per draw; the buttons return only after a win in
    // WinTextAppear.
    DisableClickableButtons();

    // The player selected black by a specific suit or only black in general
    if(button == PickBlackButton || button == PickClubButton || button == PickSpadeButton)
    {
      selectedColor = CardColor.BLACK;
      if(button == PickClubButton)
      {
        selectedSuit = CardSuit.CLUB;
      }
      else if(button == PickSpadeButton)
      {
        selectedSuit = CardSuit.SPADE;
      }
    }
    // The player selected red by a specific suit or only red in general
    else if(button == PickRedButton || button == PickHeartButton || button == PickDiamondButton)
    {
      selectedColor = CardColor.RED;
      if(button == PickHeartButton)
      {
        selectedSuit = CardSuit.HEART;
      }
      else if(button == PickDiamondButton)
      {
        selectedSuit = CardSuit.DIAMOND;
      }
    }

    StartCoroutine(CheckIfWon());
  }

  /// <summary>
  /// Opens the RedBlack Gamble Game up so the user can start betting
  /// </summary>
  public void OpenRedBlackGambleGame(tk2dUIItem item)
  {
    if(AttachedMachine != null)
    {
      UILogic UI = AttachedMachine.Root.UI;

      // If the spin button of the machine is in a spinning state when they click the gamble button, then don't allow the spin to start
      // This fixes a bug with the TurtleMachine where if the user clicks the gamble button before the rollup completes, then the machine goes a full spin before stopping.
      if((UI.CurrentSlotMachineUI is ClassicMachineSpecificUI) && ((ClassicMachineSpecificUI)UI.CurrentSlotMachineUI).SpinImageButton.State == StateButtonState.SpinningState)
      {
        return;
      }

      // As there are a few machines that don't use trymutlipliedskip, I've had to stop the spin to prevent the gamble screen showing mid machine animation.
      AttachedMachine.Root.Sound.Stop();

      // The skip settles the current spin's outcome before the stake is read and debited below.
      AttachedMachine.TrySkip();
    }

    // Going into a bonus from a dailybonus shouldn't grant free spins that could interfere with the gamble
    AttachedMachine.Root.DisableForceAutospin();
    AttachedMachine.Root.StopAutospin();

    if(MultiAudio != null)
    {
      MultiAudio.gameObject.GetComponent<AudioSource>().Stop();
    }

    // Used to handle the moment a player clicks on the button before the spin ends, as it will just be the same as the actual spin won from the machine
    if(StartCredits != UserManager.Instance.User.Credits)
    {
      WonCredits = CreditsEarned = UserManager.Instance.User.Credits - StartCredits + CreditsEarned;
    }

    //Opens the Gamble Container, shows the Gamble HUD, updates the number of gamble games played, disables the spin button
    if(GambleMusic != null)
    {
      MusicPlaySound = SlotsAudioManager.Instance.Loop(GambleMusic, MusicVolume);
    }

    //Allows this audio source to play through a secondary channel determined by the machine's music setting
    if(mixer != null && MusicPlaySound != null)
    {
      MusicPlaySound.outputAudioMixerGroup = mixer;
    }

    //Reset number of wins to act as an index through things
    NumberOfWins = 0;

    //Updates Machine UI
    AttachedMachine.Root.UI.CurrentSlotMachineUI.UpdateWin(0, playSound:false, playBulgeAnimation: true, delay: 0);
    // The shown credits are lowered by the stake before the account itself is debited, so the
    // display and the later deduction agree.
    AttachedMachine.Root.UI.CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits - WonCredits, bUpdateOverride: true);

    // Reset User's credits to start round of gambling, used to dispense later
    UserManager.Instance.User.UpdateResource(new Engine.Resource {Name = "Credits", Count = -WonCredits});

    // Add one to how many times user has played gambling game
    UserManager.Instance.User.UpdateResource(new Engine.Resource {Name = Util.GetMachineName() + "_Gamble", Count = 1});

    OpenGambleContainer();

    StartCoroutine(HideGambleButton());

    // The spin button stays disabled until CloseGambleContainer turns it back on.
    AttachedMachine.Root.UI.CurrentSlotMachineUI.BottomUIOverride.SpinButton.enabled = false;

    EnableClickableButtons();

    // Updates winning amounts at top of gamble container before starting gambling
    UpdateWinningAmounts();

    // Has to be here to make sure gamble container doesn't have old data until a new spin is won
    UpdateLastFiveCards();
  }

  /// <summary>
  /// If the player wins, they can pick to collect their actual winnings and not continue
  /// </summary>
  public void PickWinningsClick(tk2dUIItem item)
  {
    CollectWinnings();
  }

  /// <summary>
  /// Flushes out the user's credits to match what has been won in the gamble game and closes the container
  /// </summary>
  public void CollectWinnings()
  {
    // The stake is copied so the same amount goes to the account, the stats and the event log.
    double WinnedCredits = WonCredits;

    //Update accounting
    UserManager.Instance.User.UpdateResource(new Engine.Resource {Name = "Credits", Count = WinnedCredits});

    //Update Tracking with skip inflow
    StatsManager.Instance.AppendHeartbeatStatsData("Inflow", Util.GetMachineName() + "- RedBlackGamble", WinnedCredits);

    // Piv Stat
    PivStatManager.Instance.LogEvent("gameplay", "win", new Dictionary<string, object>
    {
      { "domain", Util.GetMachineName() },
      { "kingdom", "bonus game" },
      { "value1", WinnedCredits }
    });

    //Updates to show players new credits
    if(CreditsTrickle)
    {
      SlotsAudioManager.Instance.Play(CreditsRollup);
      AttachedMachine.Root.UI.CurrentSlotMachineUI.UpdateCreditsManual(UserManager.Instance.User.Credits, 2, false);
      AttachedMachine.Root.UI.CurrentSlotMachineUI.UpdateWin(WonCredits, playSound:false, playBulgeAnimation: false, delay: 2);
    }
    // Quick moment to show change in credits, mostly for TurtleMachine with their UIExt controller
    else
    {
      AttachedMachine.Root.UI.CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits, bUpdateOverride: true);
      AttachedMachine.Root.UI.CurrentSlotMachineUI.UpdateWin(WonCredits, playSound:false, playBulgeAnimation: true, delay: 0);
    }

    // Called both from the button and automatically at the win cap, so the buttons are shut here
    // in either case.
    DisableClickableButtons();

    //Undoes everything from OpenGambleContainer
    StartCoroutine(CloseGambleContainer());

    StartCoroutine(HideGambleButton());
  }

  /// <summary>
  /// Will determine if the user wins or not, based upon what they chose
  /// <para><b><see cref="ClickBetButton"/></b> - What Starts off this coroutine</para>
  /// </summary>
  public IEnumerator CheckIfWon()
  {
    PickRandomCard();

    // This wait must cover the flip and the reveal in AnimateRevealedCard so the outcome and the
    // last-cards row only change once the card is on screen.
    yield return new WaitForSeconds(CardFlipSpeed + CardRevealSpeed);

    /* Add the card to the queue, will be used to instantiate card sprites into the LastCard game objects.  
     ONLY ADDED after STuff is already shown, ensures that card doesn't show in last five queue before revealed card*/
    LastFiveCards.Enqueue(actualSuit);
    // The queue holds at most five suits: the sixth card pushes out the oldest one.
    if(LastFiveCards.Count > 5)
    {
      LastFiveCards.Dequeue();
    }

    //Updates LastFiveCards
    UpdateLastFiveCards();

    // Whether or not the user won and the number of cards saved might change how this section works
    if(selectedColor != CardColor.NONE)
    {
      if(selectedColor != actualColor)
      {
        StartCoroutine(Lose());
        yield break;
      }

      // A colour bet doubles the stake and a suit bet then doubles it again, so a correct suit
      // pick pays four times in total. With 150 at risk, a correct club pick gives 150 * 2 * 2 =
      // 600, matching the SuitWinLabel figure.
      WonCredits *= 2;
    }

    // Picking only Red or Black leaves selectedSuit as NONE, so this check is skipped and only the
    // colour decides the round.
    if(selectedSuit != CardSuit.NONE)
    {
      if(selectedSuit != actualSuit)
      {
        StartCoroutine(Lose());
        yield break;
      }

      WonCredits *= 2;
    }

    // WinSounds.Count sets the cap on consecutive wins. With three clips, the third win plays the
    // last clip and then collects at once, so the player can't keep doubling.
    if(NumberOfWins < WinSounds.Count)
    {
      SlotsAudioManager.Instance.Play(WinSounds[NumberOfWins]);
      StartCoroutine(WinTextAppear());
    }
    NumberOfWins += 1; // Could have logic for using a rainbow or some special effect

    // Reaching the cap collects the winnings automatically, and CollectWinnings disables the
    // buttons; WinTextAppear leaves them off after the cap.
    if(NumberOfWins >= WinSounds.Count)
    {
      CollectWinnings();
    }

    Debug.Log("You won! You picked " + selectedColor + " and " + selectedSuit + " and the revealed card was " + actualColor + " and " + actualSuit);

    // Updates winning at the top of the GambleContainer
    UpdateWinningAmounts();
  }

  /// <summary>
  /// Moves a sprite on screen to let the player know they won the game
  /// </summary>
  public IEnumerator WinTextAppear()
  {
    if(WinSprite)
    {
      GameObject WinGO = Util.InstantiateOnParent(WinSprite, GambleContainer.transform);

      //Move to middle of Y-axis
      Sequence animation = new Sequence();
      animation.Append(HOTween.To(WinGO.transform, WinAppearSpeed, new TweenParms().Prop("localPosition", new Vector3(WinGO.transform.localPosition.x, 0f, WinGO.transform.localPosition.z)).Ease(EaseType.Linear)));
      animation.Play();

      yield return new WaitForSeconds(WinStayTime);

      //Destroying sprites to make way for next one
      Destroy(WinGO);
    }

    // Buttons are only re-enabled after the win sprite has shown, so the next bet can't start
    // mid-animation. If WinSprite is unset this happens straight away. Once the win cap has
    // collected the winnings they stay off.
    if(NumberOfWins < WinSounds.Count)
    {
      EnableClickableButtons();
    }
  }

  /// <summary>
  /// Determines top text used to show user how much they have won, and what each time will earn them if chosen
  /// </summary>
  public void UpdateWinningAmounts()
  {
    if(AmountToRiskLabel != null)
    {
      AmountToRiskLabel.text = Util.CreditFormat(WonCredits, abbreviate: false, displayCurrencySymbol: false, decimals: Util.DecimalFormat.NoDecimals);
    }

    if(ColorWinLabel != null)
    {
      // The labels show what each bet would pay: double for a colour and four times for a suit.
      // With 150 at risk they read 300 and 600.
      ColorWinLabel.text = Util.CreditFormat(WonCredits * 2, abbreviate: false, displayCurrencySymbol: false, decimals: Util.DecimalFormat.NoDecimals);
    }

    if(SuitWinLabel != null)
    {
      SuitWinLabel.text = Util.CreditFormat(WonCredits * 4, abbreviate: false, displayCurrencySymbol: false, decimals: Util.DecimalFormat.NoDecimals);
    }
  }

  /// <summary>
  /// Determined what happens if the player loses the game as last card wasn't correct suit/color or they picked color and suit was wrong or vice versa
  /// </summary>
  public IEnumerator Lose()
  {
    Debug.Log("You lost! You picked " + selectedColor + " and " + selectedSuit + " when the revealed card was " + actualColor + " and " + actualSuit);

    SlotsAudioManager.Instance.Play(ImmediateLoseSound);

    //Append LoseSprite to GambleContainer
    if(LoseSprite)
    {
      GameObject LoseGO = Util.InstantiateOnParent(LoseSprite, GambleContainer.transform);

      //Move to middle of Y-axis
      Sequence animation = new Sequence();
      animation.Append(HOTween.To(LoseGO.transform, LoseAppearSpeed, new TweenParms().Prop("localPosition", new Vector3(LoseGO.transform.localPosition.x, 0f, LoseGO.transform.localPosition.z)).Ease(EaseType.Linear)));
      animation.Play();

      yield return new WaitForSeconds(LoseStayTime);

      //Destroying sprites to make way for next one, maybe?
      Destroy(LoseGO);
    }

    // The lose path waits for the revealed card to clear before closing. The stake was already
    // taken from the account, so nothing is paid back.
    yield return new WaitForSeconds(TimeBeforeCardIsDestroyed);

    SlotsAudioManager.Instance.Play(LoseSound);

    DisableClickableButtons();

    StartCoroutine(CloseGambleContainer());

    StartCoroutine(HideGambleButton());
  }

  /// <summary>
  /// Determines what card will show up at the revealed location, based upon a random suit, then randomly choosing from its color options
  /// </summary>
  public void PickRandomCard()
  {
    DisableClickableButtons();

    // Range with int arguments excludes the upper bound, so this yields 1 to 4, which maps to
    // CLUB, SPADE, HEART or DIAMOND and never to NONE.
    actualSuit = (CardSuit)UnityEngine.Random.Range(1, 5);

    // This relies on the enum order: CLUB and SPADE sit before HEART and DIAMOND, so reordering
    // CardSuit would swap the colours.
    if(actualSuit <= CardSuit.SPADE)
    {
      actualColor = CardColor.BLACK;
    }
    else
    {
      actualColor = CardColor.RED;
    }

    StartCoroutine(AnimateRevealedCard());
  }

  /// <summary>
  /// Animates the revealed card, from empty to picked suit to actual suit and slides to correct location
  /// </summary>
  public IEnumerator AnimateRevealedCard()
  {
    CardBack.SetActive(false);

    GameObject go = Util.InstantiateOnParent(CardFlipAnimation, GambleContainer.transform);
    go.transform.localPosition = new Vector3(-0.66f, -0.05f, -800);
    go.transform.localScale = new Vector3(0.8f, 0.7f, 1);

    yield return new WaitForSeconds(CardFlipSpeed);

    Destroy(go);

    //Adding correct prefab to wherever they are to be rendered
    GameObject inst = Util.InstantiateOnParent(ReturnSuitGameObject(actualSuit, false), GambleContainer.transform);
    inst.transform.localPosition = new Vector3(CenterRevealedCardXPos, RevealedCardYPos, RevealedCardZPos);

    yield return new WaitForSeconds(TimeBeforeCardMoves);

    //Move to final place, left for red cards and right for black cards
    Sequence animation = new Sequence();
    // Red cards slide left and black cards slide right, matching where the colour bets sit.
    if(actualColor == CardColor.RED)
    {
      animation.Append(HOTween.To(inst.transform, CardMovementSpeed, new TweenParms().Prop("localPosition", new Vector3(LeftRevealedCardXPos, RevealedCardYPos, RevealedCardZPos)).Ease(EaseType.Linear)));
    }
    else
    {
      animation.Append(HOTween.To(inst.transform, CardMovementSpeed, new TweenParms().Prop("localPosition", new Vector3(RightRevealedCardXPos, RevealedCardYPos, RevealedCardZPos)).Ease(EaseType.Linear)));
    }

    animation.Play();
    // Together with the flip wait this matches the wait in CheckIfWon, so the result is handled
    // once the card has moved.
    yield return new WaitForSeconds(CardRevealSpeed);

    yield return new WaitForSeconds(TimeBeforeCardIsDestroyed);

    //Put away card that existed for animation purposes
    Destroy(inst);

    //Used to reveal "hidden" sprite of green back card
    CardBack.SetActive(true);
  }

  /// <summary>
  /// Updates LastFiveCards based upon the players guesses. Logic to show actual card sprite to be expanded to fit multiple new LastCard sprites
  /// </summary>
  public void UpdateLastFiveCards()
  {
    int X = 0; //Used to increment x position

    //Allows it to be flipped, as enqueue adds cards to the end
    List<CardSuit> flippedCards = LastFiveCards.ToList();
    flippedCards.Reverse();

    //Get rid of old cards
    foreach(GameObject card in LastFiveCardsGameObjects)
    {
      GameObject.Destroy(card);
    }

    // The destroyed objects stay in the list and new ones are added behind them, so the list grows
    // by one entry per card drawn.
    foreach(CardSuit suit in flippedCards)
    {
      //To handle switching between last cards sprite to actually revealed card sprites
      GameObject go = Util.InstantiateOnParent(ReturnSuitGameObject(suit), GambleContainer.transform);
      LastFiveCardsGameObjects.Add(go);

      // For example, with start -1.31 and step 1.23, the third card (X = 2) sits at -1.31 + 2.46 =
      // 1.15.
      go.transform.localPosition = new Vector3(LastFiveCardsXStart + (X * LastFiveCardsXDif), LastFiveCardsYPos, LastFiveCardsZPos);

      //To emphasize top card diff from other cards
      if(X == 0)
      {
        go.transform.localScale = new Vector3(1.2f, 1.2f);
      }
      else
      {
        go.transform.localScale = new Vector3(1, 1);
      }

      X += 1;
    }
  }

  /// <summary>
  /// Formats the last card sprite as <paramref name="lastCard"/> is true by default, simplifies the code and makes sense for the tooling
  /// </summary>
  /// <param name="suit">The suit of the card to be rendered</param>
  private GameObject ReturnSuitGameObject(CardSuit suit, bool lastCard = true)
  {
    switch(suit)
    {
      case CardSuit.CLUB:
        return lastCard ? lastClubSprite : revealedClubSprite;

      case CardSuit.SPADE:
        return lastCard ? lastSpadeSprite : revealedSpadeSprite;

      case CardSuit.HEART:
        return lastCard ? lastHeartSprite : revealedHeartSprite;

      case CardSuit.DIAMOND:
        return lastCard ? lastDiamondSprite : revealedDiamondSprite;

      default:
        // NONE gives null. PickRandomCard never queues NONE, so the row never receives it.
        return null;
    }
  }

  /// <summary>
  /// Checks to see if the user has met the Max Gamble amount for that machine,
  /// <para>If they have then the Gamble Button will no longer appear and the user will be forced to spin, and can only gamble after the win up to their max limit</para>
  /// </summary>
  public void OnSpinStart(Engine.Spin spin)
  {
    // Sets StartCredits to make sure that WonCredits isn't adding to credits from a skip of a prior spin
    StartCredits = UserManager.Instance.User.Credits;

    if(GambleButton.gameObject.activeSelf)
    {
      StartCoroutine(HideGambleButton());
    }
  }

  /// <summary>
  /// Upon Spin Stop, the Gamble Button will appear for the player's optional choice to gamble or not
  /// </summary>
  public void OnSpinStopped(Engine.Spin spin)
  {
    // Sets the Spin sum winnings to WonCredits as CreditsEarned
    CreditsEarned = Engine.ResourceEx.SumResource(spin.AllWinnings(), "Credits");
    WonCredits = CreditsEarned;

    // Determines if the RedBlack Gamble Game Button will appear
    if(spin.Result.Winnings.Count > 0 && CanGamble())
    {
      ShowGambleButton();
    }
  }

  /// <summary>
  /// If the user has not played the gamble game as many times as allowed, this returns true
  /// </summary>
  public bool CanGamble()
  {
    // Determines if the RedBlack Gamble Game Button will appear

    // Need to take into account Free Spins before they can gamble again
    if(UserManager.Instance.User != null && UserManager.Instance.User.GetResource("FreeSpin").Count > 0)
    {
      return false;
    }

    // The count is compared strictly, so with MaxGambles of 3 the gamble can be opened three times
    // per period.
    if(UserManager.Instance.User.GetResource(Util.GetMachineName() + "_Gamble").Count < MaxGambles)
    {
      return true;
    }

    return false;
  }

  /// <summary>
  /// Podabbly of my favorite methods here, because it uses HOTween's to repeal itself if we have to use that.
  /// <para>In the end Gamble Container is simply set to off or on off, since if we use LiteGoHideObject it will cause issues with <see cref="LastFiveCardsGameObjects"/></para>
  /// </summary>
  public IEnumerator CloseGambleContainer()
  {
    if(MusicPlaySound)
    {
      MusicPlaySound.Stop();
    }

    AttachedMachine.Root.UI.CurrentSlotMachineUI.BottomUIOverride.SpinButton.enabled = true;

    Sequence animation = new Sequence();
    animation.Append(HOTween.To(GambleContainer.transform, GambleContainerCloseSpeed, new TweenParms().Prop("localPosition", new Vector3(0, GambleContainerHiddenY, GambleContainerZ)).Ease(EaseType.Linear)));
    animation.Play();

    // This waits a fixed second, not GambleContainerCloseSpeed, so a close time over one second
    // hides the container before the slide has finished.
    yield return new WaitForSeconds(1);

    GambleContainer.SetActive(false);
  }

  public void OpenGambleContainer()
  {
    // The container has to be active before the tween, or the slide would run on a hidden object.
    GambleContainer.SetActive(true);

    Sequence animation = new Sequence();
    animation.Append(HOTween.To(GambleContainer.transform, GambleContainerOpenSpeed, new TweenParms().Prop("localPosition", new Vector3(0, GambleContainerVisibleY, GambleContainerZ)).Ease(EaseType.Linear)));
    animation.Play();
  }

  /// <summary>
  /// Enables buttons after the user and cycle methods ends from bool ButtonsCycleGlow,
  /// <para>Specifically used to prevent a user's click from happening before cycle method ends it,
  /// so DisableClickableButtons can take over and allow the user's choice to be seen</para>
  /// </summary>
  public void EnableClickableButtons()
  {
    if(ButtonsCycleGlow)
    {
      // The cycle runs as a coroutine next to the enabling loop below. DisableClickableButtons
      // stops it by setting endCycle.
      StartCoroutine(CycleThroughButtons());
    }

    foreach(tk2dUIItem button in ClickableButtons)
    {
      button.enabled = true;
    }
  }

  /// <summary>
  /// This method ensures that cycling only occurs with the actual clickable buttons and not the PickWinningsButton
  /// </summary>
  public IEnumerator CycleThroughButtons()
  {
    cycleIndex = 0;
    endCycle = false;

    // This index is the collect button. Its sprite is set once to "_up" and never changes during
    // the cycle.
    int countWithoutTakeWinningsButton = ClickableButtons.Count - 1;

    //To ensure that the new sprite added has the correct unique names for each button
    string spriteStartName = ClickableButtons[countWithoutTakeWinningsButton].gameObject.GetComponentInChildren<tk2dSprite>().gameObject.name.Split('_')[0];

    ClickableButtons[countWithoutTakeWinningsButton].gameObject.GetComponentInChildren<tk2dSprite>().SetSprite(spriteStartName + "_up");

    // endCycle is only checked once per step, so after a disable one more wait can pass before the
    // loop ends. By then the buttons may already be grey.
    while(!endCycle)
    {
      for(int i = 0; i < ClickableButtons.Count - 1; i++)
      {
        var item = ClickableButtons[i];

        spriteStartName = item.gameObject.GetComponentInChildren<tk2dSprite>().gameObject.name.Split('_')[0];
        if(i == cycleIndex)
        {
          item.gameObject.GetComponentInChildren<tk2dSprite>().SetSprite(spriteStartName + "_over");
        }
        else
        {
          item.gameObject.GetComponentInChildren<tk2dSprite>().SetSprite(spriteStartName + "_up");
        }
      }

      // Using with count without the winnings button as there isn't a "over" or "up" like the other buttons,
      // so then the button just remains the same during this transition
      cycleIndex = (cycleIndex + 1) % (ClickableButtons.Count - 1);

      yield return new WaitForSeconds(ButtonCycleSpeed);
    }
  }

  /// <summary>
  /// This method ensures that the button turns down button appearance and sprite, but ignores the winnings button as the player can click once at a time of that button
  /// </summary>
  public void DisableClickableButtons()
  {
    if(ButtonsCycleGlow)
    {
      // Stopping the cycle first keeps it from putting the "_over" or "_up" sprites back over the
      // grey ones.
      endCycle = true;

      // With cycling on, the collect button is greyed out too, so it also needs a "_grey" sprite.
      foreach(tk2dUIItem button in ClickableButtons)
      {
        string spriteStartName = button.gameObject.GetComponentInChildren<tk2dSprite>().gameObject.name.Split('_')[0];

        button.gameObject.GetComponentInChildren<tk2dSprite>().SetSprite(spriteStartName + "_grey");
      }
    }

    foreach(tk2dUIItem button in ClickableButtons)
    {
      button.enabled = false;
    }
  }

  /// <summary>
  /// Method used to smoothly show the Gamble Button if it was hidden when that button is clicked, instead of moving it to that location directly.
  /// </summary>
  public void ShowGambleButton()
  {
    GambleButton.gameObject.SetActive(true); //Enable only if spin was won

    // The button is placed at the hidden spot first so it always slides in from there, wherever it
    // was left.
    GambleButton.gameObject.transform.localPosition = new Vector3(GambleButtonHiddenX, GambleButtonHiddenY, GambleButtonHiddenZ);

    // Animate the gamble button
    GambleButton.enabled = true;
    Sequence animation = new Sequence();
    animation.Append(HOTween.To(GambleButton.transform, GambleButtonMovementSpeed, new TweenParms().Prop("localPosition", new Vector3(GambleButtonVisibleX, GambleButtonVisibleY, GambleButtonVisibleZ)).Ease(EaseType.Linear)));
    animation.Play();
  }

  /// <summary>
  /// Method that handles the animation for the gamble button to hide once a spin is started or a gamble game is started,
  /// <para>need to enable false so it doesn't work while it is smoothly going away, and deactivates it after @GambleButtonMovementSpeed</para>
  /// </summary>
  public IEnumerator HideGambleButton()
  {
    // The button stops taking clicks at once, while it stays active until the slide has finished.
    GambleButton.enabled = false;
    Sequence animation = new Sequence();
    animation.Append(HOTween.To(GambleButton.transform, GambleButtonMovementSpeed, new TweenParms().Prop("localPosition", new Vector3(GambleButtonHiddenX, GambleButtonHiddenY, GambleButtonHiddenZ)).Ease(EaseType.Linear)));
    animation.Play();

    yield return new WaitForSeconds(GambleButtonMovementSpeed);

    // Deactivating here is what OnSpinStart checks through activeSelf to avoid hiding the button
    // twice.
    GambleButton.gameObject.SetActive(false);
  }
}
