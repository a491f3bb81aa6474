/*
 * Plays a short cutscene when either switch activates. The player is frozen and made
 * indestructible, the camera flies to that door's viewpoint, the door opens, and the camera flies
 * back before control returns. Door 1 uses a 3 s flight and door 2 a 2 s flight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LC_Stage_2_4 : LevelController
{
    public Door door_1;
    public Switch switch_1;
    public GameObject cameraPos_1;

    public Door door_2;
    public Switch switch_2;
    public GameObject cameraPos_2;

    void OpenDoor_1()
    {
        StartCoroutine(RunOpenDoor(door_1, 3f, cameraPos_1));
    }
    void OpenDoor_2()
    {
        StartCoroutine(RunOpenDoor(door_2, 2f, cameraPos_2));
    }




    IEnumerator RunOpenDoor(Door door, float flyDuration, GameObject cameraPos)
    {
        PlayerCharacter.me.ToggleIndestructable(true);
        PlayerMovement.me.AddFreeze(MovementFreeze.Cutscene);
        yield return new WaitForSeconds(0.5f);
        CameraMover.me.MoveTo_Duration(cameraPos.transform.position, flyDuration);

        // Waits out the flight plus half a second. For door 1 the whole freeze lasts 0.5 + 3.5 + 1
        // + 3.5 = 8.5 s.
        yield return new WaitForSeconds(flyDuration + 0.5f);

        door.OpenDoor();

        yield return new WaitForSeconds(1f);

        // The return target is the player's position plus the camera offset, read when this line
        // runs.
        CameraMover.me.MoveTo_Duration(PlayerCharacter.me.transform.position + CameraMover.me.GetOffset(), flyDuration, false);

        yield return new WaitForSeconds(flyDuration + 0.5f);
        PlayerCharacter.me.ToggleIndestructable(false);

        PlayerMovement.me.RemoveFreeze(MovementFreeze.Cutscene);

    }

    void OnEnable()
    {

        switch_1.OnToggleActive += OpenDoor_1;
        switch_2.OnToggleActive += OpenDoor_2;

    }

    void OnDisable()
    {
        switch_1.OnToggleActive -= OpenDoor_1;
        switch_2.OnToggleActive -= OpenDoor_2;


    }




}
