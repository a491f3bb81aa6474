/*
 * A switch flipped by a Shot hitting it, with a one-second cooldown; the shot explodes and the
 * inherited ToggleActive flips isActive. MyToggleActive then shows the matching state object,
 * plays the matching sound unless initializing, and restarts the potato model in potato mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class Box_Switcher : Switch
{
    public GameObject activeGO;
    public GameObject deactiveGO;

    public GameObject activeSound;
    public GameObject deActiveSound;

    public List<GameObject> models;
    private bool usePotato;

    public override void MyAwake()
    {
    }

    private void Start()
    {
        TogglePotato(SV.potatoMode, true);
    }

    public override void MyToggleActive(bool _on, bool initialize = false)
    {
        // Disabling both first turns objects that stay visible off and on again, restarting their
        // enable-time behaviour.
        activeGO.SetActive(false);
        deactiveGO.SetActive(false);

        activeGO.SetActive(_on);
        deactiveGO.SetActive(!_on);

        activeSound.SetActive(false);
        deActiveSound.SetActive(false);

        // Turning the potato model off and on restarts it at every toggle.
        if(SV.potatoMode && models.Count == 2)
        {
            models[1].SetActive(false);
            models[1].SetActive(true);
        }

        if (!initialize && _on) activeSound.SetActive(true);
        if (!initialize && !_on) deActiveSound.SetActive(true);
    }

    /// <summary>
    /// Starts at -10 so the first hit is never held back by the cooldown.
    /// </summary>
    private float nextSwitchTime = -10f;

    void OnCollisionEnter2D(Collision2D collision)
    {
        Shot incShot = collision.collider.gameObject.GetComponent<Shot>();
        if(incShot == null || Time.time < nextSwitchTime) return;

        // Example: a hit at t=5 blocks further toggles until t=6.
        nextSwitchTime = Time.time + 1f;
        incShot.Explode();

        ToggleActive(!isActive);
    }

    private void TogglePotato(bool _on, bool init = false)
    {
        if (_on == usePotato && !init) return;
        if (models.Count != 2) return;

        usePotato = _on;
        models[0].SetActive(!usePotato);
        models[1].SetActive(usePotato);
    }

    private void OnEnable()
    {
    }
}
