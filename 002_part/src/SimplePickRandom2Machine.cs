using System;
using System.Collections.Generic;
using System.Linq;

using Engine;
using Engine.Utilities;

using UnityEngine;
using Holoville.HOTween;

public class SimplePickRandom2Machine : SimpleMachineFeature
{
    [Serializable]
    public class RevealItem
    {
        public string Name;
        public GameObject RevealObject;
    }

    public tk2dUIItem[] PickableItems;
    public RevealItem[] RevealItems;

    public List<GameObject> BonusRevealItems;
    public GameObject FinishGoalRewardGraphic;

    public List<tk2dSprite> ErrorItems;

    public GameObject ErrorSpawnItem;

    public float ErrorItemAlpha;
    public float ErrorSpawnMovementSpeed;

    public GameObject LosePrefab;
    public GameObject ContinuePrefab;
    public GameObject WinPrefab;
    public GameObject BigWinPrefab;

    public GameObject NonPickWinPrefab;
    public GameObject NonPickBigWinPrefab;
    public GameObject NonPickLosePrefab;
    public GameObject NonPickContinuePrefab;

    public CreditAmountTarget BetAmountTarget;
    public CreditAmountTarget MultiplierTotalDisplay;
    public float MultiplierCountUpDelay;
    public float MultiplierCountUpTime;

    public float TimeToWaitAfterEndBonus = 2.0f;
    public float ShowNonWinDuration = 2.0f;



    public bool RevealNonWinnings;

    public SimpleMachineFeature NextMachineView;
    public SimpleTransition NextTransition;
    public string NextBonusResource;

    public double BigWinThreshhold = 100;

    private PickRandom2BonusMachine PickMachine { get; set; }

    private List<GameObject> SpawnedObjects = new List<GameObject>();

    private WaitForSelectionOperation SelectOperation { get; set; }

    private double TotalWinnings { get; set; }
    private bool GoingToNextMachine;

    private int creditPick;
    private int errorPick;

    private Queue<Resource> Winnings;
    private Queue<Resource> NonWinnings;

    public override void Init(ISlotMachine machine, SimpleMachineRoot root )
    {
        // The view reads PickMachine.Config and BuildWinnings, so any other machine type is
        // rejected here instead of failing later.
        if( !(machine is PickRandom2BonusMachine ) )
        {
            throw new InvalidOperationException( "SimplePickRandom2Machine (View) must have a PickRandom2BunusMachine instance. Is the config correct?" );
        }

        PickMachine = machine as PickRandom2BonusMachine;

        // Find and set up any Credits displays
        User user = UserManager.Instance.User;
        // The journey total is reset once per Init. Each DoSpin then adds its credits to it, and
        // FinalizeJourney pays it out.
        user.SetResource( "JourneyTotalWin", 0.0 );

        if ( MultiplierTotalDisplay != null )
        {
            MultiplierTotalDisplay.SetAmount( 0.0 );
        }

        // Hook onto the queue for when the bonus round finishes
        OperationQueue.OnQueueEmpty += OnQueueEmpty;

        base.Init(machine,root);
    }


    private void OnEnable()
    {

        // Pick counters and graphics are reset on every enable so a re-entered round starts from
        // the first bonus and error slots.
        creditPick = 0;

        if ( FinishGoalRewardGraphic )
            FinishGoalRewardGraphic.SetActive( false );

        if ( BonusRevealItems.Count > 0 )
            foreach ( GameObject o in BonusRevealItems )
                o.SetActive( false );

        errorPick = 0;

        if ( ErrorItems.Count > 0 )
            foreach ( tk2dSprite s in ErrorItems )
            {
                Color spriteColor = s.color;
                // Error markers start at the configured dim alpha. SpawnError later raises each
                // one to 1.
                spriteColor.a = ErrorItemAlpha;
                s.color = spriteColor;
            }

        User user = UserManager.Instance.User;


        foreach ( tk2dUIItem item in PickableItems )
        {
            item.gameObject.SetActive( true );
        }

        if ( BetAmountTarget != null )
        {
            BetAmountTarget.SetAmount( UserManager.Instance.User.BetAmount );
        }

        if ( MultiplierTotalDisplay != null && Root != null )
        {
            Resource totWinRes = user.GetResource( "JourneyTotalWin" );
            // The display shows the whole journey so far as a multiple of the bet, so it carries
            // over between chained bonus stages. For example, 150 journey credits on a bet of 10
            // shows 15.
            double mult = totWinRes.Count / user.BetAmount;
            MultiplierTotalDisplay.SetAmount( mult );
        }

        TotalWinnings = 0;

        base.OnEnable();
    }

