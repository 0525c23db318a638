/*
 * Keeps a fixed set of lightmap slots in step with their Usage counts. Awake fills every slot with
 * emptyLm. A coroutine checks once a second which slots are needed and which already hold their
 * file, then raises fireUpdate. Update then loads required textures from Resources and swaps
 * unused ones back to emptyLm. When AsStatic is off, Awake also publishes the tile source names
 * and resolves each companion prefab name to an index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class WorldTileManager : MonoBehaviour {

	#region start procedures
	
	[System.Serializable]
	public class LightSlotProps{
		public int Usage;
		public string Filename;
		[HideInInspector]public bool alreadyLoaded;
		[HideInInspector]public bool isRequired;
	}
	public bool AsStatic = true;
	public LightSlotProps[] LightMapSlot = new LightSlotProps[3];
	public string ThemeName;
	public GameObject[] TileSources;
	
	#endregion
	
	#region runtime properties
	
	public Texture2D emptyLm;
	public Texture2D unloadTexture;
	
	public bool fireUpdate = true;
	public bool isLoading;
	[HideInInspector]public int updateNeighbors;
	[HideInInspector]public List<TileSpawnPoint> staticPoints;
	
	#endregion
	
	private int loads; private int unloads;
	public bool isStart = true;	
	
	void Awake(){
		// setup lightmap slots		
		LightmapData[] lightmaps = new LightmapData[LightMapSlot.Length];
		// The array length equals LightMapSlot.Length, so slot i always maps to lightmap index i,
		// which scanConditions and rebuildLightmapSetting rely on.
		for(int i = 0, j = lightmaps.Length; i < j; i++)
			lightmaps[i] = new LightmapData{
				lightmapColor = emptyLm,				
				lightmapDir = null,
				shadowMask = null
			};			
		LightmapSettings.lightmaps = lightmaps;
		
		// load layout references for runtime sources
		if(!AsStatic){
			List<string> namesList = new List<string>();
			foreach (GameObject t in TileSources)
				namesList.Add(t.name);
			
			gSys.TileSourceIds = namesList;

			// apply references to themselves for quick read-access
			foreach (GameObject t in TileSources) {
				TileProperties tp = t.GetComponent<TileProperties>();
				foreach (TileProperties.stringAndRange entry in tp.Neighbor.Front.Companions) 
					entry.callerIndex = gSys.TileNameToSourceId(entry.PrefabName);				
				foreach (TileProperties.stringAndRange entry in tp.Neighbor.Rear.Companions)
					entry.callerIndex = gSys.TileNameToSourceId(entry.PrefabName);
				foreach (TileProperties.stringAndRange entry in tp.Neighbor.Left.Companions) 
					entry.callerIndex = gSys.TileNameToSourceId(entry.PrefabName);
				foreach (TileProperties.stringAndRange entry in tp.Neighbor.Right.Companions)
					entry.callerIndex = gSys.TileNameToSourceId(entry.PrefabName);
			}
		}
	}
	
	void Start () {
		// this is supposed to be the initial tile's lightmap :)
		if(LightMapSlot.Length > 0) LightMapSlot[0].Usage ++;		
		StartCoroutine(refreshOffset());
	}
	
	void Update(){
		// Any positive count triggers one regather of all static points, so several requests in
		// one frame collapse into a single pass.
		if(updateNeighbors > 0){
			foreach (TileSpawnPoint spawnPoint in staticPoints)
				spawnPoint.regatherNeighbors();
			updateNeighbors = 0;
		}
			
		if (fireUpdate){
			fireUpdate = false;
			rebuildLightmapSetting();					
		}
	}
	
	
	
	#region class functions
	/// <summary>
	/// Due to the rare need of adjustments while loading, this routine is more like a fallback
	/// </summary>
	IEnumerator refreshOffset(){
		// Only the first run waits half a second; the loop then continues until isStart is set
		// true again.
		if(isStart){yield return new WaitForSeconds(.5f);isStart = false;}
		while(!isStart){
			scanConditions();
			fireUpdate = true;yield return new WaitForSeconds(1f);
		}
	}
	
	/// <summary>
	/// Realtime lightmap reloads are laggy and need to be swapped in runtime instead to prevent gfx-delays
	/// </summary>
	void rebuildLightmapSetting(){
		LightmapData[] ld = LightmapSettings.lightmaps;		
		for(int i = 0; i < LightMapSlot.Length; i++){
			if(!LightMapSlot[i].alreadyLoaded && LightMapSlot[i].isRequired){
				ld[i] = new LightmapData{
					lightmapColor = Resources.Load("Lightmaps/"+ThemeName+"/"+LightMapSlot[i].Filename,typeof(Texture2D)) as Texture2D,				
					lightmapDir = null, 
					shadowMask = null
				};
				loads ++;
			}
				
			// The i > 0 test keeps slot 0 loaded even when its Usage falls to zero; the old
			// texture is released only after the slot holds emptyLm.
			if(i > 0 && LightMapSlot[i].alreadyLoaded && !LightMapSlot[i].isRequired){
				Texture2D oldLightmap = ld[i].lightmapColor;
				ld[i] = new LightmapData{
					lightmapColor = emptyLm, lightmapDir = null,shadowMask = null
				};
				unloads ++;
				Resources.UnloadAsset( oldLightmap );
			}				
		}
		LightmapSettings.lightmaps = ld;
		unloads = loads = 0;
	}	
	/// <summary>
	/// Conditions are used to see what lightmaps are currently loaded and to update their usage
	/// </summary>
	void scanConditions(){		
		for(int i = 0; i < LightMapSlot.Length; i++){
			LightMapSlot[i].isRequired = (LightMapSlot[i].Usage > 0);			
			// A slot counts as loaded only when the live texture's name equals Filename. For
			// example, a slot with Usage 2 that still shows emptyLm is required but not loaded, so
			// the next rebuild loads it.
			LightMapSlot[i].alreadyLoaded = (LightmapSettings.lightmaps[i].lightmapColor)
				? LightmapSettings.lightmaps[i].lightmapColor.name == LightMapSlot[i].Filename : false;
		}		
	}
	#endregion
}
