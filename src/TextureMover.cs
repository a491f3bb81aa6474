/*
 * Scrolls the main texture of this object's renderer over time, vertically or horizontally, from the
 * offsets read at startup; the shifted offset is written to the shared main material and then to
 * every material on the renderer.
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

        // The offset along the mover's axis moves on from its starting value with elapsed game time,
        // so with speed 0.5 it has moved by 5 after ten seconds: Y at speedVert, X at speedHoriz.
        if (isVertical) {
            offsetVert += Time.time * speedVert;
        } else {
            offsetHoriz += Time.time * speedHoriz;
        }

        myRenderer.material.SetTextureOffset("_MainTex", new Vector2(offsetHoriz, offsetVert));

        foreach (Material mat in myRenderer.materials) {
            mat.SetTextureOffset("_MainTex", new Vector2(offsetHoriz, offsetVert));
        }
    }

}
