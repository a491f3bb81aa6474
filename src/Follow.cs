/*
 * Keeps this transform on the centre of a UI RectTransform plus an offset, scaled by the master's
 * local scale times the canvas scale factor. With invert set, Update moves the master to follow
 * this transform instead. OnEnable always snaps this transform to the master first.
 */
using UnityEngine;
using UnityEngine.UI;

public class Follow : MonoBehaviour
{
    public RectTransform master;
    public bool invert;
    public Vector2 offset;
    public bool copyScale;

    private void OnEnable()
    {
        SetPosition(false);
    }

    private void Update()
    {
        SetPosition(invert);
    }

    private void SetPosition(bool invert)
    {
        Vector3 masterScale = master.localScale * UIStatic.me.canvasScaler.scaleFactor;

        if (copyScale)
            transform.localScale = masterScale;

        if (invert)
        {
            Vector3 thisPos = transform.position;

            // This is the reverse of the else branch, so the master's centre ends up on this
            // position.
            thisPos.x -= master.rect.width * masterScale.x * (0.5f - master.pivot.x) + offset.x * masterScale.x;
            thisPos.y -= master.rect.height * masterScale.y * (0.5f - master.pivot.y) + offset.y * masterScale.y;
            master.transform.position = thisPos;
        }
        else
        {
            Vector3 masterPos = master.transform.position;

            // The term (0.5 - pivot) moves from the pivot to the rect centre. Example: width 100,
            // pivot.x 0 and scale 2 add 100, plus offset.x times 2.
            masterPos.x += master.rect.width * masterScale.x * (0.5f - master.pivot.x) + offset.x * masterScale.x;
            masterPos.y += master.rect.height * masterScale.y * (0.5f - master.pivot.y) + offset.y * masterScale.y;
            transform.position = masterPos;
        }
    }
}
