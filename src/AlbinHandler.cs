/*
 * Handles the player's death and respawn: ResetAlbin starts a coroutine that detaches the camera,
 * waits for Albin.Die, resets enemies and the environment when present, then respawns the player
 * at this object's position and reattaches the camera. Charging stations found in Awake, inactive
 * ones included, are also reset.
 */
using System.Collections;
using Cinemachine;
using Enemies;
using Environment;
using UnityEngine;
using Quaternion = UnityEngine.Quaternion;

public class AlbinHandler : MonoBehaviour
{
	public Transform mSpawnPoint;
	public int mTries;
	public Albin mAlbin;
	public CinemachineVirtualCamera cm;
	public ChargingStation[] cs;
	public EnemyController ec;
	public EnvironmentController envc;

	private void Awake()
	{
		ec = FindFirstObjectByType<EnemyController>();
		envc = FindFirstObjectByType<EnvironmentController>();
		cs = FindObjectsByType<ChargingStation>(FindObjectsInactive.Include, FindObjectsSortMode.None);
		mTries = 3;
	}

	public void ResetAlbin()
	{
		StartCoroutine(TragicDeath());
		// The death coroutine has only started and is paused inside Die here, so the stations
		// reset before the player respawns.
		if (cs == null)
		{
			return;
		}
		foreach (var station in cs)
		{
			station.Reset();
		}
	}

	private IEnumerator TragicDeath()
	{
		cm.Follow = null;
		yield return mAlbin.Die();
		if (ec != null)
		{
			ec.ResetEnemyHealth();	
		}
		if (envc != null)
		{
			envc.ResetLevelEnvironment();
		}
		mAlbin.Respawn();
		mAlbin.transform.position = transform.position;
		cm.Follow = mAlbin.transform;
	}

	public void PickUpKossu(DateVatten vatten)
	{
		StartCoroutine(mAlbin.AddKossuToAlbin(vatten));
	}
}
