/*
 * Picks the splash texture for the nearest listed aspect ratio, using midpoints between
 * neighbouring ratios, then loads scene 1. A 1920x1080 screen (1.78) falls between the midpoints
 * 1.72 and 5.89, so it gets the fifth texture.
 */
using UnityEngine;

public class AndroidSplashScreen : MonoBehaviour {
 
  public GUITexture tex; 
  
  private static readonly float[] ratios = {4/3f, 3/2f, 16/10f, 5/3f, 16/9f, 10f};
  private static readonly string[] screens = {"CNLoaders_1920x1280", "CNLoaders_1920x1280", "CNLoaders_1280x800", "CNLoaders_800x480", "CNLoaders_1280x720"};
  
  void Start () {
	  float r = (float)Screen.width / (float)Screen.height;
	  for(int i=0; i<ratios.Length-1; i++) {
		float ratio = (ratios[i]+ratios[i+1])/2;
		if(r < ratio) {
			guiTexture.texture = Resources.Load<Texture>("SplashScreen/"+screens[i]);
			break;
		}
	  }
	  	  
      Application.LoadLevel(1);
  }
}
