/*
 * Scrolls the renderer's main texture offset by Speed per second while On is set.
 */
using UnityEngine;

public class MoveTileOffset : MonoBehaviour 
{
    public bool On = true;

    private Material Mat;
    public Vector2 Speed = new Vector2(0.0f, 0.0f);

    // Use this for initialization
    void Start ()
    {
        // Renderer.material returns this renderer's own material instance, so other objects
        // sharing the material do not scroll.
        Mat = GetComponent<Renderer>().material;	
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (On)
        {
            var Ofs = Mat.mainTextureOffset;
            Ofs = new Vector2(Ofs.x + Speed.x * Time.deltaTime, Ofs.y + Speed.y * Time.deltaTime);

            Mat.mainTextureOffset = Ofs;
        }
    }
}
