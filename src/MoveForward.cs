using UnityEngine;

/// <summary>
/// Moves forward by m_Speed each frame, not scaled by time, and destroys itself after
/// m_TimeToDestroy seconds when m_DoDestroy is set.
/// </summary>
public class MoveForward : MonoBehaviour {

	public Transform m_Transrorm;
	public float m_Speed  = 1.0f;
	public bool m_DoDestroy = true;
	public float m_TimeToDestroy = 15;

	// Update is called once per frame
	void Update () 
	{
		m_Transrorm.Translate (Vector3.forward * m_Speed);
		m_TimeToDestroy -= Time.deltaTime;
		if (m_DoDestroy && m_TimeToDestroy < 0)
		{
			Destroy (this.gameObject);
		}
	}
}
