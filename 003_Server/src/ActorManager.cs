/*
 * A static table of the four battle actors by slot, shared by every caller. Regist writes an actor
 * into a slot and stamps its uid. Destroy removes the actor's GameObject and empties its slot.
 * Clear drops every reference without destroying any object.
 */
using System.Collections.Generic;
using UnityEngine;

// Battle slots: 0-2 the player's pets, 3 the prey.
public class ActorManager
{
    static Actor[] actors = new Actor[4];

    public static int Count
    {
        get { return CountOf(4); }
    }

    public static int PetsCount
    {
        get { return CountOf(3); }
    }

    static int CountOf(int slots)
    {
        int count = 0;
        for (int i = 0; i < slots; i++)
        {
            if (actors[i] != null)
            {
                count++;
            }
        }
        return count;
    }

    public static void Regist(Actor actor, int index)
    {
        actor.uid = index;
        actors[index] = actor;
    }

    public static Actor Get(int index)
    {
        return actors[index];
    }

    public static Actor GetPrey()
    {
        return actors[3];
    }

    public static void Destroy(int index)
    {
        Object.Destroy(actors[index].gameObject);
        actors[index] = null;
    }

    public static void Clear()
    {
        actors = new Actor[4];
    }

    /// <summary>
    /// Yields the filled slots in slot order and skips the empty ones.
    /// </summary>
    public static IEnumerator<Actor> ToList()
    {
        foreach (Actor actor in actors)
        {
            if (actor != null)
            {
                yield return actor;
            }
        }
    }
}
