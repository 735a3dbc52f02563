/*
 * Draws one lightning bolt from start to end plus three to five side branches. `Random.Range` with
 * ints excludes 6. Every bolt is its own instantiated object held in `boltsObj`. `UpdateBranch`
 * advances the bolts and destroys finished ones, `Draw` renders those left, and `IsComplete`
 * becomes true once the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

class BranchLightning : MonoBehaviour
{
    public Vector2 Start { get; private set; }
    public Vector2 End { get; private set; }

    private List<GameObject> boltsObj = new List<GameObject>();
    public bool IsComplete { get { return boltsObj.Count == 0; } }

    public void Initialize(Vector2 start, Vector2 end, GameObject boltPrefab)
    {
        Start = start;
        End = end;

        GameObject boltGO = Instantiate(boltPrefab);
        LightningBolt bolt = boltGO.GetComponent<LightningBolt>();
        bolt.Initialize(5);
        bolt.ActivateBolt(start, end, Color.white, 1f);
        boltsObj.Add(boltGO);

        int numBranches = Random.Range(3,6);
        Vector2 EndMinusStart = (end - start);

        List<float> percents = new List<float>();
        for (int i = 0; i < numBranches; ++i)
            percents.Add(Random.value);
        // Sorting spreads the branches along the main bolt in order from start to end, which keeps
        // the alternating angles below in sequence.
        percents.Sort();

        for (int i = 0; i < percents.Count; ++i)
        {
            Vector2 splitPoint = bolt.GetPoint(percents[i]);
            // Even-indexed branches turn +30 degrees about the z axis and odd ones -30, so
            // neighbouring branches fan to opposite sides.
            Quaternion rot = Quaternion.AngleAxis(30 * ((i&1) == 0 ? 1 : -1), new Vector3(0, 0, 1));
            // A branch is 0.5 to 0.75 of the main bolt's remaining length. For example, a split at
            // 0.4 with factor 0.5 gives 0.5 × 0.6 = 0.3 of the full vector.
            Vector2 dir = (rot * ((Random.Range(0.5f, 0.75f) * EndMinusStart * (1 - percents[i]))));
            Vector2 end2 = dir + splitPoint;

            GameObject boltGO2 = Instantiate(boltPrefab);
            LightningBolt bolt2 = boltGO2.GetComponent<LightningBolt>();
            bolt2.Initialize(5);
            bolt2.ActivateBolt(splitPoint, end2, Color.white, 1f);
            boltsObj.Add(boltGO2);
        }
    }

    public void UpdateBranch()
    {
        // Walks backwards so `RemoveAt` does not shift unvisited entries and skip a bolt.
        for (int i = boltsObj.Count - 1; i >= 0; i--)
        {
            GameObject obj = boltsObj[i];
            LightningBolt bolt = obj.GetComponent<LightningBolt>();
            bolt.UpdateBolt();
            if (bolt.IsComplete)
            {
                boltsObj.RemoveAt(i);
                Destroy(obj);
            }
        }
    }

    public void Draw()
    {
        foreach (GameObject obj in boltsObj)
        {
            LightningBolt bolt = obj.GetComponent<LightningBolt>();
            bolt.Draw();
        }
    }
}
