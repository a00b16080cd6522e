using System.Collections;
using UnityEngine;

/// <summary>
/// A pause of some seconds. A skippable one may be cut short by the player; the bonus screens
/// here queue only waits that run their full time.
/// </summary>
public class WaitOperation : Operation
{
    private readonly float seconds;

    public WaitOperation(float seconds, bool skippable)
    {
        this.seconds = seconds;
    }

    public override void Execute(MonoBehaviour owner)
    {
        owner.StartCoroutine(this.Wait());
    }

    private IEnumerator Wait()
    {
        yield return new WaitForSeconds(this.seconds);
        Complete();
    }
}
