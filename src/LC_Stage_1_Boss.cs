/*
 * Runs the boss room's lockdown. At start the door Brizzels are harmless. When the boss spawner
 * starts spawning, they turn deadly and both doors close. A player death resets the room, and
 * winning the fight disarms the Brizzels and opens both doors. The handlers are subscribed only
 * while the component is enabled.
 */
using System.Collections.Generic;

public class LC_Stage_1_Boss : LevelController
{    
    public Door door_entrance;
    public Door door_exit;

    public EnemySpawner bossSpawnEvent;
    public List<Brizzel> doorBrizzel;

    /// <summary>
    /// Overrides the base awake step with nothing.
    /// </summary>
    public override void MyAwake()
    {
    }

    public override void MyStart()
    {
        foreach (Brizzel current in doorBrizzel)
        {
            current.ToggleDeadly(false);
        }
    }

    private void StartEvent()
    {
        foreach (Brizzel current in doorBrizzel)
        {
            current.ToggleDeadly(true);
        }
        door_entrance.CloseDoor();
        door_exit.CloseDoor();
    }

    private void ResetEvent()
    {
        foreach (Brizzel current in doorBrizzel)
        {
            current.ToggleDeadly(false);
        }
        door_entrance.OpenDoor();
        // After a death only the entrance reopens, so the player can come back in while the exit
        // stays shut until the boss is beaten.
        door_exit.CloseDoor();
    }

    public override void WinBossFight(EnemyCharacter bossChar)
    {
        foreach (Brizzel current in doorBrizzel)
        {
            current.ToggleDeadly(false);
        }
        door_entrance.OpenDoor();
        door_exit.OpenDoor();
    }

    private void OnEnable()
    {
        bossSpawnEvent.OnStartSpawn += StartEvent;
        // This is a static event, so the matching unsubscribe in OnDisable keeps a disabled
        // controller from still receiving deaths.
        PlayerCharacter.OnPlayerDeath += ResetEvent;
    }

    private void OnDisable()
    {
        bossSpawnEvent.OnStartSpawn -= StartEvent;
        PlayerCharacter.OnPlayerDeath -= ResetEvent;
    }
}