    public override void DoSpin( FeatureActionResult spin )
    {
        GoingToNextMachine = false;
        User user = UserManager.Instance.User;

        SpinOptions opts = new SpinOptions();
        SlotLogic.PrespinSetup( Root.Logic.Config, opts );
        // Winnings are drawn between PrespinSetup and PostSpinSetup so the draw uses the PRNG
        // those calls prepare in opts. NonWinnings is filled as an out value for the reveal at the
        // end.
        Winnings = PickMachine.BuildWinnings( user.BetAmount, out NonWinnings, opts.PRNG );
        SlotLogic.PostSpinSetup( Root.Logic.Config, opts );

        // Every pick outcome is settled here, before the player touches anything. Credits are
        // granted and added to the journey total now, so the picks only reveal a result that is
        // already fixed.
        foreach ( Resource w in Winnings )
        {
            //find all continue resources
            if ( w.Name.Contains( "Credits" ) )
            {
                // The finish reward ("Credits - Finish") is paid as credits too.
                user.UpdateResource( new Resource(){ Name = "Credits", Count = w.Count } );
                user.UpdateResource( new Resource(){ Name = "JourneyTotalWin", Count = w.Count } );
                TotalWinnings += w.Count;
            }
            //find the at of the end
            //if its there strip it out
            if ( w.Name.Contains( "Finish" ) )
            {
                // This drops the last entry of the queue. The foreach keeps walking the queue it
                // started on, because the loop captured its enumerator before Winnings was
                // replaced.
                Winnings = new Queue<Resource>( Winnings.Take( Winnings.Count - 1 ) );
            }

            if ( ResourceIsContinue( w ) )
            {
                GoingToNextMachine = true;
            }
        }
    
        StatsManager.Instance.AppendHeartbeatStatsData( "Inflow", Root.GetMachineName(), TotalWinnings );
        double mult = TotalWinnings / user.BetAmount;
        UserManager.Instance.User.Stats.TrackWinMultiplier( Root.GetMachineName(), mult );
        // The thresholds are checked from highest to lowest with else-if, so one spin records at
        // most one of EpicWin, MegaWin or BigWin.
        if ( mult >= Root.GetSlotConfig().UltraWinThreshold )
        {
            StatsManager.Instance.AppendHeartbeatStatsData( "EpicWin", string.Empty, 1 );
        }
        else if ( mult >= Root.GetSlotConfig().MegaWinThreshold )
        {
            StatsManager.Instance.AppendHeartbeatStatsData( "MegaWin", string.Empty, 1 );
        }
        else if ( mult >= Root.GetSlotConfig().BigWinThreshold )
        {
            StatsManager.Instance.AppendHeartbeatStatsData( "BigWin", string.Empty, 1 );
        }

        if ( user.HasTournamentForMachine( TournamentManager.GenerateTournamentName() ) && user.HasTournamantStarted( TournamentManager.GenerateTournamentName() ) && !user.HasTournamantExpired( TournamentManager.GenerateTournamentName() ) )
        {
            // The last argument flags a big win in credits, for example a threshold of 20 and a
            // bet of 5 means 100 credits or more.
            user.RecordSpin( TournamentManager.GenerateTournamentName(), user.BetAmount, TotalWinnings, TotalWinnings >= ( Root.GetSlotConfig().BigWinThreshold * user.BetAmount ) );
        }
        UserManager.Instance.Save( true );

        // Create the operation to wait for the user to select items
        SelectOperation = new WaitForSelectionOperation( PickableItems, Winnings.Count );
        SelectOperation.OnItemSelected += OnItemSelected;
        
        OperationQueue.Push( SelectOperation );

        // Wait operation is just a delay
        OperationQueue.Push( new WaitOperation( TimeToWaitAfterEndBonus, false ) );

        if ( RevealNonWinnings )
        {
            OperationQueue.Push( new WaitOperation( ShowNonWinDuration, false ) );
            OperationQueue.Append( new LambdaOperation( RevealNonWinningsOnEnd ) );
        }

        // Set it to a transient spinstate, shouldn't be able to hit spin while doing stuff
        OperationQueue.Push( new SetSpinButtonStateOperation( this, null, string.Empty ) );

        OperationQueue.Push( new LambdaOperation( UpdateWinAmount ) );

        // A continue result leads to the next stage only when a transition is set. Otherwise the
        // journey is finalized and the bonus exits as usual.
        if( GoingToNextMachine && NextTransition != null )
        {
            OperationQueue.Push( new LambdaOperation( UpdateWinUI ) );
            OperationQueue.Push( new LambdaOperation( PreTransitionToNextMachine ) );

            // Transition to next machine, if there isn't one, just exit the bonus anyways.
			OperationQueue.Push( new ShowTransitionOperation( NextTransition, showSpinButton: false ) );
            
            // Cleanup
            OperationQueue.Push( new LambdaOperation( CleanUp ) );
            
        }
        else 
		{
            OperationQueue.Push ( new LambdaOperation ( FinalizeJourney ) );
			OperationQueue.Push( new ShowTransitionOperation( Root.FindTransition( "ExitBonus" ), showSpinButton: false ) );
            
            // Cleanup
			OperationQueue.Push( new LambdaOperation( CleanUp ) );
			
			//Try to load the Bonus music and loop it but only if we are not switching machine 
			OperationQueue.Push( new ChangeMusicOperation( this, spin.CurrentView.GetCurrentMusic(), 3f, spin.CurrentView.GetCurrentMusicMixer(), spin.CurrentView.ShouldLoopCurrentMusic()));

			// Go back to the line view and make sure we do the cleanup, this will also play main game music in the OnEnable
			OperationQueue.Push( new ShowBetButtonStateOperation( this ) );
			
			//Update Win UI after this, since this operations need to be executed 1st
			OperationQueue.Push( new LambdaOperation( UpdateWinUI ) );
		}

        OperationQueue.Execute();
    }

