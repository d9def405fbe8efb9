/*
 * Spawns a bird at intervals. Update counts m_FTime down each frame, and when it goes negative it
 * draws a new delay and calls GenerateBird. GenerateBird picks a prefab, places it on a random
 * edge around m_Root and turns it roughly inward.
 */
using UnityEngine;

public class BirdManager : MonoBehaviour
{
	public GameObject       m_BirdPrefab01;
	public GameObject       m_BirdPrefab02;
	public GameObject       m_BirdPrefab03;
	public Transform        m_Root;
	public float            m_BirdDelayMax = 300;
	public float            m_BirdDelayMin = 60;

	/// <summary>
	/// Seconds until the next bird. Only the first bird uses this initial value; later ones use a
	/// float drawn between m_BirdDelayMin and m_BirdDelayMax.
	/// </summary>
	public float            m_FTime = 180f;

	void Update () 
	{
		m_FTime -= Time.deltaTime;
		if (m_FTime < 0) {
			m_FTime = Random.Range( m_BirdDelayMin, m_BirdDelayMax );
			GenerateBird ();
		}
	}

	private void GenerateBird ()
	{
		Transform bird;
		// randVal is 0..99. Values 0-19 pick prefab 03 (20%), 20-49 pick prefab 02 (30%), and
		// 50-99 pick prefab 01 (50%).
		int randVal = Random.Range (0, 100);
		if (randVal < 20) {
			bird = (Instantiate (m_BirdPrefab03) as GameObject).transform;
		} else if (randVal < 50) {
			bird = (Instantiate (m_BirdPrefab02) as GameObject).transform;
		} else {
			bird = (Instantiate (m_BirdPrefab01) as GameObject).transform;
		}
		Vector3 Pos = new Vector3 (0, 0, 0);
		Vector3 Rot = new Vector3 (0, 0, 0);
		// Integer Random.Range excludes the upper bound, so edge is 0..3, one value per edge
		// of a 40x40 square around the root.
		int edge = Random.Range (0, 4);
		switch (edge) {
		case 0:
			Pos.x = Random.Range (-5f, 5f);
			Pos.z = 20f;
			Rot.y = 180f + Random.Range (-15f, 15f);
			break;
		case 1:
			Pos.x = Random.Range (-5f, 5f);
			Pos.z = -20f;
			Rot.y = 0f + Random.Range (-15f, 15f);
			break;
		case 2:
			Pos.x = -20;
			Pos.z = Random.Range (-5f, 5f);
			Rot.y = 90f + Random.Range (-15f, 15f);
			break;
		case 3:
			Pos.x = 20;
			Pos.z = Random.Range (-5f, 5f);
			Rot.y = -90f + Random.Range (-15f, 15f);
			break;
		}
		Pos.y = 3f;
		// The parent is set before localPosition so that Pos is read relative to m_Root, at a
		// height of 3.
		bird.parent = m_Root;
		bird.localPosition = Pos;
		bird.Rotate (Rot);
	}
}
