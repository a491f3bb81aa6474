/*
 * Manages an electric barrier made of a lightning line and a kill object that switch on and off
 * together. With SV.potatoMode set and a potatoModel assigned, initialization replaces the
 * lightning with a plain model stretched between the bolt's end points.
 */
using UnityEngine;

public class Brizzel : MonoBehaviour {
    public GameObject instaDeath;
    public GameObject brizzelLine;
    public GameObject potatoModel;

    private bool initialized = false;

    /// <summary>
    /// If the level was initialized before this object woke, it sets itself up at once; otherwise
    /// it waits for the OnInitializeLevel event subscribed in OnEnable.
    /// </summary>
    void Awake () {
        if (LevelController.me != null && LevelController.me.levelIsInitialized)
        {
            Initialize();
        }
    }

    void Initialize () {
        // Both Awake and the event can call this, so the flag makes the setup run only once.
        if (initialized) return;
        initialized = true;
        if (!SV.potatoMode || potatoModel == null)
        {
            if (potatoModel != null)
            {
                potatoModel.SetActive(false);
            }
            return;
        }
        var ls = brizzelLine.GetComponent<DigitalRuby.LightningBolt.LightningBoltScript>();
        // The model sits at the bolt's midpoint, nudged 0.1 along z. Its y scale is set to the
        // bolt length plus 0.2 and its up axis is turned along the bolt.
        var newPos = (ls.StartObject.transform.position + ls.EndObject.transform.position)/2;
        newPos += Vector3.forward * .1f;
        var newScale = potatoModel.transform.localScale;

        Vector3 dir = (ls.EndObject.transform.position - ls.StartObject.transform.position);
        newScale.y = dir.magnitude + 0.2f;

        potatoModel.transform.position = newPos;
        potatoModel.transform.localScale = newScale;
        potatoModel.transform.rotation = Quaternion.LookRotation(Vector3.forward, dir.normalized);

        bool wasOn = brizzelLine.activeSelf;
        brizzelLine.SetActive(false);
        // After the swap, ToggleDeadly shows or hides the model in place of the lightning, which
        // keeps the on state it had.
        brizzelLine = potatoModel;
        brizzelLine.SetActive(wasOn);
    }

    public void ToggleDeadly (bool _deadly) {
        this.instaDeath.SetActive(_deadly);
        this.brizzelLine.SetActive(_deadly);
	}

    void OnEnable() {
        LevelController.OnInitializeLevel += Initialize;
    }

    void OnDisable() {
        LevelController.OnInitializeLevel -= Initialize;
    }

}
