/*
 * Spreads distance checks for the registered car spawners over 30 frames. After waiting two
 * frames, Start sorts each spawner into a bucket by its workFrame. Each frame, Update then calls
 * DoCheck only on the bucket for the current frame count, passing the truck's position and facing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarSpawnerOverlord : MonoBehaviour
{
    public static List<CarSpawner> allOS = new List<CarSpawner>();

    private List<CarSpawner>[] allOSsplit = new List<CarSpawner>[30];

    bool initiated = false;
    IEnumerator Start()
    {
        yield return 1;
        yield return 1;

        for (int i = 0; i < allOSsplit.Length; i++)
        {
            allOSsplit[i] = new List<CarSpawner>();
        }
        for (int i = 0; i < allOS.Count; i++)
        {
            // workFrame must lie in 0 to 29, or this indexing throws.
            allOSsplit[allOS[i].workFrame].Add(allOS[i]);
        }
        initiated = true;
    }
    void Update()
    {
        if (!initiated)
            return;
        CheckDistanceOnAllCarSpawners();
    }

    void CheckDistanceOnAllCarSpawners()
    {
        var player = TruckBed.instance.transform.position;
        var forwards = TruckBed.instance.transform.forward;
        var frameSplit = Time.frameCount % 30;
        for (int i = 0; i < allOSsplit[frameSplit].Count; i++)
        {
            allOSsplit[frameSplit][i].DoCheck(player, forwards);
        }
    }

    private void OnDestroy()
    {
        allOS.Clear();
    }
}
