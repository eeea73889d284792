/*
 * Base for objects driven by GameBehaviorCollection; both hooks do nothing unless a subclass
 * overrides them.
 */
using UnityEngine;

public class GameBehavior : MonoBehaviour
{
    public virtual void GameUpdate() {}
    public virtual void GameTick() {}
}
