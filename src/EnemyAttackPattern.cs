/*
 * Bundles one enemy attack's animation, projectile, waypoint, timing and targeting settings into a
 * serializable struct, so Unity shows and saves them as inspector fields.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public struct EnemyAttackPattern {
    public string animationName;
    public Animator animator;
    public List<string> animationNames;
    public List<Animator> animators;

    public GameObject shotPrefab;
    public List<GameObject> shotSpawnPos;

    public List<int> forbiddenWPs;

    public float attackInitialDelay;
    public int nAttacks;
    public float shotSpeed;
    public float shotIntervalDuration;
    public float attackIntervalDuration;
    public int idx;
    public bool targetPlayer;

    /// <summary>
    /// Hidden from the inspector, but still public and serialized with the rest.
    /// </summary>
    [HideInInspector]
    public int prefabIndex;
}
