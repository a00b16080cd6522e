/*
 * Scrolls a background sideways without seams by cycling three copies of one sprite, and slides a
 * separate far layer until it reaches a limit. InitSeamlessBackground measures the sprite, clones
 * it twice and lays the three tiles end to end. After that, Update moves every tile left each
 * frame, and any tile at or past the left limit jumps one width right of the tile listed before it
 * in the cycle Source, Secondary, Third. ResetScrollingBackgroundView tweens the far layer back to
 * where Start found it and snaps the tiles to their starting layout. Moves are fixed steps per
 * frame, so the speed follows the frame rate.
 */
using Holoville.HOTween;
using UnityEngine;

public class ScrollingBackgroundView : MonoBehaviour
{
    public GameObject BackgroundSource;
    public GameObject FarBackground;
    /// <summary>
    /// Leftward step per frame for each tile; also trimmed three times from the tile spacing.
    /// </summary>
    public float BackgroundMoveDistanceOnUpdate;
    /// <summary>
    /// Extra amount subtracted from each step and each jump while IsScrollingBackwards is true.
    /// </summary>
    public float BackgroundOffsetSpeedBasedOnDynamicContentDirection;
    public float FarBackgroundMoveDistanceOnUpdate;
    /// <summary>
    /// The far layer only moves while its x is at or above this value.
    /// </summary>
    public float FarBackgroundRightLimitX;

    /// <summary>
    /// The number of tiles; it also scales the spacing trim and the left wrap limit.
    /// </summary>
    private const float NUMBER_OF_SCROLLING_BACKGROUND_INSTANCES = 3f;

    public bool IsEnabledScrolling {get; set;}
    public bool IsScrollingBackwards {get; set;}

    private float BackgroundLeftXLimitBeforeJumpToRight { get; set; }
    private float FarBackgroundStartX { get; set; }
    private float SeamlessBackgroundSpawnX { get; set; }
    private float BackgroundSourcePixelWidth { get; set; }
    private GameObject SecondaryBackground { get; set; }
    private GameObject ThirdBackground { get; set; }
    private Vector3 BackgroundOriginalPosition { get; set; }

    private void Start()
    {
        if (BackgroundSource != null)
        {
            if(FarBackground != null)
            {
                FarBackgroundStartX = FarBackground.transform.localPosition.x;
            }
            BackgroundOriginalPosition = new Vector3(BackgroundSource.transform.localPosition.x, BackgroundSource.transform.localPosition.y, BackgroundSource.transform.localPosition.z);
        }
        else
        {
            Debug.LogWarning("No BackgroundSource in ScrollingBackgroundView script.");
        }
    }

    public void InitSeamlessBackground(Transform featureViewTransform)
    {
        IsEnabledScrolling = true;
        // Builds the clones only once; later calls only turn scrolling back on.
        if (SecondaryBackground == null && ThirdBackground == null)
        {
            // Renderer width divided by lossyScale.x gives the unscaled width, less three steps:
            // 2048 at scale 2 with a step of 4 gives 1024 - 12 = 1012, so neighbouring tiles
            // overlap by 12.
            BackgroundSourcePixelWidth = (BackgroundSource.GetComponent<Renderer>().bounds.size.x * (1 / BackgroundSource.transform.lossyScale.x)) - (BackgroundMoveDistanceOnUpdate * NUMBER_OF_SCROLLING_BACKGROUND_INSTANCES);
            SeamlessBackgroundSpawnX = BackgroundSource.transform.localPosition.x + BackgroundSourcePixelWidth;
            // Equals the source's current x minus two tile widths: with source x 0 and width 1012
            // the limit is -2024.
            BackgroundLeftXLimitBeforeJumpToRight = SeamlessBackgroundSpawnX - (BackgroundSourcePixelWidth * NUMBER_OF_SCROLLING_BACKGROUND_INSTANCES);

            SecondaryBackground = Util.InstantiateOnParent(BackgroundSource, featureViewTransform);
            // The scale is copied from the source so the clones under featureViewTransform match
            // its size.
            SecondaryBackground.transform.localScale = BackgroundSource.transform.localScale;

            ThirdBackground = Util.InstantiateOnParent(BackgroundSource, featureViewTransform);
            ThirdBackground.transform.localScale = BackgroundSource.transform.localScale;

            InitBackgroundPositions();
        }
    }

    public void ResetScrollingBackgroundView()
    {
        if(FarBackground != null)
        {
            // Tweens linearly over one second back to the x recorded in Start, keeping the current
            // y and z.
            HOTween.To(FarBackground.transform, 1, new TweenParms().Prop("localPosition", new Vector3(FarBackgroundStartX, FarBackground.transform.localPosition.y,
				FarBackground.transform.localPosition.z)).Ease(EaseType.Linear));
        }
        // Uses the clones, so InitSeamlessBackground must have run first.
        InitBackgroundPositions();
    }

