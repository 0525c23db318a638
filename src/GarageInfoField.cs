/*
 * Lays out the car info panel as a column of rows for name, speed, life, fuel and price, with an
 * owned badge sharing the price row. Every row is slid horizontally by shwubbleBlend. Start
 * positions the rows from their pixel insets and slides them in with staggered delays, and it
 * caches each text's UiFade. show fades every row except the name in or out, and UpdateInfos fills
 * the texts for one car and swaps between price and owned display.
 */
using UnityEngine;
using System.Collections;

public class GarageInfoField : MonoBehaviour {
	
	[System.Serializable]
	public class FieldComponents {
		public GUITexture 	Field;
		public GUIText 		Out;
		/// <summary>
		/// Fetched in Start from the text's object; show and UpdateInfos need Start to have run
		/// first.
		/// </summary>
		[HideInInspector] public UiFade fade;
	}
	
	public FieldComponents Name;
	public FieldComponents Speed;
	public FieldComponents Life;
	public FieldComponents Fuel;
	public FieldComponents Price;
	
	public GUITexture OwnedField;
	
	void Start (){
		// Staped alignment
		Name.Field.transform.localPosition 		= new Vector3(0.28f, 0f, 0f);
		// The name text sits half the field's width to the left and 68.5 percent of its height
		// down, as screen fractions: a 400 pixel field on a 1280 pixel wide screen gives −0.15625.
		Name.Out.transform.localPosition		= new Vector3(-(Name.Field.pixelInset.width*0.5f/Screen.width),	-(Name.Field.pixelInset.height*0.685f)/Screen.height,	1f);
		// Each next row sits lower by its field height plus one pixel as a fraction of screen
		// height, for example 61/720 ≈ 0.085 for a 60 pixel field at 720 pixels.
		float posY = -(Name.Field.pixelInset.height+1f)/Screen.height;
		
		Speed.Field.transform.localPosition 	= new Vector3(0.28f,posY,0f);
		Speed.Out.transform.localPosition 		= new Vector3(-0.005f,	posY-Speed.Field.pixelInset.height*0.75f/Screen.height,	1f);
		posY -= (Speed.Field.pixelInset.height+1f)/Screen.height;
		
		Life.Field.transform.localPosition 		= new Vector3(0.28f,posY,0f);
		Life.Out.transform.localPosition 		= new Vector3(-0.005f,	posY-Life.Field.pixelInset.height*0.75f/Screen.height,	1f);
		posY -= (Life.Field.pixelInset.height+1f)/Screen.height;
		
		Fuel.Field.transform.localPosition 		= new Vector3(0.28f,posY,0f);
		Fuel.Out.transform.localPosition 		= new Vector3(-0.005f,	posY-Fuel.Field.pixelInset.height*0.75f/Screen.height,	1f);
		posY -= (Fuel.Field.pixelInset.height+1f)/Screen.height;

		// Price and owned share one spot because UpdateInfos enables only one of them at a time.
		Price.Field.transform.localPosition = OwnedField.transform.localPosition = new Vector3(0.28f,posY,0f);
		Price.Out.transform.localPosition 	= new Vector3(-0.005f,	posY-Price.Field.pixelInset.height*0.75f/Screen.height,	1f);
		
		// Fields start at x 0.28 and slide to 0 one after another, 0.1 seconds apart, starting
		// after one second.
		StartCoroutine(shwubbleBlend(Name.Field.transform,	true,	1f));
		StartCoroutine(shwubbleBlend(Speed.Field.transform,	true,	1.1f));
		StartCoroutine(shwubbleBlend(Life.Field.transform,	true,	1.2f)); 
		StartCoroutine(shwubbleBlend(Fuel.Field.transform,	true,	1.3f));
		StartCoroutine(shwubbleBlend(Price.Field.transform,	true,	1.4f));
		StartCoroutine(shwubbleBlend(OwnedField.transform,	true,	1.4f));
		
		Name.fade 	= Name.Out.gameObject.GetComponent<UiFade>();
		Speed.fade 	= Speed.Out.gameObject.GetComponent<UiFade>();
		Life.fade 	= Life.Out.gameObject.GetComponent<UiFade>();
		Fuel.fade 	= Fuel.Out.gameObject.GetComponent<UiFade>();
		Price.fade 	= Price.Out.gameObject.GetComponent<UiFade>();
	}
	
	
		// Blend from or out
		public void show ( bool show ) {
			// The name row is left out, so it stays visible in presentation mode. When hiding,
			// delays run from 0.8 down to 0.5 seconds, so the bottom rows leave first.
			if(show)
			{
				StartCoroutine(shwubbleBlend(Speed.Field.transform,	true,	0.1f));
				StartCoroutine(shwubbleBlend(Life.Field.transform,	true,	0.2f)); 
				StartCoroutine(shwubbleBlend(Fuel.Field.transform,	true,	0.3f));
				StartCoroutine(shwubbleBlend(Price.Field.transform,	true,	0.4f));
				StartCoroutine(shwubbleBlend(OwnedField.transform,	true,	0.4f));
				Speed.fade.FadeIn();
				Life.fade.FadeIn();
				Fuel.fade.FadeIn();
				Price.fade.FadeIn();
			}
			else
			{
				StartCoroutine(shwubbleBlend(Speed.Field.transform,	false,	0.8f));
				StartCoroutine(shwubbleBlend(Life.Field.transform,	false,	0.7f)); 
				StartCoroutine(shwubbleBlend(Fuel.Field.transform,	false,	0.6f));
				StartCoroutine(shwubbleBlend(Price.Field.transform,	false,	0.5f));
				StartCoroutine(shwubbleBlend(OwnedField.transform,	false,	0.5f));
				Speed.fade.FadeOut();
				Life.fade.FadeOut();
				Fuel.fade.FadeOut();
				Price.fade.FadeOut();
			}
		}
		
