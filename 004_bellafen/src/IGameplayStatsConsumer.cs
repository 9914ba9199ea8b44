/*
 * Callbacks for gameplay statistics: level start and end with time, trigger and death count, and
 * hurt or death events with sender, type, delta and position.
 */
using UnityEngine;

public interface IGameplayStatsConsumer {
	void OnLevelStart(int index, string levelName);
	void OnLevelEnd(int index, string levelName, float levelTime, LoadLevelTrigger trigger, int deathCount);
	void OnHurt(WightCore receiver, MonoBehaviour sender, HurtType type, int delta, Vector3 position);
	void OnDeath(WightCore receiver, MonoBehaviour sender, HurtType type, int delta, Vector3 position);
}