    private void RevealNonWinningsOnEnd()
    {
        // This shuffles a copy so the queue itself keeps its order.
        List<Resource> shuffledNonWinnings = new List<Resource>( NonWinnings );
        shuffledNonWinnings.Shuffle();
        // Get all the Credits
        List<Resource> nonWinCredits = shuffledNonWinnings.FindAll( ( r ) => { return ResourceIsCredits( r ); } );
        int i = 0;
        // Only items still active, meaning unpicked, get a reveal, assigned in shuffled order.
        // Once the non-winnings run out, later items take entries from the credits subset,
        // starting at its first element. For example, with 3 non-winnings and 5 active items,
        // items four and five show nonWinCredits[0] and [1].
        foreach ( tk2dUIItem item in PickableItems )
        {
            if( item.gameObject.activeSelf )
            {
                if( i < shuffledNonWinnings.Count )
                {
                    ShowNonWin( item, shuffledNonWinnings[i] );
                }
                else
                {
                    // Give credits
                    ShowNonWin(item, nonWinCredits[i - shuffledNonWinnings.Count]);
                }
                i++;
            }
        }
    }

    private void ShowNonWin( tk2dUIItem item, Resource resourceGrant )
    {
//hide the coin
        item.gameObject.SetActive( false );

        GameObject prefab = null;
        prefab = GetNonPickedRewardPrefab( resourceGrant );
        if ( prefab != null )
        {
            GameObject g = Instantiate( prefab );

            g.transform.parent = item.transform.parent;
            g.transform.localPosition = item.transform.localPosition;

            SpawnedObjects.Add( g );

            // Set the texts
            SetItemMultiplierText( g, resourceGrant );
        }
    }

    private void UpdateWinAmount()
    {
        // Update the win box
        Root.UI.CurrentSlotMachineUI.UpdateWin( TotalWinnings, true );
    }

    private void UpdateWinUI()
    {
        
        if ( Root.UI == null || Root.UI.CurrentSlotMachineUI == null)
        {
            return;
        }
        else
        {
            Root.Sound.Play( Sound.CreditsRollup );
            Root.UI.CurrentSlotMachineUI.UpdateCreditsManual( UserManager.Instance.User.Credits );
        }
    }

    private void FinalizeJourney()
    {
        User userData = UserManager.Instance.User;
        double amountWon = userData.GetResource( "JourneyTotalWin" ).Count;
        userData.SetResource( "JourneyTotalWin", 0 );

        FinalizeExitBonus(amountWon, true);
    }

    private void CleanUp()
    {
        // Every instantiated reveal and overlay is tracked in SpawnedObjects so one pass removes
        // them all before the next round.
        foreach( GameObject go in SpawnedObjects )
        {
            Destroy( go );
        }

        SpawnedObjects.Clear();
    }



