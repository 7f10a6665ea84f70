using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK.Road
{
	/// <summary>
	/// The city's footpaths: points by key, those of the city shown (each loaded city keeps its own), saved with the
	/// city under the class name. A city without saved points starts with the ones of the data key "roads" under that
	/// name (a flat list x, y, x, y ...).
	/// </summary>
	public class Path : MonoBehaviour
	{
		public static Path Instance;

		readonly Dictionary<object, Dictionary<int, RoadPoint>> cities = new Dictionary<object, Dictionary<int, RoadPoint>>(ReferenceEqualityComparer.Instance);

		public Dictionary<int, RoadPoint> Points
		{
			get { return Of(Player.Active); }
		}

		string Key { get { return GetType().Name; } }

		protected virtual void Awake()
		{
			Instance = this;
			Subscribe();
		}

		protected void Subscribe()
		{
			PlayerData.SerializationSubscribe(Key, Save, Load);
		}

		public void Delete(List<RoadPoint> _points)
		{
			foreach (RoadPoint p in _points)
				Points.Remove(p.Key);
		}

		Dictionary<int, RoadPoint> Of(Player _player)
		{
			object key = (object)_player ?? this;
			Dictionary<int, RoadPoint> points;
			if (!cities.TryGetValue(key, out points))
				cities[key] = points = new Dictionary<int, RoadPoint>();
			return points;
		}

		JsonObject Save(Player _player)
		{
			JsonArray list = new JsonArray();
			foreach (RoadPoint p in Of(_player).Values)
			{
				list.Add(p.X);
				list.Add(p.Y);
			}
			JsonObject result = new JsonObject();
			result["p"] = list;
			return result;
		}

		void Load(Player _player, JsonObject _data)
		{
			JsonObject seed = DataManager.Raw.Get<JsonObject>("roads", null);
			JsonArray list = _data != null ? _data.Get<JsonArray>("p", null) : seed != null ? seed.Get<JsonArray>(Key, null) : null;
			Dictionary<int, RoadPoint> points = Of(_player);
			points.Clear();
			for (int i = 0; list != null && i + 1 < list.Count; i += 2)
			{
				RoadPoint p = new RoadPoint(Convert.ToInt32(list[i]), Convert.ToInt32(list[i + 1]));
				points[p.Key] = p;
			}
		}
	}

	/// <summary>
	/// The city's roads; as the footpaths.
	/// </summary>
	public class TheRoad : Path
	{
		public static new TheRoad Instance;

		protected override void Awake()
		{
			Instance = this;
			Subscribe();
		}
	}
}
