/*
 * Loads each metadata sheet from Resources at construction and turns rows into typed records on
 * request. The constructor also publishes itself as Instance, which BaseVO's static helpers use,
 * so it must be built before any lookup.
 */
using System.Collections.Generic;
using UnityEngine;

public class MetadataManager
{
		public static MetadataManager Instance { get; private set; }

		Catalog catalog;
		Dictionary<System.Type, string> sheetVOmapping;

		public MetadataManager()
		{
			Initialize();
		}


		void Initialize()
		{
			Instance = this;

			catalog = new Catalog();
			sheetVOmapping = new Dictionary<System.Type, string>();

			// ADD ALL MetaData
			AddSheet<EntityVO>(Constants.SHEET_ENTITIES);
			AddSheet<CostVO>(Constants.SHEET_COSTS);
			AddSheet<VfxVO>(Constants.SHEET_VFX);
			AddSheet<LevelVO>(Constants.SHEET_LEVELS);
		}


		void AddSheet<T>(string sheetName) where T : BaseVO
		{
			// For sheet name S this loads the Resources path Text/S/S and, below, reads its rows
			// from the key SRow.
			TextAsset dataAsset = Resources.Load("Text/"+sheetName+"/"+sheetName) as TextAsset;

			// PARSE
			JSONObject dataObj = new JSONObject(dataAsset.text);


			// Category Sheet
			JSONObject allRowsObj = dataObj[sheetName + "Row"];
			catalog.AddSheet(sheetName, allRowsObj);

			// Save Mapping
			sheetVOmapping.Add(typeof(T), sheetName);
		}

		public bool HasVO<T>(string uid) where T : BaseVO, new()
		{
			var sheetName = sheetVOmapping[typeof(T)];
			Sheet sheet = catalog.GetSheet(sheetName);
			return sheet.HasRow(uid);
		}


		public T GetVO<T>(string uid) where T : BaseVO, new()
		{
			var sheetName = sheetVOmapping[typeof(T)];
			Sheet sheet = catalog.GetSheet(sheetName);
			Row row = sheet.GetRow(uid);

			// A new VO is built and parsed on every call; nothing is cached.
			T vo = new T();
			vo.ParseRow(row);
			return vo;
		}

}