    public void UpdateBackgroundViewImmediate()
    {
        // Does nothing until InitSeamlessBackground has created both clones and scrolling is
        // enabled.
        if (BackgroundSource != null && SecondaryBackground != null && ThirdBackground != null && IsEnabledScrolling)
        {
            float backgroundOffset = 0f;
            float newBackgroundXPosition = 0f;
            // This is done to animate the background to turn around,
            // when dynamic content goes in the opposite direction.
            if (IsScrollingBackwards)
            {
                // When we are scrolling backwards BackgroundOffsetSpeedBasedOnDynamicContentDirection is usually negative
                backgroundOffset = BackgroundOffsetSpeedBasedOnDynamicContentDirection;
            }

            // BackgroundSource
            if (BackgroundSource.transform.localPosition.x <= BackgroundLeftXLimitBeforeJumpToRight)
            {
                // The three blocks run in order, so Secondary and Third jump relative to tiles
                // already moved this frame; a jump also resets y and z to the source's original
                // values.
                newBackgroundXPosition = ThirdBackground.transform.localPosition.x + BackgroundSourcePixelWidth - backgroundOffset;
                BackgroundSource.transform.localPosition = new Vector3(newBackgroundXPosition, BackgroundOriginalPosition.y, BackgroundOriginalPosition.z);
            }
            else
            {
                // Step example: with a step of 4 and an offset of -10 while scrolling backwards, x
                // changes by -4 + 10, a move of 6 to the right.
                BackgroundSource.transform.localPosition = new Vector3(BackgroundSource.transform.localPosition.x - BackgroundMoveDistanceOnUpdate - backgroundOffset, BackgroundSource.transform.localPosition.y, BackgroundSource.transform.localPosition.z);
            }

            // SecondaryBackground
            if (SecondaryBackground.transform.localPosition.x <= BackgroundLeftXLimitBeforeJumpToRight)
            {
                newBackgroundXPosition = BackgroundSource.transform.localPosition.x + BackgroundSourcePixelWidth - backgroundOffset;
                SecondaryBackground.transform.localPosition = new Vector3(newBackgroundXPosition, BackgroundOriginalPosition.y, BackgroundOriginalPosition.z);
            }
            else
            {
                SecondaryBackground.transform.localPosition = new Vector3(SecondaryBackground.transform.localPosition.x - BackgroundMoveDistanceOnUpdate - backgroundOffset, SecondaryBackground.transform.localPosition.y, SecondaryBackground.transform.localPosition.z);
            }

            // ThirdBackground
            if (ThirdBackground.transform.localPosition.x <= BackgroundLeftXLimitBeforeJumpToRight)
            {
                newBackgroundXPosition = SecondaryBackground.transform.localPosition.x + BackgroundSourcePixelWidth - backgroundOffset;
                ThirdBackground.transform.localPosition = new Vector3(newBackgroundXPosition, BackgroundOriginalPosition.y, BackgroundOriginalPosition.z);
            }
            else
            {
                ThirdBackground.transform.localPosition = new Vector3(ThirdBackground.transform.localPosition.x - BackgroundMoveDistanceOnUpdate - backgroundOffset, ThirdBackground.transform.localPosition.y, ThirdBackground.transform.localPosition.z);
            }
        }
    }

    private void InitBackgroundPositions()
    {
        BackgroundSource.transform.localPosition = BackgroundOriginalPosition;
        // Lays the tiles at the original x, then one width and two widths to the right.
        SecondaryBackground.transform.localPosition = new Vector3(BackgroundSource.transform.localPosition.x + BackgroundSourcePixelWidth, BackgroundOriginalPosition.y, BackgroundOriginalPosition.z);
        ThirdBackground.transform.localPosition = new Vector3(SecondaryBackground.transform.localPosition.x + BackgroundSourcePixelWidth, BackgroundOriginalPosition.y, BackgroundOriginalPosition.z);
    }

    private void UpdateFarBackGroundViewImmediate()
    {
        if (FarBackground != null)
        {
            // Once x drops below FarBackgroundRightLimitX, the far layer stays put until a reset
            // tweens it back.
            if (FarBackground.transform.localPosition.x >= FarBackgroundRightLimitX)
            {
                FarBackground.transform.localPosition = new Vector3(FarBackground.transform.localPosition.x - FarBackgroundMoveDistanceOnUpdate, FarBackground.transform.localPosition.y, FarBackground.transform.localPosition.z);
            }
        }
    }

    private void Update()
    {
        // Tiles move first, then the far layer, every frame.
        UpdateBackgroundViewImmediate();
        UpdateFarBackGroundViewImmediate();
    }
}
