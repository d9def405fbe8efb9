using UnityEngine;

public class TMoveToPos : MonoBehaviour
{
    #region Fields
    private Transform SelfPos;
    public Vector3 TargetPos;
    public bool HideOnFinished = true;
    #endregion


    #region Public methods
    /// <summary>
    /// Starts disabled, so it only runs once a tile move enables it.
    /// </summary>
    private void Awake()
    {
        SelfPos = gameObject.transform;
        enabled = false;
    }

    void Start()
    {
        
    }

    void Update()
    {
        float Speed = GE.Game2048.TileSpeed*Time.deltaTime;
        SelfPos.localPosition = Vector3.MoveTowards(SelfPos.localPosition, TargetPos, Speed);
        if (SelfPos.localPosition == TargetPos)
        {
            // Parenting back to PoolRoot is what makes GetTileFromPool treat the visual as free
            // again.
            if(HideOnFinished)
                SelfPos.parent = GE.Game2048.Map.PoolRoot;
            enabled = false;
        }
    }   
    #endregion
}
