/*
 * Spawns random animals during a level. Start places the level's landscape and parses its animal
 * record into cumulative-rate tables, and Update counts down a start delay and then a spawn timer.
 * SpawnAnimal rolls against those tables to create a Bird with a carried item id and a short chat
 * bubble. The tables, the timer and the catch count are static, so other code can call SpawnAnimal
 * and Fire. After a spawn the timer is parked at -1 until OnDestroyAnimal restarts it.
 */
using UnityEngine;
using System.Collections.Generic;
using Common;

public class NaturalGenerator : MonoBehaviour
{
    public class CarryItem
    {
        public int id;
        public int rate;
    }
    public class SingleAnimal
    {
        public int rate;
        public string prefab = string.Empty;
    }
    public class AnimalSet
    {
        public float repeatRate;
        public float beginTime;
        public float catchTimes;
        public List<SingleAnimal> animals = new List<SingleAnimal>();
        public List<CarryItem> items = new List<CarryItem>();
    }

    public static int catchTimes;
    /// <summary>
    /// Static, so SpawnAnimal can read it; Start builds it again from the entered level's table.
    /// </summary>
    private static AnimalSet animalSet;
    /// <summary>
    /// A value of -1 means stopped, because Update only advances the timer while it is 0 or more.
    /// </summary>
    private static float interval = -1.0f;
    private float beginTime;

    void Start()
    {
        // Reset per level, so the catch limit starts over.
        catchTimes = 0;
        Level level = Common.AssetLoader.Instance.levels.Find(l => { return l.ID == Global.WillEnter; });
        GameObject landscapeObj = Instantiate(Resources.Load(level.landscapes)) as GameObject;
        landscapeObj.transform.position = Vector3.zero;
        landscapeObj.transform.rotation = Quaternion.identity;

        animalSet = null;
        if(Common.AssetLoader.Instance.animals.ContainsKey(Global.WillEnter))
        {
            animalSet = new AnimalSet();
            Animal animal = Common.AssetLoader.Instance.animals[Global.WillEnter];
            if (animal != null && !string.IsNullOrEmpty(animal.prefab))
            {
                // Entries are "prefab;rate" separated by '|', and the rates are summed as they are
                // read: "a;30|b;70" gives a rate 30 and b rate 100, the running totals that
                // SpawnAnimal compares its roll against.
                string[] datas = animal.prefab.Split('|');
                for (int i = 0; i < datas.Length; i++)
                {
                    if (string.IsNullOrEmpty(datas[i])) continue;

                    string[] parts = datas[i].Split(';');
                    SingleAnimal sa = new SingleAnimal();
                    sa.prefab = parts[0];
                    sa.rate = int.Parse(parts[1]);
                    if (animalSet.animals.Count > 0)
                        sa.rate += animalSet.animals[animalSet.animals.Count - 1].rate;
                    animalSet.animals.Add(sa);
                }

                // Carried items use the same format as "id;rate", also summed into running totals.
                datas = animal.carryItems.Split('|');
                for(int i = 0; i < datas.Length; i++)
                {
                    if (string.IsNullOrEmpty(datas[i])) continue;

                    string[] parts = datas[i].Split(';');
                    CarryItem item = new CarryItem();
                    item.id = int.Parse(parts[0]);
                    item.rate = int.Parse(parts[1]);
                    if (animalSet.items.Count > 0)
                        item.rate += animalSet.items[animalSet.items.Count - 1].rate;
                    animalSet.items.Add(item);
                }

                animalSet.repeatRate = animal.minInterval;
                animalSet.beginTime = animal.beginTime;
                animalSet.catchTimes = animal.catchTimes;
            }

            // The timer is armed even when the record has no usable prefab; the tables then stay
            // empty, beginTime is 0, and every roll spawns nothing.
            interval = 0.0f;
            beginTime = animalSet.beginTime;
        }
    }

    void Update()
    {
        // beginTime counts down first, and timed spawning starts only once it drops below 0 and
        // stops once catchTimes reaches the level's limit.
        if (beginTime < 0.0f)
        {
            if (animalSet != null && interval >= 0.0f && catchTimes < animalSet.catchTimes)
            {
                interval += Time.deltaTime;
                if (interval > animalSet.repeatRate)
                {
                    SpawnAnimal();
                    interval = -1.0f;
                }
            }
        }
        else
        {
            beginTime -= Time.deltaTime;
        }
    }

    public static Bird SpawnAnimal()
    {
        if (animalSet != null)
        {
            // Integer Random.Range excludes 100, so rolls run from 0 to 99 and the first entry
            // whose running total exceeds the roll wins. With totals 30 and 100, a roll of 45
            // picks the second entry. If the totals stay below 100, high rolls match nothing: no
            // prefab means no spawn and a null result, and no item leaves the item id at 0.
            int animalRoll = Random.Range(0, 100);
            int itemRoll = Random.Range(0, 100);
            string prefab = string.Empty;
            int item = 0;
            for (int j = 0; j < animalSet.animals.Count; j++)
            {
                if (animalRoll < animalSet.animals[j].rate)
                {
                    prefab = animalSet.animals[j].prefab;
                    break;
                }
            }

            for (int j = 0; j < animalSet.items.Count; j++)
            {
                if (itemRoll < animalSet.items[j].rate)
                {
                    item = animalSet.items[j].id;
                    break;
                }
            }

            if (!string.IsNullOrEmpty(prefab))
            {
                GameObject obj = Instantiate(Resources.Load(prefab)) as GameObject;
                Bird bird = obj.transform.GetComponent<Bird>();
                bird.carryItem = item;

                GameObject go = Instantiate(Resources.Load("BirdChat")) as GameObject;
                go.name = "BirdChat";
                Helper.AddChild(obj, go);
                // Only the chat bubble is destroyed after 8 seconds; the bird itself stays.
                Destroy(go, 8);
                TextMesh mesh = go.transform.GetComponentInChildren<TextMesh>();
                if (Global.Language == GCore.Language.English)
                {
                    mesh.text = "Quickly";
                }
                else
                {
                    mesh.text = "速度";
                }

                return bird;
            }
        }

        return null;
    }

    public static void Fire(int itemSkill)
    {
        // Unknown skill ids do nothing.
        if(Common.AssetLoader.Instance.skills.ContainsKey(itemSkill))
        {
            Skill skill = null;
            Lever l = Common.AssetLoader.Instance.skills[itemSkill];
            GameObject root = GameObject.Find("ITEM_SK_ROOT");
            if (root == null)
            {
                root = new GameObject();
                root.name = "ITEM_SK_ROOT";
            }
            // One component per skill type lives on the shared root object, which is found by name
            // or created. That component is reused on later fires, each time with a fresh clone of
            // the skill data.
            skill = root.GetComponent(l.type) as Skill;
            if (skill == null)
            {
                skill = root.AddComponent(l.type) as Skill;
            }
            skill.property = l.Clone();
            skill.Fire();
        }
    }

    private void OnDestroyAnimal()
    {
        // Restarts the spawn timer that Update parked at -1 after the last spawn.
        interval = 0.0f;
    }

    private void CalculateSpawners()
    {
    }

    private void SpawnLandscapes()
    {
    }
}
