using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Prefabs and effects the game scene shares, reached through GamePrefabs.Prefabs.
/// </summary>
[CreateAssetMenu(fileName = "GamePrefabs", menuName = "Game Prefabs")]
public class GamePrefabsSO : ScriptableObject
{
	[Header("Animals")]
	public List<Bot> allies;
	public Bot bossPrefab;
	public List<Age> playerAges;

	[Header("Effects")]
	public bool useBlood = true;
	public GameObject[] bloodParticles;
	public GameObject childGrowUpParticles;
	public GameObject makeChildParticles;
	public GameObject xpGainedParticles;
	public GameObject egg;

	[Header("Interface")]
	public Canvas canvasHealthBar;
	public Canvas canvasNickname;
	public GameObject mapMark;

	[Header("Cars")]
	public Transform carPointsContainer;
	// Filled from the container's children by GamePrefabs in the game scene.
	[System.NonSerialized]
	public Transform[] carPoints;
}
