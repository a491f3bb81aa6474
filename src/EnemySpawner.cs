/*
 * Spawns the enemies of one encounter and tracks which are alive. Initialize runs on level setup:
 * it expands waypoints, preloads projectile pools and may call Spawn. Spawn walks infos from
 * nextSpawnIndex and hands each entry to ActualSpawn, at once or after its delay; in AllAtOnce and
 * Formation it recurses until the list wraps. Enemies report back through RegisterEnemyDeath,
 * which raises OnAllEnemiesDefeated when none remain. In Formation, dead enemies respawn after
 * respawnCD, and lines join each living enemy to the next living one in list order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{

	public delegate void StartSpawnEventAction();
	public delegate void AllDefeatedAction();

	public event StartSpawnEventAction OnStartSpawn;
	public event AllDefeatedAction OnAllEnemiesDefeated;

	public List<EnemySpawnInfo> infos;
	public SpawnCycle spawnCycle;
	private List<Enemy_Base> allEnemies;
	/// <summary>
	/// Parallel to allEnemies: entry n is the info index of allEnemies[n], because ActualSpawn
	/// appends to both together.
	/// </summary>
	private List<int> livingEnemyIndizes;
	private int nextSpawnIndex;

	public bool spawnAutomatically = true;
	public bool resetOnPlayerDeath = true;

	private bool isFirstSpawn = true;

	public float hpFac = 1;

	private float firstSpawnTime;

	private bool isMissingEnemies = false;
	private float nextRespawnTime = -1;
	public float respawnCD = 0.5f;

	private bool waitForUnfreeze;

	//Connection Lines
	private List<Connection> connections;
	/// <summary>
	/// Symmetric adjacency of info indices already joined by a line, so each pair gets one line.
	/// </summary>
	private Dictionary<int, List<int>> existingConnections;

	public bool hasSpawned
	{
		get;
		private set;
	}
	public bool hasAllEnemiesDefeated
	{
		get;
		private set;
	}

	//Setter
	private void Awake()
	{
		allEnemies = new List<Enemy_Base>();
		livingEnemyIndizes = new List<int>();
		connections = new List<Connection>();
		existingConnections = new Dictionary<int, List<int>>();
	}

	//Events
	private void OnEnable()
	{
		//init
		if (LevelController.me == null || !LevelController.me.levelIsStarted)
		{ LevelController.OnInitializeLevel += Initialize; }

		//reset on player death
		if (resetOnPlayerDeath)
		{
			PlayerCharacter.OnPlayerDeath += ResetSpawnEvent;
		}

		//connections waiting for the unfreeze
		if (waitForUnfreeze)
		{
			// A line update deferred by RegisterEnemyDeath is resubscribed if the spawner was
			// disabled and re-enabled meanwhile.
			TimeFreezer.OnUnFreezeTime += UpdateConnections;
		}
	}

	private void OnDisable()
	{
		LevelController.OnInitializeLevel -= Initialize;

		if (resetOnPlayerDeath)
		{
			PlayerCharacter.OnPlayerDeath -= ResetSpawnEvent;
		}

		TimeFreezer.OnUnFreezeTime -= UpdateConnections;
	}

	private void Initialize()
	{
		hasSpawned = false;
		hasAllEnemiesDefeated = false;

		foreach (EnemySpawnInfo esi in infos)
		{
			esi.SetWaypoints();

			//Preload projectiles
			Enemy_Shooter es = esi.prefab.GetComponent<Enemy_Shooter>();
			if (es != null)
			{
				ObjectPooler.globalPooler.AddPooledObjects(es.attacks);
			}

			Enemy_Caster ec = esi.prefab.GetComponent<Enemy_Caster>();
			if (ec != null)
			{
				ObjectPooler.globalPooler.AddPooledObjects(ec.allPatterns);
			}
		}

		if (spawnAutomatically)
		{
			Spawn();
		}
	}

	//Spawning
	public void Spawn(bool isRespawn = false)
	{
		if (LevelController.me == null || nextSpawnIndex >= infos.Count)
		{
			return;
		}

		EnemySpawnInfo spawnInfo = infos[nextSpawnIndex];

		if (isFirstSpawn)
		{
			firstSpawnTime = Time.time;

			if (OnStartSpawn != null)
			{
				OnStartSpawn();
			}
		}

		//Spawn Enemy
		if (!livingEnemyIndizes.Contains(nextSpawnIndex))
		{
			// An index whose enemy is still alive is skipped, so a respawn only refills the gaps.
			isFirstSpawn = false;

			float delay = spawnInfo.delay;
			if (delay == 0)
			{
				ActualSpawn(nextSpawnIndex, isRespawn);
			}
			else
			{
				StartCoroutine(DelayedSpawn(nextSpawnIndex, isRespawn, delay));
			}
		}

		//Update next spawn index
		nextSpawnIndex++;
		if (nextSpawnIndex >= infos.Count)
		{
			nextSpawnIndex = 0;

			// After the last entry, a Formation whose final delay is zero draws its lines now;
			// delayed spawns draw them in ActualSpawn instead.
			float lastDelay = infos[infos.Count - 1].delay;
			if (spawnCycle == SpawnCycle.Formation && lastDelay == 0 && !isRespawn)
			{
				UpdateConnections();
			}
		}
		else
		{
			// AllAtOnce and Formation recurse into the next entry at once; any other cycle spawns
			// one entry per call.
			if (spawnCycle == SpawnCycle.AllAtOnce || spawnCycle == SpawnCycle.Formation)
			{
				Spawn();
			}
		}
	}

	//Trigger
	public void OnTriggerEnter2D(Collider2D c)
	{
		if (!hasSpawned && c.gameObject == PlayerCharacter.me.gameObject && !PlayerCharacter.me.isDead)
		{
			Spawn();
		}
	}

	public void ResetSpawnEvent()
	{
		hasSpawned = false;
		isFirstSpawn = true;
		hasAllEnemiesDefeated = false;
		isMissingEnemies = false;

		// Stopping coroutines cancels pending delayed spawns before the enemies are cleared.
		StopAllCoroutines();

		foreach (Enemy_Base eb in allEnemies)
		{
			if (eb != null)
			{
				if (eb.myChar != null)
				{
					// Kill(true) flags the death as a reset.
					eb.myChar.Kill(true);
				}
				else
				{
					Destroy(eb.gameObject);
				}
			}
		}

		allEnemies.Clear();
		livingEnemyIndizes.Clear();
	}

	private void ActualSpawn(int index, bool isRespawn, float delay = 0f)
	{
		if (hasAllEnemiesDefeated || index >= infos.Count)
		{
			return;
		}

		EnemySpawnInfo spawnInfo = infos[index];

		hasSpawned = true;
		
		GameObject newEnemy;
		if (spawnInfo.spawnPosition != null)
		{
			newEnemy = Instantiate(spawnInfo.prefab, spawnInfo.spawnPosition.transform.position, spawnInfo.spawnPosition.transform.rotation);
		}
		else
		{
			// Without a spawn position the enemy appears at its first waypoint, so wayPoints must
			// then hold at least one entry.
			newEnemy = Instantiate(spawnInfo.prefab, spawnInfo.wayPoints[0].transform.position, spawnInfo.wayPoints[0].transform.rotation);
		}

		//Setup
		if (LevelController.me.levelIsInitialized)
		{
			Enemy_Base eb = newEnemy.GetComponent<Enemy_Base>();
			if (eb == null)
			{
				eb = newEnemy.transform.GetComponentInChildren<Enemy_Base>();
			}

			if (eb != null)
			{
				eb.wayPoints = spawnInfo.wayPoints;
				eb.DontTeleportToFirstWP();

				// In Formation the offset is how late this enemy started against its scheduled
				// delay: a first spawn at t = 10 and a delay of 2, spawned at t = 12.1, gives 0.1.
				// A respawn passes no delay, so its offset is the full time since the first spawn.
				// The offset is never negative.
				float spawnOffset = spawnCycle == SpawnCycle.Formation ? Mathf.Max(0, Time.time - firstSpawnTime - delay) : 0f;
				eb.Initialize(this, spawnOffset);

				allEnemies.Add(eb);
				livingEnemyIndizes.Add(index);

				spawnInfo.myEnemy = eb;
			}
		}

		//Formation Spawning
		if (spawnCycle == SpawnCycle.Formation)
		{
			Enemy_Sleeper es = newEnemy.GetComponent<Enemy_Sleeper>();
			if (es != null)
			{
				es.Deactivate();
				es.enabled = false;
			}
		
			//Update Lines
			if (delay > 0 && !isRespawn)
			{
				UpdateConnections();
			}
		}

		//HP Adjust
		if (hpFac != 1f)
		{
			EnemyCharacter ec = newEnemy.GetComponent<EnemyCharacter>();
			if (ec != null)
			{
				// Scaling hp here, before the character's Start copies hp into maxHP, scales the
				// maximum too: 5 HP at hpFac 1.5 gives 7.5.
				ec.hp *= hpFac;
			}
		}

		//Activate Shooter
		if (LevelController.me.levelIsStarted)
		{
			Enemy_Shooter es = newEnemy.GetComponent<Enemy_Shooter>();
			if (es != null)
			{
				es.ActivateShooting();
			}
		}
	}

	private IEnumerator DelayedSpawn(int index, bool isRespawn, float delay)
	{
		yield return new WaitForSeconds(delay);

		ActualSpawn(index, isRespawn, delay);
	}

	//Events
	//Enemy Death
	public void RegisterEnemyDeath(Enemy_Base eb)
	{
		if (!allEnemies.Contains(eb))
		{
			return;
		}

		int i = allEnemies.IndexOf(eb);
		// Removing the same position from both lists keeps them parallel.
		livingEnemyIndizes.RemoveAt(i);
		allEnemies.RemoveAt(i);

		isMissingEnemies = spawnCycle == SpawnCycle.Formation && allEnemies.Count > 0;
		
		float respawnTime = Time.time + respawnCD;
		// nextRespawnTime keeps the earliest pending time, with -1 meaning none: at respawnCD 0.5,
		// deaths at t = 3 and t = 3.2 give 3.5.
		nextRespawnTime = (nextRespawnTime < 0) ? respawnTime : Mathf.Min(nextRespawnTime, respawnTime);

		hasAllEnemiesDefeated = allEnemies.Count == 0;

		if (hasAllEnemiesDefeated && OnAllEnemiesDefeated != null)
		{
			OnAllEnemiesDefeated();
		}

		if (hasAllEnemiesDefeated)
		{
			RemoveConnections();
		}
		else if (!TimeFreezer.me.IsAnyFrozen())
		{
			UpdateConnections();
		}
		else
		{
			// Unsubscribing first turns several deaths during one freeze into a single pending
			// update.
			TimeFreezer.OnUnFreezeTime -= UpdateConnections;
			waitForUnfreeze = true;
			TimeFreezer.OnUnFreezeTime += UpdateConnections;
		}
	}

	private void FixedUpdate()
	{
		if (!hasAllEnemiesDefeated && isMissingEnemies && Time.time >= nextRespawnTime)
		{
			// Spawn(true) starts at nextSpawnIndex, which is 0 after a completed pass, and the
			// living-index check fills only the missing places.
			Spawn(true);

			isMissingEnemies = false;
			nextRespawnTime = -1;

			UpdateConnections();
		}
	}

	//Connection Lines
	private void UpdateConnections()
	{
		// Clears a deferred subscription when the update happens by another route first.
		if (waitForUnfreeze)
		{
			TimeFreezer.OnUnFreezeTime -= UpdateConnections;
		}
		waitForUnfreeze = false;

		RemoveConnections();
		SpawnConnections();
	}

	private void SpawnConnections()
	{
		if (allEnemies.Count < 2 || spawnCycle != SpawnCycle.Formation)
		{
			return;
		}

		//Connect living enemies
		//i = potential first enemy index
		//j = potential second enemy index
		for (int i = 0; i < infos.Count - 1; i++)
		{
			//checking if i is existing
			if (infos[i].myEnemy == null || infos[i].myEnemy.myChar == null ||  infos[i].myEnemy.myChar.isDead)
			{
				continue;
			}

			//find next enemy
			int j = -1;
			// Each living entry links to the next living one and skips dead places: with entry 1
			// dead, entry 0 joins entry 2.
			for (int k = i + 1; k < infos.Count; k++)
			{
				if (infos[k].myEnemy != null && infos[k].myEnemy.myChar != null &&  !infos[k].myEnemy.myChar.isDead)
				{
					j = k;
					break;
				}
			}

			//second index must be positive, and must not already exist
			if (j > 0 && !HasConnection(i, j))
			{
				// j is always above i when found, so j > 0 only rules out the -1 of no match.
				SpawnConnection(i, j);

			}
		}
	}

	private void SpawnConnection(int i, int j)
	{
		GameObject firstEnemy = infos[i].myEnemy.gameObject;
		GameObject secondEnemy = infos[j].myEnemy.gameObject;

		//Setup
		GameObject connectionObject = Instantiate(SV.enemyFormationConnection, Vector3.zero, Quaternion.identity);
		if (LevelController.me != null)
		{
			connectionObject.transform.SetParent(LevelController.me.transform);
		}

		Connection connection = connectionObject.GetComponent<Connection>();
		connection.Initialize(firstEnemy, secondEnemy);

		//Listing
		connections.Add(connection);

		//Existing Connections
		if (!existingConnections.ContainsKey(i))
		{
			existingConnections.Add(i, new List<int>());
		}
		if (!existingConnections.ContainsKey(j))
		{
			existingConnections.Add(j, new List<int>());
		}

		// Both directions are stored so HasConnection can check either order.
		existingConnections[i].Add(j);
		existingConnections[j].Add(i);

	}

	private bool HasConnection(int i, int j)
	{
		return existingConnections.ContainsKey(i) && existingConnections[i].Contains(j);
	}

	private void RemoveConnections()
	{
		//Remove List
		for (int i = 0; i < connections.Count; i++)
		{
			Destroy(connections[i].gameObject);
		}
		connections.Clear();

		//Clear existing connections
		existingConnections.Clear();
	}
}

/// <summary>
/// Each entry is edited in the inspector; myEnemy links the entry to its last spawned enemy, which
/// SpawnConnections reads.
/// </summary>
[Serializable]
public class EnemySpawnInfo
{
	public GameObject prefab;
	public GameObject spawnPosition;
	public float delay;
	public List<GameObject> wayPoints;

	public Enemy_Base myEnemy;

	//Constructor
	public EnemySpawnInfo(GameObject _prefab, GameObject _spawnPosition, float _delay, List<GameObject> _wayPoints )
	{
		prefab = _prefab;
		spawnPosition = _spawnPosition;
		delay = _delay;
		// Both constructors build a new waypoint list, so later changes to one info's list leave
		// the source list alone.
		wayPoints = new List<GameObject>();
		foreach (GameObject wp in _wayPoints)
		{
			wayPoints.Add(wp);
		}
	}

	//Copy Constructor
	public EnemySpawnInfo(EnemySpawnInfo esi)
	{
		prefab = esi.prefab;
		spawnPosition = esi.spawnPosition;
		delay = esi.delay;
		wayPoints = new List<GameObject>();
		foreach (GameObject wp in esi.wayPoints)
		{
			wayPoints.Add(wp);
		}
	}

	//misc
	public void SetWaypoints()
	{
		//in editor, you can select the parent object of the waypoints to select all children
		if (wayPoints.Count == 1 && wayPoints[0].transform.childCount > 0)
		{
			// A single waypoint that has children is replaced by those children, in order.
			GameObject wpParent = wayPoints[0];
			wayPoints.Clear();

			for (int i = 0; i < wpParent.transform.childCount; i++)
			{
				wayPoints.Add(wpParent.transform.GetChild(i).gameObject);
			}
		}
	}
}
