/*
 * A singleton manager whose Start does nothing.
 */
using UnityEngine;

public class GameManager : Singleton<GameManager>
{
	private void Start()
	{
	}
}