    private void OnItemSelected( tk2dUIItem item )
    {
        string itemName = item.gameObject.name.ToLower();
        RevealItem revealItem = RevealItems.FirstOrDefault( ( i ) => { return i.Name.ToLower ( ) == itemName; } );
        GameObject revealObject = null;
        if( revealItem != null && revealItem.RevealObject != null )
        {
            // Reveal something
            revealObject = Instantiate( revealItem.RevealObject );

            SpawnedObjects.Add( revealObject );

            revealObject.transform.parent = item.gameObject.transform.parent;
            revealObject.transform.localPosition = item.gameObject.transform.localPosition;
        }
        // Hide the object
        item.gameObject.SetActive ( false );

        // Remove the resource from the winnings queue
        Resource resource = Winnings.Dequeue();
        // Afterwards spawn the overlay for the object
        if ( revealObject != null )
        {
            GameObject itemObj = GetPickedRewardPrefab( resource );
            if ( itemObj != null )
            {
                GameObject go = Instantiate( itemObj );

                go.transform.parent = revealObject.transform;
                go.transform.localPosition = Vector3.zero;

                SpawnedObjects.Add( go );

                // Set the texts
                SetItemMultiplierText( go, resource );
            }
        }
        // Determine if it is a start key, a lose key, or a credit key
        if ( ResourceIsCredits ( resource ) )
        {
            // Update the multiplier
            double multiplier = resource.Count / UserManager.Instance.User.BetAmount;
            // On the pick that reaches FinishGoal, the increment is not this prize alone. It is
            // whatever brings the displayed value up to the journey total. For example, a total of
            // 50x with 42 shown adds 8. This relies on the display text parsing as a number.
            if ( PickMachine.Config.FinishGoal > 0 && creditPick == ( PickMachine.Config.FinishGoal - 1 ) )
            { 
                multiplier = ( UserManager.Instance.User.GetResource( "JourneyTotalWin" ).Count  / UserManager.Instance.User.BetAmount ) - System.Convert.ToDouble( MultiplierTotalDisplay.TextField.text );
                if( FinishGoalRewardGraphic )
                    FinishGoalRewardGraphic.SetActive( true );
            }
                

            // Bonus reveal graphics are matched to credit picks by order: the first credit pick
            // shows index 0, and so on. The list needs at least as many entries as there are
            // credit picks.
            if ( BonusRevealItems.Count > 0 && BonusRevealItems[ creditPick ] != null )
            {
                BonusRevealItems[creditPick].SetActive( true );
                if ( BonusRevealItems[creditPick].GetComponentInChildren<HOTweenComponent>() != null )
                    foreach ( var tween in BonusRevealItems[creditPick].GetComponentInChildren<HOTweenComponent>().generatedTweeners )
                    {
                        // Restarting before playing makes the tween replay from the start even if
                        // it already ran in an earlier round.
                        tween.Restart();
                        tween.Play();
                    }
            }

            if ( MultiplierTotalDisplay != null )
            {                
                Sequence showWonCreditsSequence = new Sequence();

                float countUpTime = 1;
                showWonCreditsSequence.AppendInterval( MultiplierCountUpDelay );
                // The increment is deferred by MultiplierCountUpDelay so the count-up starts after
                // the reveal appears.
                showWonCreditsSequence.AppendCallback(() => {
                    if(MultiplierCountUpTime > 0)
                        countUpTime = MultiplierCountUpTime;
                    MultiplierTotalDisplay.Increment( multiplier, true, countUpTime ); 
                } );
                showWonCreditsSequence.Play();
                }
            // creditPick only advances on credit results, so end and continue picks do not move
            // the bonus graphic or finish-goal index.
            creditPick++;
        }
        if ( ResourceIsEnd ( resource ) )
        {
            // End results are counted separately, and each one lights the next ErrorItems slot in
            // order.
            SpawnError ( revealObject );
            errorPick++;
        }
    }

