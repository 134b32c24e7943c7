/*
 * Shows two bars whose horizontal scale follows GameManager.gameOverTimeRatio and whose colour
 * fades toward a target that is badColor or the last colour passed to SetColor.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimerBars : MonoBehaviour {
	
	public static TimerBars singleton;
	
	public Image bar1;
	public Image bar2;
	
	RectTransform bar1Trans;
	RectTransform bar2Trans;
	

	
	public float colorChangeSpeed = 5;
	public float barSpeed = 1;
	
	Color targetColor;
	
	
	Color goodColor;
	public Color badColor;
	
	
	void Awake () {
		singleton = this; 
		bar1Trans = bar1.GetComponent<RectTransform> ();
		bar2Trans = bar2.GetComponent<RectTransform> ();
		targetColor = bar1.color;
		goodColor = targetColor;
	}
	
	void  Update () {
		Vector2 next = new Vector2(GameManager.gameOverTimeRatio, 1);
		// A rising ratio eases in over several frames, but a falling one is shown at once.
		if(next.x > bar1Trans.localScale.x){
			bar1Trans.localScale = Vector2.Lerp(bar1Trans.localScale, next, Time.deltaTime * barSpeed);
		} else {
			bar1Trans.localScale = next;
		}
		
		bar2Trans.localScale = bar1Trans.localScale;
		
		
		Color nextColor = Color.Lerp (bar1.color, targetColor, Time.deltaTime * colorChangeSpeed); 
		bar1.color = nextColor;
		bar2.color = nextColor;
	}
	
	public void SetColor (Color c)
	{
		goodColor = c;
		// The new colour shows only while the player is in the circle; otherwise the bars stay on
		// badColor.
		targetColor = GameManager.singleton.circle.containsPlayer ? goodColor : badColor;
	}
	
	public void SetBadColor()
	{
		targetColor = badColor;
	}
	
	public void SetGoodColor()
	{
		targetColor = goodColor;
	}
	
	
	
	
}
