/*
 * Hides every renderer in Meshes at Awake so a garage car stays invisible until AwakeNow turns
 * them back on, after GarageController has assigned its textures.
 */
using UnityEngine;

public class GarageCar : MonoBehaviour {
	
	public enum ShadingTypes {HighGloss,Gloss,Matte}
	
	public CarName 		CarsName;
	public ShadingTypes Shade;
	public MeshRenderer[] Meshes;
	
	void Awake () {
		
		if(Meshes.Length>0)
		{
			foreach ( MeshRenderer M in Meshes )
			{
				M.enabled = false;
			}
		}
	}
	
	public void AwakeNow () {
		
		if(Meshes.Length>0)
		{
			foreach ( MeshRenderer M in Meshes )
			{
				M.enabled = true;
			}
		}
	}
}
