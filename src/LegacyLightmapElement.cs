using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class LegacyLightmapElement : MonoBehaviour {
	/// <summary>
	/// Stores a reference to the lightmapped mesh renderer of this gobject
	/// </summary>
	[HideInInspector]
	public MeshRenderer Reference;
	
	/// <summary>
	/// Stores the current light index
	/// </summary>
	public int Index;
	
	/// <summary>
	/// Stores the light scale, darker or lighter
	/// </summary>
	public float Scale = 1f;
	
	/// <summary>
	/// Stores lightmap tiling value
	/// </summary>
	public Vector2 Tiling = new Vector2(1f, 1f);
	
	/// <summary>
	/// Stores lightmap offset value
	/// </summary>
	public Vector2 Offset = new Vector2(0f, 0f);
	
	void Start(){
		ApplyLightmapSettings(true);
	}
	
	/// <summary>
	/// Apply lightmap settings to parent gameobject
	/// </summary>
	/// <param name="destroy">should destroy be called</param>
	public void ApplyLightmapSettings(bool destroy){
		Reference = this.gameObject.GetComponent<MeshRenderer>();
		
		if(!Reference){
		#if UNITY_EDITOR
			Debug.LogWarning(string.Format("Legacy Lightmap element Reference was not set up, parent mesh renderer of {0} will be lost during processing" +
				" \n Please manually check mesh settings!", this.name));
		#endif		
		} else {
			Reference.lightmapIndex			= Index;	
			Reference.lightmapScaleOffset	= new Vector4(Tiling.x, Tiling.y, Offset.x, Offset.y);
		}
		
		if(destroy) Object.Destroy(this);	
	}
}
