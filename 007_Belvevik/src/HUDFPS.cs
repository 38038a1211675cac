/*
 * Shows an FPS readout and device details in a label inside a prefab loaded under the BottomAnchor
 * object. Update adds each frame's time-scaled rate to a running sum. Every frequency seconds a
 * coroutine averages that sum, formats and colours the result, and resets it. Until a UIRoot and
 * the anchor exist, Update keeps looking for them instead of writing the label.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

[AddComponentMenu("Utility/HUDFPS")]
public class HUDFPS : MonoBehaviour
{
	public Rect startRect = new Rect(200, 10, 200, 400);

	public bool updateColor = true;
	public bool allowDrag = true;
	private float frequency = 0.3f;
	public int nbDecimal = 1;

	
	float accum = 0;
	int frames = 0;
	Color color = Color.white;
	string sFPS = string.Empty;
	float currentFPS = 0;
	bool inited = false;
	UILabel label = null;

	
	void Start() {
    	StartCoroutine(FPS());
	}

	void Update()
	{
		// Adds the frame's instantaneous rate; for example, a 0.02 s frame at time scale 1 adds
		// 50.
		accum += Time.timeScale / Time.deltaTime;
		++frames;
		
		if (inited == false) {
			var uiRoot = FindObjectOfType<UIRoot>();
			if (uiRoot!=null) {
				var sceneAnchorRoot = GameObject.FindGameObjectWithTag("BottomAnchor");
				if (sceneAnchorRoot) {
					var Prefab = Resources.Load("FPSWindow");
					var FPSWindow = (GameObject)Instantiate(Prefab);
					FPSWindow.transform.parent = sceneAnchorRoot.transform;
					FPSWindow.transform.localScale = Vector3.one;
					FPSWindow.transform.localPosition = new Vector3(0,0,1);
					
					label = FPSWindow.GetComponentInChildren<UILabel>();
					inited = true;
				}
			}


		} else {
			var lableText = "["+NGUITools.EncodeColor(color) + "]" + sFPS + "[-] FPS\n" +
					"Model: " + SystemInfo.deviceModel + "\n" +
					"Memory: " + SystemInfo.systemMemorySize + "\n" +
					"Graphics: " + SystemInfo.graphicsMemorySize + "\n" +
					"OS: " + SystemInfo.operatingSystem + "\n"+
					"W: " + Screen.width + " H: " + Screen.height;
			label.text = lableText;
		}
	}
	
	IEnumerator FPS(){
		// Infinite loop executed every "frequency" seconds.
		while(true) {
			// Update the FPS meter every "frequency"
			currentFPS = (accum/frames);
			// The number of decimals is clamped to 0–10. With nbDecimal 1 the format is "f1", so
			// 59.96 displays as 60.0.
			sFPS = currentFPS.ToString("f"+Mathf.Clamp(nbDecimal,0,10));
        
			//  Update the color
			color = (currentFPS >= 25)  ? Color.green : ((currentFPS > 15) ? Color.yellow : Color.red);
        
			// The sum and count are cleared so that each reading averages only the frames since
			// the previous one.
			accum = 0.0f;
			frames = 0;
        
			yield return new WaitForSeconds(frequency);
		}
	}
}
