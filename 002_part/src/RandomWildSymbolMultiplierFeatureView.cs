/*
 * Places multiplier overlays on the wild symbols of a spin result and clears them again.
 * Activate(Spin) walks every visible cell, looks up the multiplier for each wild through
 * DisplayMechanics, and spawns each matching prefab onto that reel; every spawned object goes into
 * one list. DestroyMultiplierPrefabs empties that list, and it runs at the start of each spin and
 * at the end of Deactivate(bool, Spin).
 */
using System.Collections;
using System.Collections.Generic;
using Engine;
using UnityEngine;

public class RandomWildSymbolMultiplierFeatureView : RandomWildMultiplierFeatureView
{
    public SimpleMachineView AttachedMachine;
    public List<MultiplierWildSymbol> MultiplierWildSymbols;
    public List<RandomWildSymbolMultiplierDisplayMechanic> DisplayMechanics;
    /// <summary>
    /// Created in Start, so Activate(Spin) and the destroy path need Start to have run.
    /// </summary>
    private List<GameObject> MultiplierPrefabsSpawned;

    /// <summary>
    /// Hides the base constant: only this class's Deactivate(bool, Spin) waits 2 seconds when
    /// skipped, while the inherited Deactivate(bool) still uses zero.
    /// </summary>
    private const float SkippedTextDelay = 2f;

    public void Start()
    {
        MultiplierPrefabsSpawned = new List<GameObject>();
        AttachedMachine.OnSpinStartReceiver += OnSpinStart;
    }

    public void OnSpinStart(Spin spin)
    {
        DestroyMultiplierPrefabs();
    }

    public void DestroyMultiplierPrefabs()
    {
        foreach (GameObject go in MultiplierPrefabsSpawned)
        {
            Destroy(go);
        }
        // Clearing drops the references, so a later call does not destroy the same objects again.
        MultiplierPrefabsSpawned.Clear();
    }

    public override void Activate()
    {
    }

    public void Activate(Spin spin)
    {
        for (int i = 0; i < AttachedMachine.Reels.Count; i++)
        {
            for (int j = 0; j < AttachedMachine.Reels[i].VisibleSymbolHeight; j++)
            {
                // Spin results are indexed [reel][row], matching the i and j loops over reels and
                // visible rows.
                Symbol s = spin.Result.MachineSymbols[i][j];
                if (s.IsWild())
                {
                    GameObject wildSymbol = AttachedMachine.Reels[i].GetSymbolAtIndex(j).gameObject;
                    int wildMultiplier = GetWildMultiplier(i, j);

                    foreach (MultiplierWildSymbol m in MultiplierWildSymbols)
                    {
                        // Every prefab entry with this multiplier type spawns, so duplicate
                        // entries stack; a multiplier with no entry spawns nothing.
                        if (m.MultiplierType == wildMultiplier)
                        {
                            GameObject symbolMultiplier = Util.InstantiateOnParent(m.SymbolPrefab, AttachedMachine.Reels[i].SymbolHolder.transform);

                            // Puts the overlay at the wild's height on the reel, at x 0 within the
                            // SymbolHolder and z -1.
                            symbolMultiplier.transform.localPosition = new Vector3(0, wildSymbol.transform.localPosition.y, -1);

                            MultiplierPrefabsSpawned.Add(symbolMultiplier);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the multiplier of the first DisplayMechanics entry whose WildSymbol equals (reel,
    /// row); a wild at reel 2, row 1 with no such entry gets 1.
    /// </summary>
    public int GetWildMultiplier(int x, int y)
    {
        foreach (RandomWildSymbolMultiplierDisplayMechanic d in DisplayMechanics)
        {
            if (d.WildSymbol.x == x && d.WildSymbol.y == y)
            {
                return d.Multiplier;
            }
        }

        return 1;
    }

    public void StartDeactivate(bool isSkipped, Spin spin)
    {
        StartCoroutine(Deactivate(isSkipped, spin));
    }

    public IEnumerator Deactivate(bool isSkipped, Spin spin)
    {
        Activate();

        float textDelay = EndDelay;
        if (isSkipped)
        {
            textDelay = SkippedTextDelay;
        }
        yield return new WaitForSeconds(textDelay);

        DestroyMultiplierPrefabs();
    }
}

[System.Serializable]
public class MultiplierWildSymbol
{
    public GameObject SymbolPrefab;
    public int MultiplierType;
}