		public void UpdateInfos(CarName car) {
			// Name
			Name.fade.FadeIn();
			Name.Out.text = gCarReg.CarsByName[car].Name.ToUpper();
			
			// KmH Limit
			Speed.fade.FadeIn();
			// Shows the limit plus 7 with a tilde, so a KmhLimit of 113 reads "~120".
			Speed.Out.text = "~"+(gCarReg.CarsByName[car].KmhLimit+7f); // <---- MATHEMATICS - kinda spooky
			
			// Player Health
			Life.fade.FadeIn();
			Life.Out.text = gCarReg.CarsByName[car].LifePool.ToString();
			
			// Fuel Capacity
			Fuel.fade.FadeIn();
			Fuel.Out.text = gCarReg.CarsByName[car].FuelCapacity.ToString();
			
			// An owned car hides the price field and text and fades in the owned badge; an unowned
			// car shows its price with dots as thousands separators.
			if( gPlayer.IsCarOwned(car) )
			{
				Price.fade.FadeOut();
				Price.Out.text 				= string.Empty;
				
				Price.Field.enabled 		= false;
				OwnedField.enabled 			= true;
				OwnedField.GetComponent<UiFade>().FadeIn();
			}else{
				
				Price.Field.enabled 		= true;
				Price.fade.FadeIn ();
				Price.Out.text 				= gCarReg.CarsByName[car].PurchasePrice.ToString("N0").Replace(",",".");
				
				OwnedField.enabled 			= false;
				OwnedField.GetComponent<UiFade>().FadeOut();
			}
		}
		
		// Coroutines
		
			// Blend from or out
			private IEnumerator shwubbleBlend(Transform element, bool show, float offset) {
				// After the delay the element moves linearly over 0.4 seconds, from 0.28 to 0 when
				// showing or from 0 to 0.28 when hiding. Y and Z are kept, so the layout from
				// Start stays intact.
				if(offset > 0f)
					yield return new WaitForSeconds(offset);
				
				float timeStamp 		= Time.time;
				float blendDuration		= 0.4f;
				float lerp				= 0f;
				
				float fromX				= ( show ) ? 0.28f 	: 0f;
				float toX				= (!show ) ? 0.28f 	: 0f;
				
				while( lerp < 1f )
				{
					lerp = (Time.time-timeStamp)/blendDuration;	
					element.localPosition = new Vector3(	Mathf.Lerp(fromX, toX,	lerp),
																element.localPosition.y,
																element.localPosition.z			);
					yield return new WaitForEndOfFrame();
				}
				
				// Sets the final x to toX once the loop ends.
				element.localPosition = new Vector3(	toX,
															element.localPosition.y,
															element.localPosition.z				);
			}

}
