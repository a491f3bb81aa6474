/*
 * Scrolls the main texture of this object's renderer vertically over time, using the offsets read
 * at startup for the horizontal axis; the shifted offset is written to the shared main material
 * and then to every material on the renderer.
 */
using UnityEngine;

public class TextureMover : MonoBehaviour {
    public float speedVert;
    public float speedHoriz;

    public bool isVertical = false;

    public Renderer myRenderer;

    private float nominalOffsetX;
    private float nominalOffsetY;

    private float offsetVert;
    private float offsetHoriz;

    // Use this for initialization
    void Start () {
        myRenderer = GetComponent<Renderer>();
        nominalOffsetX = myRenderer.material.mainTextureOffset.x;
        nominalOffsetY = myRenderer.material.mainTextureOffset.y;
    }

    // Update is called once per frame
    void Update () {
        offsetHoriz = nominalOffsetX;
        offsetVert = nominalOffsetY;

        // The vertical offset comes straight from elapsed game time, so with speedVert 0.5 it
        // reads 5 after ten seconds; the starting Y offset is dropped here.
        offsetVert = Time.time * speedVert;

        if (!isVertical) {
            offsetHoriz = nominalOffsetY;
        }

        myRenderer.material.SetTextureOffset("_MainTex", new Vector2(offsetHoriz, offsetVert));

        foreach (Material mat in myRenderer.materials) {
            mat.SetTextureOffset("_MainTex", new Vector2(offsetHoriz, offsetVert));
        }
    }

}
