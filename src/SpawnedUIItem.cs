using UnityEngine;
using UnityEngine.UI;

public class SpawnedUIItem : MonoBehaviour
{
    public Text myText = null;


    public RectTransform myRectTransform = null;
    void Awake()
    {
        myRectTransform = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
