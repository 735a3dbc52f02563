using UnityEngine;

/// <summary>
/// Draws attention to one of the last level tiles: every SPAWN_PERIOD seconds it puts a sparkle
/// effect on the tile, for as long as the tile object lives.
/// </summary>
public class LastLevelTilesParticleSpawner : MonoBehaviour
{
	public const float SPAWN_PERIOD = 1.5f;

	void Start()
	{
		InvokeRepeating("Spawn", 0f, SPAWN_PERIOD);
	}

	void Spawn()
	{
		Destroy(MatchAnimFabrik.InstantiateBoardEffect("LastLevelTileParticle", gameObject), SPAWN_PERIOD);
	}
}
