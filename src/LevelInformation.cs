/*
 * Builds a static table keyed by level number, 2 through 22, once on first use of the class. Each
 * entry holds a description, a par time and a prize prefab loaded by name from Resources.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LevelInformation {
	/// <summary>
	/// Plain value type, so reading an entry from the dictionary yields a copy; editing that copy
	/// does not change the table.
	/// </summary>
	public struct LevelData
	{
		public string description;
		public float parTime;
		public GameObject prize;

		public LevelData(string description, float parTime, GameObject prize)
		{
			this.description = description;
			this.parTime = parTime;
			this.prize = prize;
		}
	}

	/// <summary>
	/// Public and writable. Indexing with a number outside 2 to 22 throws KeyNotFoundException, so
	/// lookups of uncertain levels should use TryGetValue.
	/// </summary>
	public static Dictionary<int, LevelData> data;

	/// <summary>
	/// The static constructor runs once, before the first access to data, so every prize prefab is
	/// loaded at that moment. Resources.Load returns null for a missing asset, so a prize may be
	/// null.
	/// </summary>
	static LevelInformation () {
		Dictionary<int, LevelData> t = new Dictionary<int, LevelData> ();

		// Add throws on a duplicate key, which would fail the type's initialisation and make every
		// later use of LevelInformation throw.
		t.Add(2, new LevelData("Tutorial",150f, Resources.Load<GameObject>("Cats Eye 1")));
		t.Add(3, new LevelData("Leaving Town",140f, Resources.Load<GameObject>("Cats Eye 3")));
		t.Add(4, new LevelData("Rolling Start",130f, Resources.Load<GameObject>("Soccer Ball")));
		t.Add(5, new LevelData("Down The Well",120f, Resources.Load<GameObject>("Blue Speckles")));
		t.Add(6, new LevelData("The Tree",70f, Resources.Load<GameObject>("Spiral")));
		t.Add(7, new LevelData("No Bridge For You",180f, Resources.Load<GameObject>("Adventurer Blue Speckles")));
		t.Add(8, new LevelData("Graveyard Depths",130f, Resources.Load<GameObject>("Skull")));
		t.Add(9, new LevelData("Getting Difficult",300f, Resources.Load<GameObject>("Helix 1")));
		t.Add(10, new LevelData("Blown Away",180f, Resources.Load<GameObject>("Ribbon 1")));
		t.Add(11, new LevelData("Shiny Red Buttons",275f, Resources.Load<GameObject>("Radioactive 1")));
		t.Add(12, new LevelData("Tame Tame East",120f, Resources.Load<GameObject>("Red speckles")));
		t.Add(13, new LevelData("Hands In The Vehicle",180f, Resources.Load<GameObject>("Smilie")));
		t.Add(14, new LevelData("It's Hot In Here",150f, Resources.Load<GameObject>("Bubbles")));
		t.Add(15, new LevelData("It Burns",200f, Resources.Load<GameObject>("Water Ball")));
		t.Add(16, new LevelData("Castle Marble",300f, Resources.Load<GameObject>("Lightning")));
		t.Add(17, new LevelData("Avalanche!!!!!!!",190f, Resources.Load<GameObject>("Adventurer Cats Eye")));
		t.Add(18, new LevelData("Tricksy",180f, Resources.Load<GameObject>("Burnt Sun")));
		t.Add(19, new LevelData("We All Fall Down",180f, Resources.Load<GameObject>("Skull n Bones")));
		t.Add(20, new LevelData("You're In The Way...",300f, Resources.Load<GameObject>("Adventurer Skull")));
		t.Add(21, new LevelData("Into The Ziggurat",300f, Resources.Load<GameObject>("Hamster Ball")));
		t.Add(22, new LevelData("Loot The Temple",360f, Resources.Load<GameObject>("Adventurer Smilie")));

		// Assigned only after the whole table is built, so data is never seen half filled.
		data = t;
	}
}
