/*
 * Animates a pooled tile visual toward a local target and, when told to, returns it to the pool on
 * arrival.
 */
using UnityEngine;

public class TMoveToPos : MonoBehaviour
{
    #region Fields
    private Transform SelfTransform;
    public Vector3 TargetPos;
    public bool HideOnFinished = true;
    #endregion


    #region Public methods
    private void Awake()
    {
        SelfTransform = gameObject.transform;
        // Starts disabled so Update only runs after T2048Tile.Move enables it.
        enabled = false;
    }

    void Start()
    {
        
    }

    void Update()
    {
        float Speed = GE.Game2048.TileSpeed*Time.deltaTime;
        SelfTransform.localPosition = Vector3.MoveTowards(SelfTransform.localPosition, TargetPos, Speed);
        // MoveTowards lands exactly on the target once it is within one step, so the equality test
        // ends the slide.
        if (SelfTransform.localPosition == TargetPos)
        {
            if(HideOnFinished)
                SelfTransform.parent = GE.Game2048.Map.PoolRoot;
            enabled = false;
        }
    }   
    #endregion
}
