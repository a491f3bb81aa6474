/*
 * A door whose model slides between two marker transforms. Linked switches toggle it; enemy
 * spawners close it when spawning starts and open it once all enemies are defeated; level
 * initialization, and optionally player death, reset it. ToggleMovement blocks opening without
 * enough security cards, can lock after one change, and either snaps into place when forced or
 * starts a timed slide that Update advances.
 */
using System.Collections.Generic;
using UnityEngine;

public class Door : MonoBehaviour
{
    public bool isOpen { get; private set; }
    public bool startOpen;

    public GameObject model;

    public Transform openPos;
    public Transform closePos;

    public float moveDuration = 0.5f;
    /// <summary>
    /// Length of the current slide, shortened when a slide reverses partway.
    /// </summary>
    private float thisDuration = 1f;
    private bool isMoving;
    private float moveStartTime;
    private Vector3 moveStartPos;
    private Vector3 moveEndPos;

    public int securityLevel;

    public List<Switch> mySwitches;

    public bool resetOnPlayerDeath;

    public GameObject doorSound;

    public List<EnemySpawner> enemySpawners;

    public bool changeStateOnlyOnce;
    private bool changedStateBefore;

    private void Initialize()
    {
        Reset();
    }

    private void Reset()
    {
        changedStateBefore = false;
        ToggleMovement(startOpen, true);
    }

    private void Update()
    {
        if (isMoving)
        {
            // Lerp clamps past 1, so the last frame lands exactly on moveEndPos.
            float percentage = (Time.time - moveStartTime) / thisDuration;
            Vector3 newPos = Vector3.Lerp(moveStartPos, moveEndPos, percentage);
            model.transform.position = newPos;

            if (percentage >= 1f)
            {
                isMoving = false;
            }
        }
    }

    public void SwitchOpen()
    {
        ToggleMovement(!isOpen);
    }

    public void OpenDoor()
    {
        ToggleMovement(true);
    }

    public void CloseDoor()
    {
        ToggleMovement(false);
    }

    private void ToggleMovement(bool _open, bool force = false)
    {
        // An open request turns into a close when cards fall short, e.g. securityLevel 2 with one
        // card; level 0 needs none.
        _open = _open && (securityLevel == 0 || PlayerCollectables.me.GetNCollectables(CollectableType.SecurityCard) >= securityLevel);

        // With && binding tighter than ||, either no change or a used-up one-time door stops the
        // sound and returns.
        if (isOpen == _open && !force 
            || changedStateBefore && !force)
        {
            if (doorSound != null) doorSound.SetActive(false);
            return;
        }

        isOpen = _open;
        // Forced changes snap without sound, cancel any slide and leave changedStateBefore
        // untouched.
        if (force)
        {
            if (doorSound != null) doorSound.SetActive(false);
            model.transform.position = isOpen ? openPos.position : closePos.position;
            isMoving = false;
            return;
        }

        if (changeStateOnlyOnce) changedStateBefore = true;

        // Reversing mid-slide reuses the elapsed share: 0.2 s into a 0.5 s slide gives 0.4, so the
        // return takes 0.2 s for the distance covered.
        float percentage = isMoving ? ((Time.time - moveStartTime) / thisDuration) : 1f;
        isMoving = true;
        moveStartTime = Time.time;
        thisDuration = moveDuration * percentage;
        moveStartPos = model.transform.position;
        moveEndPos = isOpen ? openPos.position : closePos.position;

        // Turning the sound off first lets it restart; it stays silent during the level intro.
        if (doorSound != null) doorSound.SetActive(false);
        if (!LevelController.me.levelIntroIsRunning && doorSound != null) doorSound.SetActive(true);
    }

    public void RemoveSwitches()
    {
        foreach(Switch _switch in mySwitches)
        {
            _switch.OnToggleActive -= SwitchOpen;
            _switch.OnToggleInactive -= SwitchOpen;
        }
        // Clearing the list keeps later OnEnable calls from subscribing again.
        mySwitches.Clear();
    }

    private void OnEnable()
    {
        if (doorSound != null) doorSound.SetActive(false);
        foreach (Switch _switch in mySwitches)
        {
            _switch.OnToggleActive += SwitchOpen;
            _switch.OnToggleInactive += SwitchOpen;
        }
        LevelController.OnInitializeLevel += Initialize;

        if (resetOnPlayerDeath) PlayerCharacter.OnPlayerDeath += Reset;

        foreach(EnemySpawner mySpawner in enemySpawners)
        {
            mySpawner.OnStartSpawn += CloseDoor;
            mySpawner.OnAllEnemiesDefeated += OpenDoor;
        }
    }
    private void OnDisable()
    {
        foreach (Switch _switch in mySwitches)
        {
            _switch.OnToggleActive -= SwitchOpen;
            _switch.OnToggleInactive -= SwitchOpen;
        }
        LevelController.OnInitializeLevel -= Initialize;

        if (resetOnPlayerDeath) PlayerCharacter.OnPlayerDeath -= Reset;

        foreach (EnemySpawner mySpawner in enemySpawners)
        {
            mySpawner.OnStartSpawn -= CloseDoor;
            mySpawner.OnAllEnemiesDefeated -= OpenDoor;
        }
    }
}
