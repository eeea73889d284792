/*
 * Holds GameBehaviors in insertion order and forwards GameUpdate and GameTick to each one.
 * Duplicates are allowed and are called once per entry. Count is read again at each loop step, so
 * items added during a pass are also visited.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameBehaviorCollection
{
    List<GameBehavior> behaviors = new List<GameBehavior>();

    public bool IsEmpty => behaviors.Count == 0;

    public void Add(GameBehavior behavior)
    {
        behaviors.Add(behavior);
    }

    public void GameUpdate()
    {
        for (int i = 0; i < behaviors.Count; i++)
        {
            behaviors[i].GameUpdate();
        }
    }
    public void GameTick()
    {
        for (int i = 0; i < behaviors.Count; i++)
        {
            behaviors[i].GameTick();
        }
    }

    public void Clear()
    {
        behaviors.Clear();
    }

    public int Count()
    {
        return behaviors.Count;
    }
}
