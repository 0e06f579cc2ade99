/*
 * Fills the static lookup tables of CoreDataShop from assets under the Resources folder
 * DataStorage: equipment, car parts, trophy tasks, trophy packs and planet level info. Each loader
 * follows the same path: it loads every asset in its folder, clears its table only if something
 * was found, then adds each asset of the expected type under its key. Equipment, parts and trophy
 * packs are read as data assets directly, while trophy tasks and level info are read as components
 * on GameObject prefabs. Each method replaces only its own table, so the loaders can be called in
 * any order.
 */
using UnityEngine;
using RC.DataItem;

namespace RC
{
	public class CoreDataAssetLoader
	{
		/// <summary>
		/// Loads all items of equipments into the shop's equipment table
		/// </summary>
		public static void loadEquipmentAsset ()
		{
			Object[] equips = Resources.LoadAll ("DataStorage/Equipment");
			// An empty or missing folder leaves the table as it was instead of clearing it, so
			// earlier entries survive a load that finds nothing.
			if (0 < equips.Length) {
				CoreDataShop.AllEquipComplect.Clear ();
				foreach (Object item in equips) {
					// The type check is an exact match, so an asset of a type derived from
					// EquipmentData is also logged and skipped.
					if (item.GetType () != typeof(EquipmentData)) {
						Debug.LogWarning ("CoreDataAssetLoader.loadEquiomentAsset : Problem of loading and converting: " + item.name);
					} else {
						EquipmentData ed = (EquipmentData)item;
						// When two assets share an ID, the first one returned by LoadAll is kept
						// and the rest are dropped without a warning.
						if (!CoreDataShop.AllEquipComplect.ContainsKey (ed.ID))
							CoreDataShop.AllEquipComplect.Add (ed.ID, ed);
					}
				}
			}
		}
		/// <summary>
		/// Loads all items of parts of car into the shop's parts table
		/// </summary>
		public static void loadPartsAsset ()
		{
			Object[] parts = Resources.LoadAll ("DataStorage/Parts");
			if (0 < parts.Length) {
				CoreDataShop.AllParts.Clear ();
				foreach (Object item in parts) {
					if (item.GetType () != typeof(PartData)) {
						Debug.LogWarning ("CoreDataAssetLoader.loadPartsAsset : Problem of loading and converting: " + item.name);
					} else {
						PartData pd = (PartData)item;
						// Keyed by part type, so only one part per type is kept: for two assets of
						// the same type, the second is ignored.
						if (!CoreDataShop.AllParts.ContainsKey (pd.PartType))
							CoreDataShop.AllParts.Add (pd.PartType, pd);
					}
				}
			}
		}
		/// <summary>
		/// Loads all items of trophy task into the shop's trophy task table
		/// </summary>
		public static void loadTrophyTaskAsset ()
		{
			Object[] tpTasks = Resources.LoadAll ("DataStorage/Trophy/Task");
			if (0 < tpTasks.Length) {
				CoreDataShop.AllTrophyTask.Clear ();		
				foreach (Object item in tpTasks) {
					if(item.GetType () != typeof(GameObject)) {
						Debug.LogWarning ("CoreDataAssetLoader.loadTrophyTaskAsset : Problem of loading and converting: " + item.name);
					}else{
						BaseTrophyTask bTpTsk = ((GameObject)item).GetComponent<BaseTrophyTask>();
						// A prefab without a BaseTrophyTask is skipped silently. Any component
						// deriving from it, such as the speed or mileage tasks, is accepted here.
						if(bTpTsk==null)continue;
						if (!CoreDataShop.AllTrophyTask.ContainsKey (bTpTsk.ID))
							CoreDataShop.AllTrophyTask.Add (bTpTsk.ID, bTpTsk);
					}
				}
			}
		}
		/// <summary>
		/// Loade all trophy pack asset
		/// </summary>
		public static void loadTrophyPackAsset ()
		{
			Object[] tpPack = Resources.LoadAll ("DataStorage/Trophy/Pack");
			if (0 < tpPack.Length) {
				CoreDataShop.AllTrophies.Clear ();
				foreach (Object t in tpPack) {
					if (t.GetType () != typeof(TrophyData)) {
						Debug.LogWarning ("CoreDataAssetLoader.loadTrophyPackAsset : Problem of loading and converting: " + t.name);
					} else {
						TrophyData td = (TrophyData)t;
						if (!CoreDataShop.AllTrophies.ContainsKey (td.ID))
							CoreDataShop.AllTrophies.Add (td.ID, td);
					}
				}
			}
		}

		/// <summary>
		/// Loade all planet config asset
		/// </summary>
		public static void loadPlanetConfigAsset ()
		{
			Object[] arrayObj = Resources.LoadAll("DataStorage/Planets");
			if (0 < arrayObj.Length) {
				CoreDataShop.AllLevelsInfo.Clear();
				foreach(Object item in arrayObj)
				{
					if (item.GetType () != typeof(GameObject)) {
						Debug.LogWarning ("CoreDataAssetLoader.loadPlanetConfigAsset : Problem of loading and converting: " + item.name);
					} else {
						Level.LevelInfo li = ((GameObject)item).GetComponent<Level.LevelInfo>();
						if(li==null)continue;
						// Keyed by level name, so of two prefabs with the same level name only the
						// first is stored.
						if (!CoreDataShop.AllLevelsInfo.ContainsKey (li.LevelName))
							CoreDataShop.AllLevelsInfo.Add (li.LevelName, li);
					}					
				}
			}			
		}
	}
}