    private void SpawnError( GameObject pickedItemObj )
    {
            // errorPick picks which marker receives the flying object. The list needs an entry for
            // every end result picked.
            if ( ErrorItems.Count > 0 && ErrorItems[errorPick] != null )
            {
                tk2dSprite errorItem = ErrorItems [ errorPick ];
                Color errorItemColor = errorItem.color;
                errorItemColor.a = 1.0f;
                // instantiate here, seting the position based on the selectable
                GameObject go = Util.InstantiateOnParent( ErrorSpawnItem, pickedItemObj.transform );
                //move into position over tiem
                Sequence fadeCorrectSequence = new Sequence();
                // The spawned object flies in world space to the marker, waits the same duration
                // again, and then the marker fades up to full alpha before the object is
                // destroyed.
                fadeCorrectSequence.Append( HOTween.To( go.transform, ErrorSpawnMovementSpeed,
                                 new TweenParms().Prop( "position", new Vector3( errorItem.transform.position.x, errorItem.transform.position.y, errorItem.transform.position.z ) ).Ease( EaseType.Linear ) ) );

                fadeCorrectSequence.AppendInterval( ErrorSpawnMovementSpeed );
                fadeCorrectSequence.Append( HOTween.To( errorItem, 0.1f,

                                 new TweenParms().Prop( "color", new Color( errorItemColor.r, errorItemColor.g, errorItemColor.b, errorItemColor.a ) ) ) );

                fadeCorrectSequence.AppendCallback(() => { Destroy( go ); } );

                fadeCorrectSequence.Play();
            }
            // instantiate an error object in the corresponding position
    }

    private GameObject GetPickedRewardPrefab( Resource resource )
    {
        if ( ResourceIsEnd( resource ) )
        {
            return LosePrefab;
        }
        else if ( ResourceIsContinue( resource ) )
        {
            return ContinuePrefab;
        }
        else if ( ResourceIsCredits( resource ) )
        {
            // Figure out whether it is a multiplied result, big win, or standard win
            double multiplier = resource.Count / UserManager.Instance.User.BetAmount;
            // Big-win art is used only when its prefab is set. Otherwise the standard win art is
            // used.
            if( multiplier >= BigWinThreshhold && BigWinPrefab != null)
            {
                return BigWinPrefab;
            }

            return WinPrefab;
        }

        // Names that match none of end, continue or Credits get no overlay.
        return null;
    }

    private GameObject GetNonPickedRewardPrefab( Resource resource )
    {
        if ( ResourceIsEnd( resource ) )
        {
            return NonPickLosePrefab;
        } 
        else if ( ResourceIsContinue( resource ) )
        {
            return NonPickContinuePrefab;
        }
        else if ( ResourceIsCredits( resource ) )
        {
            // Figure out whether it is a multiplied result, big win, or standard win
            double multiplier = resource.Count / UserManager.Instance.User.BetAmount;
            // Non-picked big-win art is used only when its prefab is set. Otherwise the standard
            // non-picked win art is used.
            if( multiplier >= BigWinThreshhold && NonPickBigWinPrefab != null)
            {
                return NonPickBigWinPrefab;
            }

            return NonPickWinPrefab;
        }

        return null;
    }

    private void SetItemMultiplierText( GameObject obj, Resource resource )
    {
        // Update the multiplier
        double multiplier = resource.Count / UserManager.Instance.User.BetAmount;

        // Set the text on the multiplier amount
        tk2dTextMesh[] tMesh = obj.GetComponentsInChildren<tk2dTextMesh>();
        foreach ( tk2dTextMesh mesh in tMesh )
        {
            // The multiplier is truncated, not rounded, so 2.9 times the bet shows "2x".
            mesh.text = string.Format ( "{0}x", (int)multiplier );
        }
    }

    private void PreTransitionToNextMachine()
    {
        // Setting this resource to 1 marks the next bonus stage for the machine being switched to.
        UserManager.Instance.User.SetResource( NextBonusResource, 1 );

        if( NextMachineView != null )
        {
            // The next view's queue is flushed before the transition shows it.
            NextMachineView.FlushBackgroundQueue();
        }
    }

    protected virtual void OnQueueEmpty()
    {
        // Nothing happens unless something subscribed to OnIdle, including the next-machine
        // handoff.
        if( OnIdle != null )
        {
            if ( GoingToNextMachine && NextTransition != null )
            {
                Root.StartAutospin();
                // GoingToNextMachine is reset at the start of each DoSpin, so this reflects the
                // latest round only.
                Root.SetLastMachine( NextMachineView.Machine );
            }

            OnIdle();
        }
    }

    private bool ResourceIsEnd( Resource resource )
    {
        // Resource names are compared case-insensitively with the configured names.
        return resource.Name.EqualsIgnoreCase( PickMachine.Config.EndResource );
    }
    private bool ResourceIsContinue( Resource resource )
    {
        return resource.Name.EqualsIgnoreCase( PickMachine.Config.ContinueResource );
    }
    private bool ResourceIsCredits( Resource resource )
    {
        // This is an exact name match, ignoring case. The loop in DoSpin instead uses Contains, so
        // it also catches names that only include "Credits".
        return resource.Name.EqualsIgnoreCase( "Credits" );
    }
}
